// A plain stand-in for the Unity engine, which can't be had here: Vector3, Quaternion and Mathf.
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public static readonly Vector3 up = new Vector3(0, 1, 0);

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
		internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
		internal N.Vector3 n { get { return new N.Vector3(x, y, z); } }

		public float magnitude { get { return n.Length(); } }
		public Vector3 normalized { get { return magnitude == 0 ? this : this * (1 / magnitude); } }
		public void Normalize() {
			this = normalized;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.n + b.n); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.n - b.n); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.n); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.n * f); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			return new Vector3(N.Vector3.Lerp(a.n, b.n, System.Math.Clamp(t, 0, 1)));
		}

		public override string ToString() {
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
		}
	}

	public struct Quaternion {
		internal N.Quaternion q;
		public static readonly Quaternion identity = new Quaternion(N.Quaternion.Identity);

		internal Quaternion(N.Quaternion q) {
			this.q = q;
		}
		internal Quaternion inverse { get { return new Quaternion(N.Quaternion.Inverse(q)); } }

		public static Quaternion Euler(float x, float y, float z) {
			const float rad = (float)System.Math.PI / 180;
			return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * rad, x * rad, z * rad));
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

		public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.q * b.q); }
		public static Vector3 operator *(Quaternion a, Vector3 v) { return new Vector3(N.Vector3.Transform(v.n, a.q)); }

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			return new Quaternion(N.Quaternion.Slerp(a.q, b.q, System.Math.Clamp(t, 0, 1)));
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
			if (forward.magnitude == 0)
				return identity;
			N.Vector3 z = N.Vector3.Normalize(forward.n);
			N.Vector3 x = N.Vector3.Normalize(N.Vector3.Cross(up.n, z));
			N.Vector3 y = N.Vector3.Cross(z, x);
			return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(
				x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1)));
		}

		public static float Angle(Quaternion a, Quaternion b) {
			float dot = System.Math.Min(System.Math.Abs(N.Quaternion.Dot(a.q, b.q)), 1);
			return (float)(System.Math.Acos(dot) * 360 / System.Math.PI);
		}
	}

	public static class Mathf {
		public const float Rad2Deg = 180 / (float)System.Math.PI;
		public static float Max(float a, float b) { return System.Math.Max(a, b); }
		public static float Min(float a, float b) { return System.Math.Min(a, b); }
		public static float Abs(float f) { return System.Math.Abs(f); }
		public static float Atan2(float y, float x) { return (float)System.Math.Atan2(y, x); }
	}
}

// A plain stand-in for the Unity engine, which can't be had here: colliders are axis-aligned boxes, moved by Scene's plain physics step.
namespace UnityEngine {
	public class Collider : Component {
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return (Rigidbody)GetComponent("Rigidbody"); } }
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool isKinematic;
	}

	public class ControllerColliderHit {
		public Collider collider;
		public Vector3 moveDirection;
	}

	public class CharacterController : Collider {
		public bool isGrounded;

		public void Move(Vector3 motion) {
			foreach (Vector3 side in new[] { new Vector3(motion.x, 0, 0), new Vector3(0, 0, motion.z) }) {
				Collider met = Scene.Step(gameObject, side);
				if (met != null)
					Scene.SendMessage(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = met, moveDirection = motion.normalized });
			}
			isGrounded = Scene.Step(gameObject, new Vector3(0, motion.y, 0)) != null && motion.y < 0;
		}
	}
}

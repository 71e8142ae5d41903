// A plain stand-in for the Unity engine, which can't be had here: objects, components and assets.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = root.Copy(map);
			foreach (Component c in map.Values.OfType<Component>()) {
				for (System.Type t = c.GetType(); t != typeof(object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object m))
							f.SetValue(c, m);
					}
				}
			}
			copy.transform.parent = null;
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			Scene.Add(copy);
			return (T)map[original];
		}

		public static void Destroy(GameObject obj) {
			Scene.destroyed.Add(obj);
		}
		public static void DestroyObject(GameObject obj) {
			Destroy(obj);
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component GetComponent(string type) {
			return components.FirstOrDefault(c => c.GetType().Name == type);
		}

		internal GameObject Copy(Dictionary<Object, Object> map) {
			var g = (GameObject)MemberwiseClone();
			map[this] = g;
			g.components = components.Select(c => (Component)c.Clone(map)).ToList();
			g.transform = (Transform)map[transform];
			g.transform.children = transform.children.Select(t => t.gameObject.Copy(map).transform).ToList();
			return g;
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Scene.objects.Where(g => g.tag == tag).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool started;

		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		public Component GetComponent(string type) {
			return gameObject.GetComponent(type);
		}

		internal Object Clone(Dictionary<Object, Object> map) {
			return map[this] = (Object)MemberwiseClone();
		}
	}

	public class MonoBehaviour : Component { }

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position); }
		}
		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : parent.rotation.inverse * value; }
		}

		public Transform GetChild(int i) {
			return children[i];
		}
		public void Rotate(Vector3 eulerAngles) {
			localRotation = localRotation * Quaternion.Euler(eulerAngles);
		}
		public Vector3 TransformDirection(Vector3 v) {
			return rotation * v;
		}
	}

	public class TextAsset : Object {
		public string text;
	}

	public class AudioClip : Object { }

	public class AudioSource : Component {
		public static readonly List<AudioClip> played = new List<AudioClip>();

		public void PlayOneShot(AudioClip clip) {
			played.Add(clip);
		}
	}

	public class Animation : Component {
		public string playing;

		public void CrossFade(string animation) {
			playing = animation;
		}
	}

	public static class Time {
		public static float deltaTime = 0.02f;
	}

	public static class Input {
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static float GetAxis(string axisName) {
			return axes.GetValueOrDefault(axisName);
		}
		public static bool GetButton(string buttonName) {
			return GetAxis(buttonName) > 0;
		}
	}

	public static class Application {
		public static readonly List<System.Action> levels = new List<System.Action>();
		public static int loadedLevel;
		internal static int? pending;

		public static int levelCount { get { return levels.Count; } }

		public static void LoadLevel(int index) {
			pending = index;
		}
	}
}

// Stand-in for the Unity engine: Object, GameObject, Component, Transform and MonoBehaviour,
// with Unity's fake null, the hierarchy, component look-ups and world/local transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		// Unity's fake null: a destroyed object equals null and is false.
		public static bool operator ==(Object a, Object b) {
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Gives the bare name, while Unity's ToString also appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Only a GameObject can be cloned here, and passing a component fails the cast. Unity
			// instead clones the component's GameObject and returns the copied component.
			return Engine.Clone((GameObject)original, position, rotation);
		}
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyObject(Object obj) { Engine.Destroy(obj, 0); }
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool keep;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.go = this;
			Engine.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			if (value) Engine.Awaken(this);
			else Engine.StopRoutines();
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() {
			if (!activeInHierarchy) return default(T);
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in transform.children) {
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.go = this;
			components.Add(c);
			if (activeInHierarchy) Engine.Awaken(this);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>
		/// A path from an active root through active children, such as "Canvas/Score/Score_Text".
		/// </summary>
		public static GameObject Find(string path) {
			// The first segment must name an active root. Unity also finds an object by a plain
			// name at any depth of the hierarchy.
			string[] parts = path.Split('/');
			foreach (GameObject root in Engine.objects.ToArray()) {
				if (root.transform.parent != null || !root.activeInHierarchy || root.name != parts[0]) continue;
				Transform cur = root.transform;
				for (int i = 1; i < parts.Length && cur != null; i++)
					cur = cur.children.Find(c => c.name == parts[i] && c.gameObject.activeSelf);
				if (cur != null) return cur.gameObject;
			}
			return null;
		}

		public void SendMessage(string methodName, object value) {
			foreach (Component c in components.ToArray())
				Engine.Call(c, methodName, value);
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { routine.done = true; }
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int readyFrame;
		internal double readyTime;
		internal bool done;
	}

	/// <summary>
	/// Local position, scale and rotation about z; world values are worked out through the parents.
	/// </summary>
	public class Transform : Component {
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// Only the world position is kept, and local rotation and scale stay as they were. Unity's
		/// SetParent keeps world rotation and scale as well.
		/// </summary>
		public void SetParent(Transform p) {
			Vector3 world = position;
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
			position = world;
		}

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = Rotate(new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z), localRotation.eulerAngles.z) + localPosition;
			return _parent == null ? v : _parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 world) {
			Vector3 v = Rotate((_parent == null ? world : _parent.InverseTransformPoint(world)) - localPosition, -localRotation.eulerAngles.z);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		/// <summary>
		/// Matches direct children by name only, whereas Unity's Transform.Find also follows a
		/// slash-separated path.
		/// </summary>
		public Transform FindChild(string name) { return children.Find(c => c.name == name); }

		public void Rotate(Vector3 eulers) {
			Quaternion q = localRotation;
			q.eulerAngles = q.eulerAngles + eulers;
			localRotation = q;
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		static Vector3 Rotate(Vector3 v, float degrees) {
			double r = degrees * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
			return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
		}
	}
}

// Stand-in for the Unity engine's player loop, driven by the host: frames, messages (Awake, Start,
// Update), coroutines, deferred destroys, Instantiate's cloning and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static readonly List<Func<bool>> updaters = new List<Func<bool>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static bool holdAwake;
		internal static double now;
		internal static string pendingScene;

		public static int frameCount { get; private set; }
		public static string sceneName { get; private set; }
		/// <summary>True from a scene load at the end of a frame until the next frame starts.</summary>
		public static bool sceneLoaded { get; private set; }
		public static bool loadPending { get { return pendingScene != null; } }
		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		/// <summary>Empties the world, for a fresh start of the host.</summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			objects.Clear(); routines.Clear(); destroys.Clear(); updaters.Clear(); scenes.Clear();
			now = 0; frameCount = 0; pendingScene = null; sceneName = null;
			Time.time = 0; Time.deltaTime = 0;
			Input.Release();
			Social.failSignIn = false;
			Social.scores.Clear();
		}

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		/// <summary>Calls step once a frame, after the coroutines, until it answers false.</summary>
		public static void OnFrame(Func<bool> step) { updaters.Add(step); }

		public static void Frame(float dt) {
			sceneLoaded = false;
			frameCount++;
			now += dt;
			Time.time = (float)now;
			Time.deltaTime = dt;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb) behaviours.Add(mb);
			foreach (MonoBehaviour mb in behaviours)
				if (Live(mb) && mb.awoken && !mb.started) {
					mb.started = true;
					Call(mb, "Start", null);
				}
			foreach (MonoBehaviour mb in behaviours)
				if (Live(mb) && mb.started) Call(mb, "Update", null);
			foreach (Coroutine r in routines.ToArray())
				if (!r.done && frameCount >= r.readyFrame && now >= r.readyTime - 1e-6) Step(r);
			routines.RemoveAll(r => r.done);
			foreach (Func<bool> step in updaters.ToArray())
				if (!step()) updaters.Remove(step);
			foreach (KeyValuePair<Object, double> d in destroys.ToArray())
				if (d.Value <= now + 1e-6) {
					destroys.Remove(d);
					DestroyNow(d.Key);
				}
			if (pendingScene != null) LoadScene(pendingScene);
		}

		/// <summary>
		/// Destroys every root not kept by DontDestroyOnLoad and builds the scene with Awake held
		/// back, then wakes its active objects in creation order.
		/// </summary>
		public static void LoadScene(string name) {
			pendingScene = null;
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.keep) DestroyNow(go);
			int first = objects.Count;
			holdAwake = true;
			try { scenes[name](); } finally { holdAwake = false; }
			sceneName = name;
			sceneLoaded = true;
			foreach (GameObject go in objects.GetRange(first, objects.Count - first).ToArray())
				if (go.activeInHierarchy) Awaken(go);
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.go.activeInHierarchy; }

		/// <summary>Runs Awake on the components of go and its active children that have not had it.</summary>
		internal static void Awaken(GameObject go) {
			if (holdAwake || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) {
					mb.awoken = true;
					Call(mb, "Awake", null);
				}
			foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
		}

		/// <summary>Calls a message method by name, public or private, with no argument or one.</summary>
		internal static void Call(Component target, string name, object arg) {
			Type type = target.GetType();
			string key = type.FullName + "." + name + (arg == null ? "" : "/1");
			if (!methods.TryGetValue(key, out MethodInfo m)) {
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				m = arg == null ? type.GetMethod(name, flags, null, Type.EmptyTypes, null) : type.GetMethod(name, flags, null, new Type[] { arg.GetType() }, null);
				methods[key] = m;
			}
			if (m == null) return;
			try {
				m.Invoke(target, arg == null ? null : new object[] { arg });
			} catch (TargetInvocationException ex) {
				Debug.Log("Exception in " + type.Name + "." + name + ": " + ex.InnerException);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (!Live(owner)) {
				Debug.Log("Coroutine couldn't be started because " + owner.name + " is inactive");
				return null;
			}
			Coroutine r = new Coroutine { owner = owner, routine = routine };
			routines.Add(r);
			Step(r);
			return r;
		}

		static void Step(Coroutine r) {
			if (!Live(r.owner)) { r.done = true; return; }
			bool more;
			try { more = r.routine.MoveNext(); } catch (Exception ex) {
				Debug.Log("Exception in coroutine of " + r.owner.GetType().Name + ": " + ex);
				more = false;
			}
			if (!more) { r.done = true; return; }
			r.readyFrame = frameCount + 1;
			r.readyTime = r.routine.Current is WaitForSeconds w ? now + w.seconds : 0;
		}

		/// <summary>A coroutine ends when its object is deactivated or destroyed.</summary>
		internal static void StopRoutines() {
			foreach (Coroutine r in routines)
				if (!Live(r.owner)) r.done = true;
		}

		internal static void Destroy(Object obj, float t) {
			if (obj) destroys.Add(new KeyValuePair<Object, double>(obj, now + t));
		}

		static void DestroyNow(Object obj) {
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				go.destroyed = go.transform.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
				if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
				objects.Remove(go);
			} else if (obj is Component c) {
				c.destroyed = true;
				c.go.components.Remove(c);
			}
		}

		/// <summary>
		/// Instantiate: copies the hierarchy with names, tags, active flags, transforms and every
		/// component's serialized fields; references inside the copy point at the copy.
		/// </summary>
		internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			GameObject clone = CloneTree(original, null, map, sources);
			clone.name = original.name + "(Clone)";
			clone.transform.localPosition = position;
			clone.transform.localRotation = rotation;
			foreach (Component src in sources) {
				Component dst = (Component)map[src];
				// Only public instance fields are copied, whereas Unity's Instantiate also copies
				// private fields marked SerializeField; here such fields keep what the constructor
				// and initialisers give them.
				foreach (FieldInfo f in src.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (Serialized(f.FieldType)) f.SetValue(dst, Remap(f.GetValue(src), map));
			}
			Awaken(clone);
			return clone;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources) {
			GameObject dst = new GameObject(src.name) { tag = src.tag, active = src.active };
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localScale = src.transform.localScale;
			dst.transform.localRotation = src.transform.localRotation;
			if (parent != null) {
				dst.transform._parent = parent;
				parent.children.Add(dst.transform);
			}
			foreach (Component c in src.components) {
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				copy.go = dst;
				dst.components.Add(copy);
				map[c] = copy;
				sources.Add(c);
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, dst.transform, map, sources);
			return dst;
		}

		/// <summary>
		/// Fields of a custom class or struct type count as not serialized and stay unset in a
		/// clone, unlike Unity, which copies those marked Serializable.
		/// </summary>
		static bool Serialized(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector2) || t == typeof(Vector3)
				|| t == typeof(Quaternion) || t == typeof(Color) || typeof(Object).IsAssignableFrom(t);
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			if (value is Object o) return map.TryGetValue(o, out Object inner) ? inner : o;
			if (value is Array a) {
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}

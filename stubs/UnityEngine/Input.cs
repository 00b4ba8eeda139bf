// Stand-in for the Unity engine's input and physics: Input (set by the host), Camera, rays,
// BoxCollider/Physics.Raycast, CircleCollider2D/Physics2D.RaycastAll, and the event system's
// pointer clicks on 2D colliders.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public static class Input {
		static bool held;
		static int pressFrame = -1;
		static Collider2D pressed;
		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButtonDown(int button) { return held && Engine.frameCount == pressFrame; }
		public static bool GetMouseButton(int button) { return held; }

		/// <summary>The host presses at a screen point; the press counts in the next frame.</summary>
		public static void Press(Vector3 point) {
			mousePosition = point;
			held = true;
			pressFrame = Engine.frameCount + 1;
			pressed = Physics2D.Under(point);
		}

		/// <summary>Releasing over the 2D collider that was pressed clicks its IPointerClickHandlers.</summary>
		public static void Release() {
			held = false;
			Collider2D under = Physics2D.Under(mousePosition);
			if (under && under == pressed)
				foreach (IPointerClickHandler h in under.GetComponents<IPointerClickHandler>())
					h.OnPointerClick(new PointerEventData());
			pressed = null;
		}
	}

	public class Camera : Component {
		/// <summary>The active camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (GameObject go in Engine.Objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
				return null;
			}
		}
		/// <summary>Screen point = world point; the ray looks straight down z.</summary>
		public Ray ScreenPointToRay(Vector3 point) { return new Ray(new Vector3(point.x, point.y, -1000), new Vector3(0, 0, 1)); }
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public class Collider : Component { }

	public class BoxCollider : Collider {
		/// <summary>In world units.</summary>
		public Vector3 size;
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
	}

	public static class Physics {
		/// <summary>Hits the first active BoxCollider under the ray's point.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit = new RaycastHit();
			foreach (GameObject go in Engine.Objects) {
				BoxCollider box = go.GetComponent<BoxCollider>();
				if (box == null || !go.activeInHierarchy) continue;
				Vector3 p = go.transform.position;
				if (Math.Abs(ray.origin.x - p.x) <= box.size.x / 2 && Math.Abs(ray.origin.y - p.y) <= box.size.y / 2) {
					hit.collider = box;
					return true;
				}
			}
			return false;
		}
	}

	public class Collider2D : Component { }

	public class CircleCollider2D : Collider2D {
		/// <summary>In world units.</summary>
		public float radius;
	}

	public struct RaycastHit2D {
		public Collider2D collider { get; internal set; }
		internal float distance;
	}

	public static class Physics2D {
		/// <summary>The active circles that the endless ray crosses, nearest first.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) {
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector3 d = ((Vector3)direction).normalized;
			foreach (CircleCollider2D c in Circles()) {
				Vector3 m = c.transform.position - (Vector3)origin;
				m.z = 0;
				float t = Vector3.Dot(m, d);
				float miss2 = m.magnitude * m.magnitude - t * t, r2 = c.radius * c.radius;
				if (miss2 > r2) continue;
				float half = (float)Math.Sqrt(r2 - miss2);
				if (t + half < 0) continue;
				hits.Add(new RaycastHit2D { collider = c, distance = Math.Max(0, t - half) });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		/// <summary>The active circle under a point whose centre is nearest.</summary>
		internal static Collider2D Under(Vector3 point) {
			CircleCollider2D best = null;
			float bestDist = float.MaxValue;
			foreach (CircleCollider2D c in Circles()) {
				Vector3 m = c.transform.position - point;
				m.z = 0;
				if (m.magnitude <= c.radius && m.magnitude < bestDist) { best = c; bestDist = m.magnitude; }
			}
			return best;
		}

		static IEnumerable<CircleCollider2D> Circles() {
			foreach (GameObject go in Engine.Objects) {
				CircleCollider2D c = go.GetComponent<CircleCollider2D>();
				if (c != null && go.activeInHierarchy) yield return c;
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	public class PointerEventData { }

	public interface IPointerClickHandler {
		void OnPointerClick(PointerEventData eventData);
	}
}

// Small working replacement of DOTween (DG.Tweening): DOMove, DOLocalMove, DOScale and DORotate
// move a Transform linearly over the given seconds on the engine's frame loop; OnComplete runs once
// at the end; a tween whose object is destroyed stops.
using System;
using UnityEngine;

namespace DG.Tweening {
	public delegate void TweenCallback();

	public class Tweener {
		TweenCallback onComplete;
		public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

		internal Tweener(Transform target, Vector3 from, Vector3 to, float duration, Action<Vector3> set) {
			float elapsed = 0;
			Engine.OnFrame(() => {
				if (!target) return false;
				elapsed += Time.deltaTime;
				float p = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
				set(from + (to - from) * p);
				if (p < 1) return true;
				if (onComplete != null) onComplete();
				return false;
			});
		}
	}

	public static class ShortcutExtensions {
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) {
			return new Tweener(t, t.position, endValue, duration, v => t.position = v);
		}
		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) {
			return new Tweener(t, t.localPosition, endValue, duration, v => t.localPosition = v);
		}
		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) {
			return new Tweener(t, t.localScale, endValue, duration, v => t.localScale = v);
		}
		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) {
			return new Tweener(t, t.localRotation.eulerAngles, endValue, duration, v => {
				Quaternion q = t.localRotation;
				q.eulerAngles = v;
				t.localRotation = q;
			});
		}
	}
}

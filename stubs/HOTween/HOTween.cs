// Stands in for HOTween (Holoville.HOTween.HOTween), the tween engine: creates, kills and (through a hidden driver object) updates every tween each engine frame.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween {
	public static class HOTween {
		private static readonly List<ABSTweenComponent> _tweens = new List<ABSTweenComponent>();
		private static HOTweenDriver _driver;

		public static void Init() { EnsureDriver(); }

		public static Tweener To(object target, float duration, TweenParms parms) { return Add(new Tweener(target, duration, parms, false)); }
		public static Tweener To(object target, float duration, string propName, object value) { return To(target, duration, new TweenParms().Prop(propName, value)); }
		public static Tweener From(object target, float duration, TweenParms parms) { return Add(new Tweener(target, duration, parms, true)); }
		public static Tweener From(object target, float duration, string propName, object value) { return From(target, duration, new TweenParms().Prop(propName, value)); }

		public static int Kill(object target) {
			int n = 0;
			foreach (ABSTweenComponent t in _tweens.ToArray()) n += t.KillTarget(target);
			return n;
		}

		internal static T Add<T>(T tween) where T : ABSTweenComponent {
			EnsureDriver();
			_tweens.Add(tween);
			return tween;
		}

		internal static void Remove(ABSTweenComponent tween) { _tweens.Remove(tween); }

		// A destroyed driver means the host reset the world: its tweens went with it.
		private static void EnsureDriver() {
			if (_driver) return;
			_tweens.Clear();
			GameObject go = new GameObject("HOTween");
			go.hideFlags = HideFlags.HideInHierarchy;
			Object.DontDestroyOnLoad(go);
			_driver = go.AddComponent<HOTweenDriver>();
		}

		/// <summary>
		/// Every tween advances here from the driver's Update, whatever its update type, while
		/// HOTween itself also runs tweens in LateUpdate and FixedUpdate, which this stub's
		/// UpdateType does not offer.
		/// </summary>
		internal static void Update() {
			foreach (ABSTweenComponent t in _tweens.ToArray())
				if (!t.killed) t.Advance(t.settings.updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
		}
	}

	internal class HOTweenDriver : MonoBehaviour {
		private void Update() { HOTween.Update(); }
	}
}

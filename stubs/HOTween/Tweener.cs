// Stands in for HOTween's Tweener: tweens named fields/properties (float, int, Vector2, Vector3, Color, Quaternion) of any object by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween {
	internal class TweenProp {
		public readonly string name;
		public readonly object value;
		public readonly bool relative;
		public Type type;
		public Func<object> get;
		public Action<object> set;
		public float[] from, to;
		public TweenProp(string name, object value, bool relative) { this.name = name; this.value = value; this.relative = relative; }
	}

	public class Tweener : ABSTweenComponent {
		private readonly object _target;
		private readonly bool _isFrom;
		private readonly List<TweenProp> _props = new List<TweenProp>();
		private float _duration;
		private bool _started;

		internal Tweener(object target, float duration, TweenParms p, bool isFrom) : base(p.settings) {
			_target = target;
			_duration = duration;
			_isFrom = isFrom;
			foreach (TweenProp def in p.props) _props.Add(new TweenProp(def.name, def.value, def.relative));
			if (isFrom) Startup();
		}

		internal override float Duration { get { return _duration; } }
		internal override bool Started { get { return _started; } }
		internal override int KillTarget(object target) {
			if (killed || !ReferenceEquals(_target, target)) return 0;
			Kill();
			return 1;
		}

		private bool TargetGone { get { UnityEngine.Object o = _target as UnityEngine.Object; return _target == null || (object)o != null && o == null; } }

		private void Startup() {
			_started = true;
			float dist = 0f;
			foreach (TweenProp p in _props) {
				if (!Bind(p)) { Debug.LogWarning("HOTween: " + _target.GetType().Name + " has no public field or property '" + p.name + "'"); continue; }
				float[] cur = ToFloats(p.get()), val = ToFloats(p.value);
				Array.Resize(ref val, cur.Length);
				if (p.relative) for (int i = 0; i < val.Length; i++) val[i] += cur[i];
				p.from = _isFrom ? val : cur;
				p.to = _isFrom ? cur : val;
				float sq = 0f;
				for (int i = 0; i < cur.Length; i++) {
					if (p.type == typeof(Quaternion)) p.to[i] = p.from[i] + WrapAngle(p.to[i] - p.from[i]);
					sq += (p.to[i] - p.from[i]) * (p.to[i] - p.from[i]);
				}
				dist = Math.Max(dist, (float)Math.Sqrt(sq));
				if (_isFrom) p.set(FromFloats(p.type, p.from));
			}
			if (settings.speedBased) _duration = _duration > 0f ? dist / _duration : 0f;
		}

		private bool Bind(TweenProp p) {
			for (Type t = _target.GetType(); t != null; t = t.BaseType) {
				const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
				PropertyInfo pi = t.GetProperty(p.name, flags);
				if (pi != null && pi.CanRead && pi.CanWrite) {
					p.type = pi.PropertyType; p.get = () => pi.GetValue(_target); p.set = v => pi.SetValue(_target, v);
					return true;
				}
				FieldInfo fi = t.GetField(p.name, flags);
				if (fi != null) {
					p.type = fi.FieldType; p.get = () => fi.GetValue(_target); p.set = v => fi.SetValue(_target, v);
					return true;
				}
			}
			return false;
		}

		internal override void Render(float pos) {
			if (TargetGone) { Kill(); return; }
			if (!_started) Startup();
			float k = Ease(settings.ease, _duration > 0f ? pos / _duration : 1f);
			foreach (TweenProp p in _props) {
				if (p.set == null) continue;
				float[] v = new float[p.from.Length];
				for (int i = 0; i < v.Length; i++) v[i] = p.from[i] + (p.to[i] - p.from[i]) * k;
				p.set(FromFloats(p.type, v));
			}
		}

		private static float WrapAngle(float d) {
			d %= 360f;
			return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
		}

		/// <summary>
		/// Only Vector3, Vector2, Color, Quaternion and single numbers are read here, while HOTween
		/// itself also tweens types such as Vector4 and Rect through its plugins; here those types
		/// fall through to Convert.ToSingle, which throws for them.
		/// </summary>
		private static float[] ToFloats(object v) {
			if (v is Vector3) { Vector3 a = (Vector3)v; return new[] { a.x, a.y, a.z }; }
			if (v is Vector2) { Vector2 a = (Vector2)v; return new[] { a.x, a.y }; }
			if (v is Color) { Color a = (Color)v; return new[] { a.r, a.g, a.b, a.a }; }
			if (v is Quaternion) return ToFloats(((Quaternion)v).eulerAngles);
			return new[] { Convert.ToSingle(v) };
		}

		private static object FromFloats(Type t, float[] v) {
			if (t == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
			if (t == typeof(Vector2)) return new Vector2(v[0], v[1]);
			if (t == typeof(Color)) return new Color(v[0], v[1], v[2], v[3]);
			if (t == typeof(Quaternion)) return Quaternion.Euler(new Vector3(v[0], v[1], v[2]));
			if (t == typeof(int)) return (int)Math.Round(v[0]);
			return Convert.ChangeType(v[0], t);
		}

		private static float Ease(EaseType e, float t) {
			const float s = 1.70158f, h = (float)Math.PI / 2f;
			float u = 1f - t;
			switch (e) {
				case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * h);
				case EaseType.EaseOutSine: return (float)Math.Sin(t * h);
				case EaseType.EaseInOutSine: return (1f - (float)Math.Cos(t * Math.PI)) / 2f;
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseOutQuad: return 1f - u * u;
				case EaseType.EaseInCubic: return t * t * t;
				case EaseType.EaseOutCubic: return 1f - u * u * u;
				case EaseType.EaseInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
				case EaseType.EaseInBack: return t * t * ((s + 1f) * t - s);
				case EaseType.EaseOutBack: return 1f - u * u * ((s + 1f) * u - s);
				default: return t;
			}
		}
	}
}

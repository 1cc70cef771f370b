// Stand-in for the Unity engine: the base Object (null once destroyed, Destroy, Instantiate, Find), ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1 }

	public class Object {
		string _name = "";
		internal bool destroyed;
		public virtual string name { get => _name; set => _name = value; }
		public HideFlags hideFlags { get; set; }

		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static void Destroy(Object obj) { if (obj && !EngineHost.pendingDestroy.Contains(obj)) EngineHost.pendingDestroy.Add(obj); }
		public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object obj) {
			if (obj is Component c) obj = c.gameObject;
			if (obj is GameObject g) g.dontDestroy = true;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) {
			foreach (var g in EngineHost.objects.ToArray()) {
				if (!g || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) return g;
				foreach (var c in g.components) if (type.IsInstanceOfType(c) && c) return c;
			}
			return null;
		}

		public static Object Instantiate(Object original) => Clone(original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, (position, rotation));
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
		static Object Clone(Object original, (Vector3, Quaternion)? place) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject g) return Serializer.CloneHierarchy(g, place, null);
			if (original is Component c) {
				var map = new Dictionary<Object, Object>();
				Serializer.CloneHierarchy(c.gameObject, place, map);
				return map[c];
			}
			var copy = original.CloneAsset();
			copy.name = original.name + "(Clone)";
			return copy;
		}
		internal virtual Object CloneAsset() {
			var copy = (Object)Serializer.New(GetType());
			Serializer.ApplyEmpty(copy);
			Serializer.CopyFields(this, copy, new Dictionary<Object, Object>());
			return copy;
		}
	}

	public class ScriptableObject : Object {
		public ScriptableObject() { EngineHost.assets.Add(this); }
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Serializer.New(type);
			Serializer.ApplyEmpty(so);
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}
		internal override Object CloneAsset() {
			var so = base.CloneAsset();
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}
		public override string ToString() => base.ToString();
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1;
		public RequireComponent(Type type) { m_Type0 = type; }
		public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
	}
}

namespace UnityEngine.Serialization {
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAs : System.Attribute {
		public FormerlySerializedAs(string oldName) { this.oldName = oldName; }
		public string oldName { get; }
	}
}

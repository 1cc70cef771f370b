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
		/// <summary>
		/// Uses the type's short name, where Unity prints the namespace-qualified one, as in
		/// UnityEngine.GameObject.
		/// </summary>
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static void Destroy(Object obj) { if (obj && !EngineHost.pendingDestroy.Contains(obj)) EngineHost.pendingDestroy.Add(obj); }
		public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object obj) {
			if (obj is Component c) obj = c.gameObject;
			if (obj is GameObject g) g.dontDestroy = true;
		}
		// A component of an active object (the game asks for components only).
		public static T FindObjectOfType<T>() where T : Object {
			foreach (var g in EngineHost.objects.ToArray())
				if (g && g.activeInHierarchy) foreach (var c in g.components) if (c is T t && c) return t;
			return null;
		}

		public static Object Instantiate(Object original) => Clone(original);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);
		static Object Clone(Object original) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			if (original is GameObject g) return Serializer.CloneHierarchy(g, map);
			if (original is Component c) { Serializer.CloneHierarchy(c.gameObject, map); return map[c]; }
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
		public static T CreateInstance<T>() where T : ScriptableObject {
			var so = (T)Serializer.New(typeof(T));
			Serializer.ApplyEmpty(so);
			return Woken(so);
		}
		internal override Object CloneAsset() => Woken(base.CloneAsset());
		static T Woken<T>(T so) where T : Object {
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}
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
	public sealed class FormerlySerializedAsAttribute : System.Attribute {
		// The JSON assets here use the current names only.
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}

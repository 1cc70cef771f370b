// Stand-in for the Unity engine: what its serializer does (empty values on creation, field copies for Instantiate, asset JSON and its references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {
	internal static class Serializer {
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

		internal static object New(Type t) {
			if (t.IsValueType) return Activator.CreateInstance(t);
			var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static bool IsPlainSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
			&& !t.IsAbstract && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
		/// <summary>
		/// An array or List whose elements are themselves arrays or Lists counts as serializable
		/// here; Unity's serializer skips jagged arrays and Lists of Lists.
		/// </summary>
		static bool IsSerializableType(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| t.IsArray && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType())
			|| IsList(t) && IsSerializableType(t.GetGenericArguments()[0]) || IsPlainSerializable(t);
		internal static FieldInfo[] Fields(Type type) {
			lock (fields) {
				if (fields.TryGetValue(type, out var f)) return f;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) && !fi.IsInitOnly && !fi.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializableType(fi.FieldType))
							list.Add(fi);
				return fields[type] = list.ToArray();
			}
		}
		static object Empty(Type t) =>
			t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : IsList(t) || IsPlainSerializable(t) && !t.IsValueType ? New(t) : null;

		// A null serialized List, array, string or [Serializable] class field gets an empty value, as the engine gives it.
		internal static void ApplyEmpty(object o, int depth = 0) {
			// Nesting stops after eight levels here; Unity's serializer allows a depth of ten.
			if (depth > 7) return;
			foreach (var f in Fields(o.GetType())) {
				var v = f.GetValue(o);
				if (v == null && (v = Empty(f.FieldType)) != null) f.SetValue(o, v);
				if (v != null && IsPlainSerializable(f.FieldType) && !f.FieldType.IsValueType) ApplyEmpty(v, depth + 1);
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
		}
		static object CopyValue(object v, Type t, Dictionary<Object, Object> map) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is string || t.IsValueType) return v;
			if (v is Array a) {
				var et = a.GetType().GetElementType();
				var r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), et, map), i);
				return r;
			}
			if (v is IList l && IsList(v.GetType())) {
				var et = v.GetType().GetGenericArguments()[0];
				var r = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in l) r.Add(CopyValue(e, et, map));
				return r;
			}
			if (IsPlainSerializable(v.GetType())) { var r = New(v.GetType()); CopyFields(v, r, map); return r; }
			return v;
		}

		// Instantiate: copies a GameObject with its children and components; references inside point at the copy.
		internal static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map) {
			var pairs = new List<(Component, Component)>();
			GameObject Make(GameObject g, Transform parent) {
				var n = new GameObject(g.name, parent != null && g.activeSelf) { layer = g.layer, tag = g.tag, hideFlags = g.hideFlags };
				map[g] = n; map[g.transform] = n.transform;
				n.transform.lp = g.transform.lp; n.transform.lr = g.transform.lr; n.transform.ls = g.transform.ls;
				if (parent != null) { n.transform.parentT = parent; parent.children.Add(n.transform); }
				foreach (var c in g.components.ToArray()) if (!(c is Transform) && !c.destroyed) { var nc = n.AddRaw(c.GetType()); map[c] = nc; pairs.Add((c, nc)); }
				foreach (var ch in g.transform.children.ToArray()) Make(ch.go, n.transform);
				return n;
			}
			var root = Make(original, null);
			root.name = original.name + "(Clone)";
			root.transform.lp = original.transform.position;
			root.transform.lr = original.transform.rotation;
			foreach (var (c, nc) in pairs) CopyFields(c, nc, map);
			root.SetActive(original.activeSelf);
			return root;
		}

		// Assets under Resources/: JSON read into a ScriptableObject as the engine deserializes it.
		internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings {
			TypeNameHandling = TypeNameHandling.Auto, ContractResolver = new Resolver(), ObjectCreationHandling = ObjectCreationHandling.Replace
		};
		class Resolver : DefaultContractResolver {
			protected override List<MemberInfo> GetSerializableMembers(Type t) => Fields(t).Cast<MemberInfo>().ToList();
			protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms) {
				var p = base.CreateProperty(m, ms);
				p.Readable = p.Writable = true;
				var t = ((FieldInfo)m).FieldType;
				if (typeof(Object).IsAssignableFrom(t)) p.Converter = Reference.Instance;
				else if ((t.IsArray || IsList(t)) && typeof(Object).IsAssignableFrom(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0])) p.ItemConverter = Reference.Instance;
				return p;
			}
			protected override JsonObjectContract CreateObjectContract(Type t) {
				var c = base.CreateObjectContract(t);
				if (typeof(Object).IsAssignableFrom(t) || IsPlainSerializable(t)) {
					c.DefaultCreator = () => New(t);
					c.DefaultCreatorNonPublic = false;
				}
				if (typeof(ScriptableObject).IsAssignableFrom(t))
					c.OnDeserializedCallbacks.Add((o, ctx) => { ApplyEmpty(o); Messages.Send((Object)o, "OnEnable"); });
				return c;
			}
		}

		// A reference field given as a name: the prefab or asset the host registered under it (a prefab's
		// component of the field's type); an inline object is read as before.
		class Reference : JsonConverter {
			internal static readonly Reference Instance = new Reference();
			public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
			public override bool CanWrite => false;
			public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => throw new NotSupportedException();
			public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s) {
				if (r.TokenType == JsonToken.Null) return null;
				if (r.TokenType != JsonToken.String) return s.Deserialize(r, t);
				var name = (string)r.Value;
				if (!EngineHost.registered.TryGetValue(name, out var o) || !o) { Debug.LogWarning("No asset named " + name + " for a " + t.Name); return null; }
				if (t.IsInstanceOfType(o)) return o;
				var g = o is Component c ? c.gameObject : o as GameObject;
				return t == typeof(GameObject) ? g : g != null && typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : null;
			}
		}
	}
}

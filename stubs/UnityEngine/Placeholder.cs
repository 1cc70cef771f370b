// Stand-in for the Unity engine, HOST SIDE: builds a blank placeholder of what a scene or prefab would hold.
using System;
using System.Reflection;

namespace UnityEngine {
	public static class Placeholder {
		// A GameObject (made inactive) with T; null serialized references filled with blank children, then activated.
		public static T Create<T>(string name, Transform parent = null, int depth = 2) where T : Component {
			var g = new GameObject(name, false);
			if (parent != null) g.transform.SetParent(parent, false);
			var c = g.AddComponent<T>();
			Fill(c, depth);
			g.SetActive(true);
			return c;
		}
		public static void Fill(Component c, int depth = 2) {
			if (depth <= 0) return;
			foreach (var f in Serializer.Fields(c.GetType())) {
				var t = f.FieldType;
				if (f.IsDefined(typeof(HideInInspector), false) || f.GetValue(c) as Object) continue;
				if (t == typeof(GameObject)) { f.SetValue(c, Child(c, f.Name).gameObject); continue; }
				// A reference to another of its own kind links two objects of the scene (a button's neighbours): left empty.
				if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || !Concrete(t) || t == c.GetType()) continue;
				var child = Child(c, f.Name);
				var v = t == typeof(Transform) ? child : child.gameObject.AddComponent(t);
				f.SetValue(c, v);
				Fill(v, depth - 1);
			}
		}
		static bool Concrete(Type t) => t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		static Transform Child(Component c, string name) {
			var g = new GameObject(name);
			g.transform.SetParent(c.transform, false);
			return g.transform;
		}
	}
}

// Stand-in for the Unity engine: GameObject (components, activation, layer, tag).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true, dontDestroy;
		public int layer { get; set; }
		/// <summary>
		/// Any string is taken as a tag here, while Unity throws when a tag is set that is not
		/// defined in its tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool active) {
			this.name = name;
			activeSelfFlag = active;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			EngineHost.objects.Add(this);
		}

		public bool activeSelf => activeSelfFlag;
		/// <summary>
		/// A destroyed object reads as inactive here, while Unity throws a
		/// MissingReferenceException when a member of a destroyed object is reached.
		/// </summary>
		public bool activeInHierarchy {
			get { for (var t = transform; t != null; t = t.parentT) if (!t.go.activeSelfFlag) return false; return !destroyed; }
		}
		public void SetActive(bool value) {
			if (value == activeSelfFlag || destroyed) return;
			bool parentActive = transform.parentT == null || transform.parentT.go.activeInHierarchy;
			activeSelfFlag = value;
			if (!parentActive) return;
			if (value) { Animator.Rewind(this); EngineHost.Wake(this); } else EngineHost.Sleep(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = AddRaw(type);
			if (c is MonoBehaviour mb && activeInHierarchy) EngineHost.WakeOne(mb);
			return c;
		}
		internal Component AddRaw(Type type) {
			var c = (Component)Serializer.New(type);
			c.go = this;
			Serializer.ApplyEmpty(c);
			components.Add(c);
			if (c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
			if (c is ITick) EngineHost.tickers.Add(c);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			var a = GetComponentsInChildren<T>(includeInactive);
			return a.Length > 0 ? a[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, bool inactive, List<T> list) {
			if (!inactive && !g.activeInHierarchy) return;
			foreach (var c in g.components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (var ch in g.transform.children) Collect(ch.go, inactive, list);
		}
		public T GetComponentInParent<T>() {
			for (var t = transform; t != null; t = t.parentT)
				if (t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
			return default;
		}
	}

	internal interface ITick { void Tick(); }

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		internal bool Running => go != null && !destroyed && go.activeInHierarchy && (!(this is Behaviour b) || b.enabled);
	}

	public class Behaviour : Component {
		[SerializeField] bool _enabled = true;
		public bool enabled {
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; EnabledChanged(); }
		}
		internal virtual void EnabledChanged() { }
	}
}

// Stand-in for the Unity engine: Transform (hierarchy; local and world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position {
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// lossyScale is internal in this stub, while Unity's Transform makes it public; here it
		/// multiplies the local scales up the parent chain.
		/// </summary>
		internal Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

		public Vector3 TransformPoint(Vector3 p) {
			var q = lp + lr * Vector3.Scale(ls, p);
			return parentT == null ? q : parentT.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			var q = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent { get => parentT; set => SetParent(value); }
		public void SetParent(Transform p, bool worldPositionStays = true) {
			if (p == this || p != null && p.IsChildOf(this)) return;
			Vector3 wp = position, lossy = lossyScale; Quaternion wr = rotation;
			bool wasActive = go.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				position = wp; rotation = wr;
				if (p != null) { var s = p.lossyScale; ls = new Vector3(Div(lossy.x, s.x), Div(lossy.y, s.y), Div(lossy.z, s.z)); } else ls = lossy;
			}
			bool nowActive = go.activeInHierarchy;
			if (nowActive && !wasActive) { Animator.Rewind(go); EngineHost.Wake(go); } else if (wasActive && !nowActive) EngineHost.Sleep(go);
		}
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Transform Find(string path) {
			var t = this;
			foreach (var part in path.Split('/')) {
				Transform next = null;
				foreach (var c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public bool IsChildOf(Transform other) { for (var t = this; t != null; t = t.parentT) if (t == other) return true; return false; }
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}

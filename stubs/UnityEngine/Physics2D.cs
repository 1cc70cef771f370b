// Stand-in for the Unity engine: colliders and Physics2D ray/circle queries against their real 2D geometry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Collider : Component {
		[SerializeField] bool _enabled = true;
		public bool enabled { get => _enabled; set => _enabled = value; }
	}
	public sealed class BoxCollider : Collider {
		[SerializeField] Vector3 _center, _size = Vector3.one;
		public Vector3 center { get => _center; set => _center = value; }
		public Vector3 size { get => _size; set => _size = value; }
	}

	public abstract class Collider2D : Behaviour {
		[SerializeField] Vector2 _offset;
		public Vector2 offset { get => _offset; set => _offset = value; }
		// The outline in world space (a circle gives its centre and radius instead).
		internal abstract Vector2[] WorldPolygon();
		internal virtual bool Circle(out Vector2 c, out float r) { c = default; r = 0; return false; }
		public Bounds bounds {
			get {
				if (Circle(out var c, out var r)) return new Bounds(c, new Vector3(2 * r, 2 * r, 0));
				var p = WorldPolygon();
				if (p.Length == 0) return new Bounds(transform.position, Vector3.zero);
				float x0 = p.Min(v => v.x), x1 = p.Max(v => v.x), y0 = p.Min(v => v.y), y1 = p.Max(v => v.y);
				return new Bounds(new Vector3((x0 + x1) / 2, (y0 + y1) / 2, transform.position.z), new Vector3(x1 - x0, y1 - y0, 0));
			}
		}
		protected Vector2 W(Vector2 local) => transform.TransformPoint(local + _offset);
	}
	public sealed class BoxCollider2D : Collider2D {
		[SerializeField] Vector2 _size = new Vector2(1, 1);
		public Vector2 size { get => _size; set => _size = value; }
		internal override Vector2[] WorldPolygon() {
			float x = _size.x / 2, y = _size.y / 2;
			return new[] { W(new Vector2(-x, -y)), W(new Vector2(x, -y)), W(new Vector2(x, y)), W(new Vector2(-x, y)) };
		}
	}
	public sealed class CircleCollider2D : Collider2D {
		[SerializeField] float _radius = 0.5f;
		public float radius { get => _radius; set => _radius = value; }
		internal override Vector2[] WorldPolygon() => new Vector2[0];
		internal override bool Circle(out Vector2 c, out float r) {
			c = W(Vector2.zero);
			var s = transform.lossyScale;
			r = _radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			return true;
		}
	}
	public sealed class PolygonCollider2D : Collider2D {
		// Its points are the engine's default square (nothing sets them here).
		static readonly Vector2[] Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		internal override Vector2[] WorldPolygon() => Points.Select(W).ToArray();
	}

	/// <summary>
	/// Holds only the collider and the distance; Unity's RaycastHit2D also gives the point, normal
	/// and fraction of the hit.
	/// </summary>
	public struct RaycastHit2D {
		public Collider2D collider { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics2D {
		static IEnumerable<Collider2D> Colliders(int mask) => EngineHost.objects.Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
			.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToArray();

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) {
			var d = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (var c in Colliders(layerMask)) {
				float t = Enter(c, origin, d, distance);
				if (t >= 0) hits.Add(new RaycastHit2D { collider = c, distance = t });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
			Colliders(layerMask).Where(c => {
				if (c.Circle(out var cc, out var r)) return (cc - point).magnitude <= r + radius;
				var p = c.WorldPolygon();
				if (Inside(p, point)) return true;
				for (int i = 0; i < p.Length; i++) if (SegDist(point, p[i], p[(i + 1) % p.Length]) <= radius) return true;
				return false;
			}).ToArray();

		// Distance along the ray where it enters the collider (0 when it starts inside), or -1.
		static float Enter(Collider2D c, Vector2 o, Vector2 d, float len) {
			if (c.Circle(out var cc, out var r)) {
				var m = o - cc;
				float b = Vector2.Dot(m, d), k = Vector2.Dot(m, m) - r * r;
				if (k <= 0) return 0;
				float disc = b * b - k;
				if (disc < 0) return -1;
				float t = -b - (float)Math.Sqrt(disc);
				return t >= 0 && t <= len ? t : -1;
			}
			var p = c.WorldPolygon();
			if (Inside(p, o)) return 0;
			float best = -1;
			for (int i = 0; i < p.Length; i++) {
				Vector2 a = p[i], e = p[(i + 1) % p.Length] - a;
				float den = d.x * e.y - d.y * e.x;
				if (Math.Abs(den) < 1e-9f) continue;
				var ao = a - o;
				float t = (ao.x * e.y - ao.y * e.x) / den, u = (ao.x * d.y - ao.y * d.x) / den;
				if (t >= 0 && t <= len && u >= 0 && u <= 1 && (best < 0 || t < best)) best = t;
			}
			return best;
		}
		static bool Inside(Vector2[] p, Vector2 q) {
			bool inside = false;
			for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
				if ((p[i].y > q.y) != (p[j].y > q.y) && q.x < (p[j].x - p[i].x) * (q.y - p[i].y) / (p[j].y - p[i].y) + p[i].x) inside = !inside;
			return inside;
		}
		static float SegDist(Vector2 q, Vector2 a, Vector2 b) {
			var ab = b - a;
			float l = Vector2.Dot(ab, ab), t = l == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(q - a, ab) / l);
			return (q - (a + ab * t)).magnitude;
		}
	}
}

// Stand-in for the Unity engine: Camera (orthographic screen/world conversion), Renderer, Material, Shader, Sprite (no drawing).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class Camera : Behaviour {
		[SerializeField] int _cullingMask = -1;
		public int cullingMask { get => _cullingMask; set => _cullingMask = value; }
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public static Camera[] allCameras => EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled && !c.destroyed).ToArray();
		public static Camera main { get { var all = allCameras; return all.FirstOrDefault(c => c.tag == "MainCamera"); } }
		// World units a pixel spans: the 2D Toolkit camera beside it sets the projection to one unit a pixel
		// at zoom 1 (as its ScreenExtents tell the game); a bare camera has the engine's orthographic size of 5.
		float Unit { get { var tk = GetComponent<tk2dCamera>(); return tk != null ? 1f / tk.ZoomFactor : 10f / pixelHeight; } }
		/// <summary>
		/// Every camera maps as an orthographic one here; for a perspective camera Unity would also
		/// scale x and y with the distance given in p.z.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) =>
			transform.position + transform.rotation * new Vector3((p.x - pixelWidth / 2f) * Unit, (p.y - pixelHeight / 2f) * Unit, p.z);
		public Vector3 WorldToScreenPoint(Vector3 p) {
			var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(l.x / Unit + pixelWidth / 2f, l.y / Unit + pixelHeight / 2f, l.z);
		}
	}

	public sealed class Shader : Object {
		/// <summary>
		/// Always returns a new shader under the given name; Unity returns null when no shader of
		/// that name exists.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Shader shader;
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.colors) colors[p.Key] = p.Value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : propertyName == "_Color" ? Color.white : Color.clear;
		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
		internal override Object CloneAsset() => new Material(this);
	}

	public class Renderer : Component {
		[SerializeField] bool _enabled = true;
		[SerializeField] Material _shared;
		[SerializeField] string _sortingLayerName = "Default";
		[SerializeField] int _sortingOrder;
		Material _instance;
		public bool enabled { get => _enabled; set => _enabled = value; }
		public Material sharedMaterial { get => _shared; set { _shared = value; _instance = null; } }
		public Material material {
			get {
				if (_instance == null || _instance != _shared) {
					_instance = _shared == null ? new Material((Shader)null) : new Material(_shared) { name = _shared.name + " (Instance)" };
					_shared = _instance;
				}
				return _instance;
			}
			set => sharedMaterial = value;
		}
		public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value; }
		public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
	}

	public sealed class Sprite : Object {
		public Bounds bounds { get; internal set; }
	}

	public sealed class SpriteRenderer : Renderer {
		[SerializeField] Sprite _sprite;
		[SerializeField] Color _color = Color.white;
		public Sprite sprite { get => _sprite; set => _sprite = value; }
		public Color color { get => _color; set => _color = value; }
	}

	public sealed class TrailRenderer : Renderer { }
	public sealed class MeshRenderer : Renderer { }
}

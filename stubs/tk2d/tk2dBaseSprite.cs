// Stands in for 2D Toolkit's tk2dBaseSprite: keeps what is set on it (sprite, colour, scale, order, flip); draws nothing.
using UnityEngine;

// The renderer comes with the sprite (as the real one requires it), so a sprite that never woke still has one.
[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour {
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	// Size in world units of a sprite at scale 1 (there is no texture to measure).
	public const float NominalSize = 64f;

	public string spriteName;
	public int spriteId = -1;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	tk2dSpriteCollectionData _collection;

	public tk2dSpriteCollectionData Collection { get { return _collection; } set { _collection = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public bool FlipX {
		get { return _scale.x < 0; }
		set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
	}
	public int SortingOrder {
		get { return GetComponent<Renderer>().sortingOrder; }
		set { GetComponent<Renderer>().sortingOrder = value; }
	}
	public tk2dSpriteDefinition CurrentSprite { get { return new tk2dSpriteDefinition { name = spriteName }; } }
	public tk2dSpriteDefinition GetCurrentSpriteDef() { return CurrentSprite; }

	public bool SetSprite(string name) { return SetSprite(_collection, name); }

	// A sprite with no collection takes any name; with one, only a name in its list.
	public bool SetSprite(tk2dSpriteCollectionData collection, string name) {
		int id = collection != null ? collection.GetSpriteIdByName(name) : -1;
		if (collection != null && id < 0) {
			Debug.LogError("SetSprite - Sprite not found in collection: " + name);
			return false;
		}
		_collection = collection;
		spriteId = id;
		spriteName = name;
		return true;
	}

	protected virtual Vector2 Dimensions { get { return new Vector2(NominalSize, NominalSize); } }

	public Bounds GetBounds() {
		Vector2 d = Dimensions;
		return new Bounds(Vector3.zero, new Vector3(d.x * Mathf.Abs(_scale.x), d.y * Mathf.Abs(_scale.y), 0f));
	}

	// Rebuilds the mesh in the toolkit; here there is no mesh.
	public void ForceBuild() {}
}

// Stands in for the game's copy of 2D Toolkit's tk2dAnimationAdapter: values an animation drives (colour, scale,
// dimensions, tint) pushed onto the sprite beside it each frame.
using UnityEngine;

public class tk2dAnimationAdapter : MonoBehaviour {
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public Vector2 dimensions;
	public Color tintColor = Color.clear;
	Color _appliedTint = Color.clear;

	public tk2dBaseSprite sprite { get { return GetComponent<tk2dBaseSprite>(); } }

	void Awake() {
		tk2dBaseSprite s = sprite;
		if (s != null) {
			color = s.color;
			scale = s.scale;
			if (s is tk2dSlicedSprite) {
				dimensions = ((tk2dSlicedSprite)s).dimensions;
			}
		}
	}

	void LateUpdate() {
		tk2dBaseSprite s = sprite;
		if (s == null) {
			return;
		}
		s.color = color;
		s.scale = scale;
		if (s is tk2dSlicedSprite) {
			((tk2dSlicedSprite)s).dimensions = dimensions;
		}
		if (tintColor != _appliedTint) {
			_appliedTint = tintColor;
			s.GetComponent<Renderer>().material.SetColor("_TintColor", tintColor);
		}
	}
}

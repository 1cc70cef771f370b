using UnityEngine;

/// <summary>
/// Tints the tk2d sprite beside it through its material's _TintColor, so a tween of tintColor flashes the
/// sprite (clear: no tint). Made after tk2dAnimationAdapter.
/// </summary>
public class tk2dTintAdapter : MonoBehaviour {
	[SerializeField]
	private Color _tintColor = Color.clear;

	public tk2dBaseSprite sprite {
		get { return GetComponent<tk2dBaseSprite>(); }
	}

	public Color tintColor {
		get { return _tintColor; }
		set {
			_tintColor = value;
			sprite.GetComponent<Renderer>().material.SetColor("_TintColor", value);
		}
	}
}

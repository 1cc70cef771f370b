using UnityEngine;

// A layer that shows an image; its colour is the clip's tint with the frame's opacity.
public abstract class AEFootage : AESprite {
	private Color _tint = Color.white;
	private float _opacity = 1f;

	public AELayerBlendingType blending { get { return _layer.blending; } }
	public abstract Color color { get; set; }

	// Loads the layer's image onto the plane.
	public abstract void SetMaterial();

	public void SetColor(Color tint) {
		_tint = tint;
		ApplyColor();
	}

	public override void GoToFrame(int frame, bool force) {
		base.GoToFrame(frame, force);
		if (_shownFrame != null && (_shownFrame.opacity != _opacity || force)) {
			_opacity = _shownFrame.opacity;
			ApplyColor();
		}
	}

	private void ApplyColor() {
		Color c = _tint;
		c.a *= _opacity;
		color = c;
	}
}

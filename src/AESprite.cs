using UnityEngine;

// The object that shows one layer of a clip. The sprite's transform carries the layer's position
// and rotation, its plane the pivot offset, size and visibility; attached layers go under childAnchor.
public abstract class AESprite : MonoBehaviour {
	public int layerId;
	public Transform plane;
	public GameObject childAnchor;
	protected AELayerTemplate _layer;
	protected AfterEffectAnimation _anim;
	// Size of the plane at scale 1.
	protected float w = 1f;
	protected float h = 1f;
	protected AEFrameTemplate _shownFrame;

	public AELayerTemplate layer { get { return _layer; } set { _layer = value; _shownFrame = null; } }
	public AfterEffectAnimation anim { get { return _anim; } set { _anim = value; } }

	public virtual void init(AELayerTemplate layer, AfterEffectAnimation anim) {
		this.layer = layer;
		_anim = anim;
		layerId = layer.index;
		name = layer.name;
	}

	public void AddChild(AESprite child) {
		child.transform.parent = childAnchor.transform;
	}

	// Puts the layer's values for the frame on the sprite; unless forced, a frame that is the one
	// already shown (compressed frames share one) is skipped.
	public virtual void GoToFrame(int frame, bool force) {
		if (_layer == null || _layer.frames.Count == 0) return;
		AEFrameTemplate f = _layer.GetFrame(frame);
		if (f == _shownFrame && !force) return;
		_shownFrame = f;
		transform.localPosition = new Vector3(f.positionUnity.x, f.positionUnity.y, transform.localPosition.z);
		transform.localRotation = Quaternion.Euler(0f, 0f, -f.rotation);
		plane.localPosition = new Vector3(-f.pivot.x * f.scale.x, f.pivot.y * f.scale.y, 0f);
		plane.localScale = new Vector3(w * f.scale.x, h * f.scale.y, 1f);
		plane.gameObject.SetActive(f.visible);
	}
}

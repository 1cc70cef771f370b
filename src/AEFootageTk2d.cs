using UnityEngine;

// A footage layer drawn by a 2D Toolkit sprite on its plane, taking the image named after the
// layer's source from the clip's sprite collection.
public class AEFootageTk2d : AEFootage {
	private tk2dSprite _sprite;

	public tk2dSprite sprite {
		get {
			if (_sprite == null) _sprite = plane.GetComponent<tk2dSprite>();
			return _sprite;
		}
	}

	public override Color color { get { return sprite.color; } set { sprite.color = value; } }

	public override void init(AELayerTemplate layer, AfterEffectAnimation anim) {
		base.init(layer, anim);
		SetMaterial();
		RefreshZIndex();
	}

	public override void SetMaterial() {
		AEAnimationTk2d a = _anim as AEAnimationTk2d;
		if (a != null && a.spriteCollection != null) sprite.SetSprite(a.spriteCollection, _layer.sourceNoExt);
	}

	public void SetSortingOrder(int order) {
		sprite.SortingOrder = order;
	}

	public void SetSortingLayer(string layerName) {
		plane.GetComponent<Renderer>().sortingLayerName = layerName;
	}

	public void SetTintMaterial(Material material) {
		plane.GetComponent<Renderer>().sharedMaterial = material;
	}

	// Depth from the layer's place in the composition (layer 1 in front), by the clip's z settings.
	public void RefreshZIndex() {
		AEAnimationTk2d a = _anim as AEAnimationTk2d;
		if (a == null || _layer == null) return;
		Vector3 p = transform.localPosition;
		p.z = _layer.index * a.zIndexFactor + a.zIndexOffset;
		transform.localPosition = p;
	}
}

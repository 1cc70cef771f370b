using UnityEngine;

// One layer's values on one frame of a composition.
[System.Serializable]
public class AEFrameTemplate {
	public Vector3 positionUnity;
	public Vector3 pivot;
	public Vector3 scale = Vector3.one;
	public float rotation;
	public float opacity = 1f;
	public bool visible = true;
	// Set by CompareToFrame: every value equals the previous frame's, so the layer can share that frame.
	public bool sameAsPrevious;

	public void CompareToFrame(AEFrameTemplate previous) {
		sameAsPrevious = previous != null && positionUnity == previous.positionUnity && pivot == previous.pivot
			&& scale == previous.scale && rotation == previous.rotation && opacity == previous.opacity && visible == previous.visible;
	}
}

using System.Collections.Generic;
using UnityEngine;

// One layer of a composition: what it shows and its values frame by frame.
[System.Serializable]
public class AELayerTemplate {
	public int index;
	// Index of the layer this one is attached to; 0 for none.
	public int parent;
	public string name = string.Empty;
	public AELayerType type;
	public AELayerBlendingType blending;
	public string sourceNoExt = string.Empty;
	public float width;
	public float height;
	// The nested composition of a COMPOSITION layer.
	public AECompositionTemplate composition;
	public List<AEFrameTemplate> frames = new List<AEFrameTemplate>();

	public int totalFrames { get { return frames.Count; } }

	// Past its last frame a layer holds that frame.
	public AEFrameTemplate GetFrame(int frame) {
		return frames[Mathf.Clamp(frame, 0, frames.Count - 1)];
	}

	public void SetFrames(List<AEFrameTemplate> newFrames) {
		frames = newFrames;
	}

	// A frame equal to the one before is replaced by that one, so showing it again is skipped.
	public void CompressFrames() {
		for (int i = 1; i < frames.Count; i++) {
			if (frames[i].sameAsPrevious) frames[i] = frames[i - 1];
		}
	}
}

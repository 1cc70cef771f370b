// Stands in for 2D Toolkit's tk2dSpriteAnimator: plays named clips (by name, from a frame) on the sprite beside it.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour {
	// The clips it can play; a name not among them gets a blank clip of a few frames, as the host's placeholders do.
	public List<tk2dSpriteAnimationClip> clips;
	public int CurrentFrame { get; private set; }
	public tk2dSpriteAnimationClip CurrentClip { get; private set; }

	public tk2dBaseSprite Sprite {
		get {
			tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
			return sprite != null ? sprite : gameObject.AddComponent<tk2dSprite>();
		}
	}

	public void PlayFromFrame(int frame) {
		PlayFromFrame(CurrentClip != null ? CurrentClip.name : clips.Count > 0 ? clips[0].name : "default", frame);
	}

	public void PlayFromFrame(string name, int frame) {
		CurrentClip = clips.Find(c => c.name == name);
		if (CurrentClip == null) {
			CurrentClip = new tk2dSpriteAnimationClip { name = name };
			clips.Add(CurrentClip);
		}
		CurrentFrame = Mathf.Clamp(frame, 0, CurrentClip.frames.Length - 1);
	}
}

// Stands in for 2D Toolkit's tk2dSpriteAnimationClip: a name, a rate and the sprite id of each frame.
[System.Serializable]
public class tk2dSpriteAnimationClip {
	public string name;
	public float fps = 30f;
	public int[] frames = new int[8];
}

// Stands in for 2D Toolkit's tk2dSpriteAnimator: plays named clips on the sprite beside it (no frames are drawn).
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour {
	public tk2dSpriteAnimationClip CurrentClip { get; private set; }

	public tk2dBaseSprite Sprite {
		get {
			tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
			return sprite != null ? sprite : gameObject.AddComponent<tk2dSprite>();
		}
	}

	public void PlayFromFrame(int frame) {
		PlayFromFrame(CurrentClip != null ? CurrentClip.name : "default", frame);
	}

	// Clips are blank placeholders: each name asked for is a clip of a few frames.
	public void PlayFromFrame(string name, int frame) {
		CurrentClip = new tk2dSpriteAnimationClip { name = name };
	}
}

// Stands in for 2D Toolkit's tk2dSpriteAnimationClip: a name, a rate and the sprite id of each frame.
public class tk2dSpriteAnimationClip {
	public string name;
	public float fps = 30f;
	public int[] frames = new int[8];
}

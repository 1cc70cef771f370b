// Stands in for 2D Toolkit's tk2dUIMask: a masking rectangle of a size and anchor; no mesh is built.
using UnityEngine;

public class tk2dUIMask : MonoBehaviour {
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
	public Vector2 size = new Vector2(1f, 1f);

	// Builds the mask mesh in the toolkit; here there is nothing to draw.
	public void Build() {}
}

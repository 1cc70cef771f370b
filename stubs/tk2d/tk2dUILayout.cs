// Stands in for 2D Toolkit's tk2dUILayout: a layout's local bounds.
using UnityEngine;

public class tk2dUILayout : MonoBehaviour {
	public Vector3 bMin = new Vector3(0f, -tk2dBaseSprite.NominalSize, 0f);
	public Vector3 bMax = new Vector3(tk2dBaseSprite.NominalSize, 0f, 0f);

	public Vector3 GetMinBounds() { return Vector3.Min(bMin, bMax); }
	public Vector3 GetMaxBounds() { return Vector3.Max(bMin, bMax); }
}

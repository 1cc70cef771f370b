using UnityEngine;

/// <summary>
/// Keeps this object at an offset from another transform.
/// </summary>
public class LinkPosition : MonoBehaviour {
	public Transform linkTo;
	public Vector3 offset;

	void LateUpdate() {
		if (linkTo != null) {
			transform.position = linkTo.position + offset;
		}
	}
}

// Stands in for 2D Toolkit's tk2dCameraAnchor: the camera its object is pinned to.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour {
	public Camera AnchorCamera;
}

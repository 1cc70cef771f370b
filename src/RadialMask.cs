using UnityEngine;

/// <summary>
/// Reveals a ring fill up to angle degrees (clockwise from the top) by turning its two half masks: the right
/// half covers 0-180, the left half 180-360.
/// </summary>
public class RadialMask : MonoBehaviour {
	public Transform rightHalf;
	public Transform leftHalf;

	private float _angle;

	public float angle {
		get { return _angle; }
		set {
			_angle = Mathf.Clamp(value, 0f, 360f);
			rightHalf.localRotation = Quaternion.Euler(0f, 0f, -Mathf.Min(_angle, 180f));
			leftHalf.localRotation = Quaternion.Euler(0f, 0f, -Mathf.Max(_angle - 180f, 0f));
		}
	}
}

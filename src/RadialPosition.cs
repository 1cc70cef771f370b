using UnityEngine;

/// <summary>
/// Keeps its object on a circle: angle degrees clockwise from the top, radius away from a centre in world
/// space. Angle and radius can be tweened; the object's depth (z) is left as it is.
/// </summary>
public class RadialPosition : MonoBehaviour {
	private Vector3 _center;
	private float _radius;
	private float _angle;

	public void SetPosition(Vector3 center, float radius, float angle) {
		_center = center;
		_radius = radius;
		this.angle = angle;
	}

	private void Refresh() {
		float rad = _angle * Mathf.Deg2Rad;
		transform.position = new Vector3(_center.x + Mathf.Sin(rad) * _radius, _center.y + Mathf.Cos(rad) * _radius, transform.position.z);
	}

	public float angle {
		get { return _angle; }
		set {
			_angle = value;
			Refresh();
		}
	}

	public float radius {
		get { return _radius; }
		set {
			_radius = value;
			Refresh();
		}
	}
}

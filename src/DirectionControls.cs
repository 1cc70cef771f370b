using System;
using UnityEngine;

/// <summary>
/// The way a character faces. Facing west mirrors its animation; north and south keep the last
/// mirroring.
/// </summary>
public class DirectionControls : MonoBehaviour {
	public event Action DirectionChanged;

	public Direction initialDirection = Direction.East;

	private Direction _direction;
	private AEAnimationControllerTk2d _animator;

	void Awake() {
		_animator = GetComponentInChildren<AEAnimationControllerTk2d>(true);
		_direction = initialDirection;
		Apply();
	}

	public Direction direction {
		get { return _direction; }
		set {
			if (value == _direction) {
				return;
			}
			_direction = value;
			Apply();
			if (DirectionChanged != null) {
				DirectionChanged();
			}
		}
	}

	/// <summary>
	/// Unit vector of the facing: east +x, north +y.
	/// </summary>
	public Vector3 directionVector {
		get { return ToVector(_direction); }
	}

	public static Vector3 ToVector(Direction direction) {
		switch (direction) {
			case Direction.North: return new Vector3(0f, 1f, 0f);
			case Direction.East: return new Vector3(1f, 0f, 0f);
			case Direction.South: return new Vector3(0f, -1f, 0f);
			case Direction.West: return new Vector3(-1f, 0f, 0f);
			default: return Vector3.zero;
		}
	}

	public void TurnAround() {
		switch (_direction) {
			case Direction.North: direction = Direction.South; break;
			case Direction.East: direction = Direction.West; break;
			case Direction.South: direction = Direction.North; break;
			case Direction.West: direction = Direction.East; break;
		}
	}

	/// <summary>
	/// Faces along the larger of the horizontal and vertical distances to the position.
	/// </summary>
	public void FacePosition(Vector3 position) {
		Vector3 offset = position - transform.position;
		if (Mathf.Abs(offset.x) >= Mathf.Abs(offset.y)) {
			direction = offset.x < 0f ? Direction.West : Direction.East;
		} else {
			direction = offset.y < 0f ? Direction.South : Direction.North;
		}
	}

	private void Apply() {
		if (_animator != null && (_direction == Direction.East || _direction == Direction.West)) {
			_animator.flipH = _direction == Direction.West;
		}
	}
}

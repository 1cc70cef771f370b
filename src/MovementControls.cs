using System.Collections;
using UnityEngine;

/// <summary>
/// Runs and jumps a character to a position, playing its run clip and facing the way it goes. A
/// new move, CancelRunTo or deactivation ends the move under way where it stands.
/// </summary>
public class MovementControls : MonoBehaviour {
	/// <summary>
	/// World units per second.
	/// </summary>
	public float runSpeed = 150f;
	public float jumpDuration = 0.5f;
	public float jumpHeight = 40f;

	private AEAnimationControllerTk2d _animator;
	private DirectionControls _direction;
	private bool _isRunning;
	private int _moveId;

	void Awake() {
		_animator = GetComponentInChildren<AEAnimationControllerTk2d>(true);
		_direction = GetComponent<DirectionControls>();
	}

	void OnDisable() {
		_moveId++;
		_isRunning = false;
	}

	public AEAnimationControllerTk2d animator {
		get { return _animator; }
	}

	public DirectionControls direction {
		get { return _direction; }
	}

	public bool isRunning {
		get { return _isRunning; }
	}

	public float GetRunTimeToPosition(Vector3 position) {
		Vector3 offset = position - transform.position;
		offset.z = 0f;
		return offset.magnitude / runSpeed;
	}

	/// <summary>
	/// Ends facing endDirection unless it is Direction.Null.
	/// </summary>
	public IEnumerator RunTo(Vector3 position, Direction endDirection = Direction.Null) {
		int id = ++_moveId;
		position.z = transform.position.z;
		_isRunning = true;
		_direction.FacePosition(position);
		string clip = "run_side";
		if (_direction.direction == Direction.North && _animator.ContainsClip("run_north")) {
			clip = "run_north";
		} else if (_direction.direction == Direction.South && _animator.ContainsClip("run_south")) {
			clip = "run_south";
		}
		_animator.Play(clip, false, true, false);
		while (id == _moveId) {
			Vector3 offset = position - transform.position;
			float step = runSpeed * Time.deltaTime;
			if (offset.magnitude <= step) {
				transform.position = position;
				break;
			}
			transform.position += offset.normalized * step;
			yield return null;
		}
		if (id != _moveId) {
			yield break;
		}
		_isRunning = false;
		if (endDirection != Direction.Null) {
			_direction.direction = endDirection;
		}
		_animator.PlayDefault(true);
	}

	public IEnumerator RunForward(float distance) {
		return RunTo(transform.position + _direction.directionVector * distance);
	}

	public void CancelRunTo() {
		if (!_isRunning) {
			return;
		}
		_moveId++;
		_isRunning = false;
		_animator.PlayDefault(true);
	}

	/// <summary>
	/// Jumps in an arc; faceTarget turns toward the landing spot first. With playAnimation and a
	/// "jump" clip the jump lasts that clip (attacks time their hits by its duration), otherwise
	/// jumpDuration; timeScale speeds both up.
	/// </summary>
	public IEnumerator JumpToTimed(Vector3 position, bool faceTarget = true, bool playAnimation = true, float timeScale = 1f) {
		int id = ++_moveId;
		_isRunning = false;
		Vector3 start = transform.position;
		position.z = start.z;
		if (faceTarget) {
			_direction.FacePosition(position);
		}
		float duration = jumpDuration;
		if (playAnimation && _animator.ContainsClip("jump")) {
			AfterEffectAnimation jump = _animator.GetClipByName("jump").anim;
			jump.timeScale = timeScale;
			duration = jump.duration;
			_animator.Play("jump", false, true, false);
		}
		duration /= timeScale;
		for (float t = 0f; t < duration; t += Time.deltaTime) {
			if (id != _moveId) {
				yield break;
			}
			float k = t / duration;
			transform.position = Vector3.Lerp(start, position, k) + new Vector3(0f, jumpHeight * 4f * k * (1f - k), 0f);
			yield return null;
		}
		if (id == _moveId) {
			transform.position = position;
		}
	}

	/// <summary>
	/// Hops the distance along the direction, keeping the facing.
	/// </summary>
	public IEnumerator JumpToTimed(Direction direction, float distance, bool playAnimation = false) {
		return JumpToTimed(transform.position + DirectionControls.ToVector(direction) * distance, false, playAnimation);
	}
}

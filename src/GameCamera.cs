using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The camera that looks at the rooms. position and zoom are the resting values (tweened by the
/// game); the shaker on the same object adds its offsets on top of them each frame.
/// </summary>
[RequireComponent(typeof(Camera), typeof(tk2dCamera))]
[RequireComponent(typeof(Shaker))]
public class GameCamera : MonoBehaviour {
	public static GameCamera instance;

	public event Action PanComplete;

	public ScreenFlasher screenFlasher;
	/// <summary>
	/// Catches touches that hit nothing else.
	/// </summary>
	public tk2dUIItem screenTouch;
	public RoomSwipeController roomSwipeController;
	public float panTime = 0.75f;

	private Camera _camera;
	private tk2dCamera _cameraTk2d;
	private Shaker _screenShaker;
	private Vector3 _position;
	private float _zoom = 1f;

	void Awake() {
		instance = this;
		_camera = GetComponent<Camera>();
		_cameraTk2d = GetComponent<tk2dCamera>();
		_screenShaker = GetComponent<Shaker>();
		_position = transform.position;
		_zoom = _cameraTk2d.ZoomFactor;
	}

	/// <summary>
	/// Puts the camera back at rest before the shaker's LateUpdate adds this frame's offsets.
	/// </summary>
	void Update() {
		transform.position = new Vector3(_position.x, _position.y, transform.position.z);
		_cameraTk2d.ZoomFactor = _zoom;
	}

	/// <summary>
	/// Moves to the target over panTime, then raises PanComplete.
	/// </summary>
	public IEnumerator PanTo(Vector3 target) {
		Vector3 start = _position;
		for (float t = 0f; t < panTime; t += Time.deltaTime) {
			position = Vector3.Lerp(start, target, Mathf.SmoothStep(0f, 1f, t / panTime));
			yield return null;
		}
		position = target;
		if (PanComplete != null) {
			PanComplete();
		}
	}

	public Vector3 position {
		get { return _position; }
		set {
			_position = value;
			transform.position = new Vector3(value.x, value.y, transform.position.z);
		}
	}

	public float zoom {
		get { return _zoom; }
		set {
			_zoom = value;
			_cameraTk2d.ZoomFactor = value;
		}
	}

	public Camera camera {
		get { return _camera; }
	}

	public tk2dCamera cameraTk2d {
		get { return _cameraTk2d; }
	}

	public Shaker screenShaker {
		get { return _screenShaker; }
	}
}

// Stands in for 2D Toolkit's tk2dCamera: the world rectangle the screen shows at its zoom.
using UnityEngine;

public class tk2dCamera : MonoBehaviour {
	static tk2dCamera _instance;
	public float ZoomFactor = 1f;

	public static tk2dCamera Instance { get { return _instance; } }

	void Awake() {
		_instance = this;
	}

	public Rect ScreenExtents {
		get {
			float w = Screen.width / ZoomFactor, h = Screen.height / ZoomFactor;
			return new Rect(-w * 0.5f, -h * 0.5f, w, h);
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// Pausing stops game time, opens the pause screen and tells listeners; resuming restores the
/// time scale from before the pause. While disabled the game can't be paused.
/// </summary>
public class PauseManager : MonoBehaviour {
	public event Action<bool> OnPaused;

	public bool isEnabled = true;

	private static PauseManager _instance;
	private bool _isPaused;
	private float _timeScale = 1f;

	public static PauseManager instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("PauseManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PauseManager>();
			}
			return _instance;
		}
	}

	public bool isPaused {
		get { return _isPaused; }
	}

	public void Pause() {
		if (!isEnabled || _isPaused) {
			return;
		}
		_isPaused = true;
		_timeScale = Time.timeScale;
		Time.timeScale = 0f;
		GUICamera.instance.pauseScreen.Show();
		if (OnPaused != null) {
			OnPaused(true);
		}
	}

	public void Resume() {
		if (!_isPaused) {
			return;
		}
		_isPaused = false;
		Time.timeScale = _timeScale;
		if (OnPaused != null) {
			OnPaused(false);
		}
	}

	public void Toggle() {
		if (_isPaused) {
			Resume();
		} else {
			Pause();
		}
	}
}

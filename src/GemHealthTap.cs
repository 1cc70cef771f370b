/*
 * Shows a pooled GemGUI panel for a party character when its UI item is tapped or when Show is
 * called. Show starts the ShowSequence coroutine, which slides the panel in, counts _duration down
 * each frame, slides it out and returns it to the pool. _state records which of these phases is
 * running. Hide only sets the duration to zero, so the panel leaves through the normal outro. Taps
 * on the panel itself are forwarded through the Down event.
 */
using System;
using System.Collections;
using UnityEngine;

using Holoville.HOTween;

public enum GemHealthTapState { None, Intro, Idle, Outro }

public class GemHealthTap : MonoBehaviour {

	public event Action<GemHealthTap> Down;

	public PlayerCharacter gem;
	public float xOffset;

	/// <summary>
	/// When true, a full click opens the panel; otherwise a press-down opens it.
	/// </summary>
	public bool onRelease;

	public float defaultDuration = 2.0f;

	public bool tapToShow = true;

	private GemHealthTapState _state;

	private GemGUI _gui;

	private float _duration;

	private IEnumerator _curSequence;

	void Awake() {
		if(gem == null) {
			gem = GetComponent<PlayerCharacter>();
		}
	}

	void OnEnable() {
		if(onRelease) {
			gem.uiItem.OnClick += HandleOnDown;
		}
		else {
			gem.uiItem.OnDown += HandleOnDown;
		}

		// A sequence cut off by deactivation leaves its state and panel behind; restart it.
		if(_state != GemHealthTapState.None) {
			_state = GemHealthTapState.None;
			Show(_duration);
		}
	}

	void OnDisable() {
		gem.uiItem.OnClick -= HandleOnDown;
		gem.uiItem.OnDown -= HandleOnDown;
	}

	public void Show() {
		// float.MaxValue keeps the panel up until Hide sets the duration to zero.
		Show(float.MaxValue);
	}

	public void Show(float duration) {
		_duration = duration;
		// During Intro or Idle only the duration is refreshed, so a repeated tap extends the
		// current display instead of restarting it. From None or Outro, any running sequence is
		// cut off and a new one starts.
		if(_state == GemHealthTapState.None || _state == GemHealthTapState.Outro) {
			if(_curSequence != null) {
				// Stopping the coroutine skips its own cleanup, so the panel is unhooked and
				// pooled here instead.
				StopCoroutine(_curSequence);
				if(_gui != null) {
					_gui.playerCharacter = null;
					_gui.uiItem.OnDown -= HandleOnDownGemGUI;
					ObjectPool.PoolObject2(_gui.gameObject, false);
					_gui = null;
				}
			}

			_curSequence = ShowSequence();
			StartCoroutine(_curSequence);
		}
	}

	public void Hide() {
		_duration = 0;
	}

	void HandleOnDown () {
		if(tapToShow) {
			Show(defaultDuration);
		}
	}

	IEnumerator ShowSequence() {
		_state = GemHealthTapState.Intro;

		_gui = ObjectPool.instance.GetObjectByComponent<GemGUI>("GemGUI", false);

		// A pooled transform may still carry a tween from its last use; it is killed before the
		// new tweens start.
		HOTween.Kill(_gui.transform);

		_gui.playerCharacter = gem;
		_gui.transform.parent = GUICamera.instance.anchorUpperCenter;
		_gui.transform.localPosition = new Vector3(xOffset, 40, 0);

		_gui.uiItem.OnDown += HandleOnDownGemGUI;
			_gui.gameObject.SetActive(true);
			Tweener tween = HOTween.To(_gui.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(xOffset, -25, 0)).Ease(EaseType.EaseOutBack));
			yield return StartCoroutine(tween.WaitForCompletion());


		_state = GemHealthTapState.Idle;
		// For example, Show(2) keeps the panel idle for about two seconds of accumulated frame
		// time before the outro begins.
		while(_duration > 0) {
			yield return null;
			_duration -= Time.deltaTime;
		}

		_state = GemHealthTapState.Outro;
			tween = HOTween.To(_gui.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(xOffset, 50, 0)).Ease(EaseType.EaseInBack));
			yield return StartCoroutine(tween.WaitForCompletion());

		_state = GemHealthTapState.None;

		_gui.playerCharacter = null;
		_gui.uiItem.OnDown -= HandleOnDownGemGUI;
		ObjectPool.PoolObject2(_gui.gameObject, false);
		_gui = null;

		_curSequence = null;
	}

	void HandleOnDownGemGUI() {
		if(Down != null) {
			Down(this);
		}
	}

	public GemGUI gui {
		get {
			return _gui;
		}
	}
}

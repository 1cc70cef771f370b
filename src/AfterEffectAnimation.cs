using System;
using System.Collections.Generic;
using UnityEngine;

// One After Effects composition played as a clip. Its time runs on the engine's clock (scaled by
// timeScale) at the composition's frame rate; each frame entered is shown on the layer sprites and
// announced by OnEnterFrame. A clip that doesn't loop stops on its last frame (its first when
// played backwards) and raises OnComplete.
public abstract class AfterEffectAnimation : MonoBehaviour {
	[Serializable]
	public class AnimationData {
		public AECompositionTemplate composition = new AECompositionTemplate();
	}

	[SerializeField] protected AnimationData _animationData = new AnimationData();
	[SerializeField] protected GameObject _spritesHolder;
	// The editor's depth-sorting holder, which the sprite builders destroy when done; none at runtime.
	protected GameObject zIndexHolder;
	public List<AESprite> sprites = new List<AESprite>();
	public List<AELayerTemplate> spriteLayers = new List<AELayerTemplate>();
	public string imagesFolder = string.Empty;
	public float pivotCenterX = 0.5f;
	public float pivotCenterY = 0.5f;
	public bool PlayOnStart;
	public bool Loop;
	public bool PlayBackwards;
	public bool useUnscaledTime;
	public float timeScale = 1f;

	private float _time;
	private int _currentFrame;
	private bool _isPlaying;
	private bool _isPaused;
	// Counts jumps and stops, so that a jump made by an event handler ends the step that raised it.
	private int _seeks;

	public event Action<int> OnEnterFrame;
	public event Action<AfterEffectAnimation> OnComplete;

	public GameObject spritesHolder { get { return _spritesHolder; } }
	public bool isPlaying { get { return _isPlaying; } }
	public int totalFrames { get { return _animationData.composition.totalFrames; } }
	public int lastFrame { get { return totalFrames - 1; } }
	public float frameDuration { get { return _animationData.composition.frameDuration; } }
	public float duration { get { return _animationData.composition.duration; } }
	// Length of the clip's frames; it ends when its time reaches this.
	public float totalTime { get { return totalFrames * frameDuration; } }
	// Seconds the clip takes at its timeScale.
	public float actualDuration { get { return duration / timeScale; } }
	public float currentTime { get { return _time; } }

	public int currentFrame {
		get { return _currentFrame; }
		set { Seek(value * frameDuration); }
	}

	private void Start() {
		if (PlayOnStart && !_isPlaying) GoToAndPlay(0);
	}

	private void Update() {
		if (_isPlaying && !_isPaused) Advance((useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
	}

	// Makes this a blank clip: a composition of the given number of frames and no layers (there is
	// no art to show).
	public void Build(int frames, float frameRate = 30f) {
		AECompositionTemplate c = new AECompositionTemplate();
		c.totalFrames = frames;
		c.frameDuration = 1f / frameRate;
		c.duration = frames / frameRate;
		_animationData.composition = c;
		InitSprites();
	}

	public void GoToAndPlay(int frame) {
		// Played backwards a frame starts at its end, so that it shows for a whole frame.
		GoToAndPlay((PlayBackwards && frame > 0 ? frame + 0.99f : frame) * frameDuration);
	}

	public void GoToAndPlay(float time) {
		// Backwards from the start there is nothing to play, so it runs from the end.
		if (PlayBackwards && time <= 0f) time = totalTime;
		_isPlaying = true;
		Seek(time);
	}

	public void GoToAndStop(int frame) {
		GoToAndStop(frame * frameDuration);
	}

	public virtual void GoToAndStop(float time) {
		_isPlaying = false;
		Seek(time);
	}

	// Stops on the current frame; unless told not to, a clip that was playing raises OnComplete.
	public void Stop(bool dispatchComplete = true) {
		bool wasPlaying = _isPlaying;
		_isPlaying = false;
		_seeks++;
		if (dispatchComplete && wasPlaying && OnComplete != null) OnComplete(this);
	}

	// Holds the current frame without ending the play (isPlaying stays true).
	public void Pause() {
		_isPaused = true;
	}

	public void Resume() {
		_isPaused = false;
	}

	public void GoToCurrentFrameForced() {
		ShowFrame(true);
	}

	public void OnPivotPositionChange() {
		if (_spritesHolder == null) return;
		AECompositionTemplate c = _animationData.composition;
		_spritesHolder.transform.localPosition = new Vector3(-c.width * pivotCenterX, c.height * pivotCenterY, 0f);
	}

	public AESprite GetSpriteByName(string spriteName) {
		return sprites.Find(s => s.name == spriteName);
	}

	public AESprite GetSpriteByLayerId(int id) {
		return sprites.Find(s => s.layerId == id);
	}

	protected void SetColor(Color color) {
		for (int i = 0; i < sprites.Count; i++) {
			AEFootage f = sprites[i] as AEFootage;
			if (f != null) f.SetColor(color);
		}
	}

	// After the sprites are (re)built: placed by the pivot and showing the current frame.
	protected void OnEditorFrameChange() {
		OnPivotPositionChange();
		ShowFrame(true);
	}

	// Builds the layer sprites from the composition.
	protected abstract void InitSprites();
	protected abstract AEFootage CreateFootage();
	protected abstract AEComposition CreateComposition();

	private void Seek(float time) {
		_seeks++;
		_isPaused = false;
		_time = Mathf.Clamp(time, 0f, totalTime);
		EnterFrame(FrameAt(_time));
	}

	private int FrameAt(float time) {
		return frameDuration > 0f ? Mathf.Clamp(Mathf.FloorToInt(time / frameDuration + 0.001f), 0, Mathf.Max(lastFrame, 0)) : 0;
	}

	private void EnterFrame(int frame) {
		_currentFrame = frame;
		ShowFrame(false);
		if (OnEnterFrame != null) OnEnterFrame(frame);
	}

	private void ShowFrame(bool force) {
		for (int i = 0; i < sprites.Count; i++) {
			sprites[i].GoToFrame(_currentFrame, force);
		}
	}

	// Moves the time on, entering every frame it passes (wrapping round when looping).
	private void Advance(float dt) {
		float end = totalTime;
		if (end <= 0f) {
			if (!Loop) Stop();
			return;
		}
		int seeks = _seeks;
		_time += PlayBackwards ? -dt : dt;
		while (true) {
			bool past = PlayBackwards ? _time < frameDuration * 0.001f : _time >= end - frameDuration * 0.001f;
			int target = past ? (PlayBackwards ? 0 : lastFrame) : FrameAt(_time);
			while (_currentFrame != target) {
				EnterFrame(_currentFrame + Math.Sign(target - _currentFrame));
				if (seeks != _seeks) return;
			}
			if (!past) return;
			if (!Loop) {
				_time = PlayBackwards ? 0f : end;
				Stop();
				return;
			}
			_time += PlayBackwards ? end : -end;
			EnterFrame(PlayBackwards ? lastFrame : 0);
			if (seeks != _seeks) return;
		}
	}
}

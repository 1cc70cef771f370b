using System;
using System.Collections.Generic;
using UnityEngine;

// Plays one of its child clips (AfterEffectAnimation objects, by their object's name) at a time.
// When a clip that doesn't loop completes, the next queued clip plays, or else the default clip
// when returnToDefault is set (a default clip that doesn't loop stays on its end). A clip played
// with canBeInterrupted false ignores other Play calls until it completes.
public class AEAnimationController : MonoBehaviour {
	public class QueuedClip {
		public string clipName;
		public bool forcePlay;
		public bool canBeInterrupted;
	}

	[SerializeField] protected bool _useUnscaledTime;
	public bool returnToDefault = true;
	public bool hideAnimationObjects;
	// Kept with the prefab, so a copy that hasn't woken yet still knows its clips and default one.
	[SerializeField] protected List<AEClipTemplate> _clips = new List<AEClipTemplate>();
	protected Dictionary<string, AEClipTemplate> _clipDictionary = new Dictionary<string, AEClipTemplate>();
	protected List<QueuedClip> _clipQueue = new List<QueuedClip>();
	protected AEClipTemplate _currentClip;
	protected AEClipTemplate _defaultClip;
	protected bool _canBeInterrupted = true;
	private Transform _cachedTransform;

	public event Action<AEAnimationController> OnAnimationChange;

	public AEClipTemplate currentClip { get { return _currentClip; } }
	public AEClipTemplate defaultClip { get { return _defaultClip ?? _clips.Find(c => c.defaultClip); } set { SetDefaultClip(value); } }

	public bool useUnscaledTime {
		get { return _useUnscaledTime; }
		set {
			_useUnscaledTime = value;
			if (_currentClip != null) _currentClip.anim.useUnscaledTime = value;
		}
	}

	protected Transform cachedTransform {
		get {
			if (_cachedTransform == null) _cachedTransform = transform;
			return _cachedTransform;
		}
	}

	// The clips are the child objects holding an animation; the first is the default.
	protected virtual void Awake() {
		_clips = new List<AEClipTemplate>();
		_clipDictionary = new Dictionary<string, AEClipTemplate>();
		_clipQueue = new List<QueuedClip>();
		_currentClip = _defaultClip = null;
		foreach (Transform child in transform) {
			AfterEffectAnimation anim = child.GetComponent<AfterEffectAnimation>();
			if (anim != null) AddClip(anim);
		}
	}

	private void Start() {
		if (_currentClip == null && _defaultClip != null) PlayDefault();
	}

	// Makes a blank clip of the given frames (see AfterEffectAnimation.Build) a child clip.
	public AEClipTemplate AddClip(string clipName, int frames, bool loop = false) {
		GameObject go = new GameObject(clipName);
		go.transform.parent = transform;
		AfterEffectAnimation anim = go.AddComponent<AEAnimationTk2dNew>();
		anim.Loop = loop;
		anim.Build(frames);
		return AddClip(anim);
	}

	// Registers a child animation as a clip, looked up by its object's name; it stays hidden until played.
	public AEClipTemplate AddClip(AfterEffectAnimation anim) {
		RegisterClip(anim);
		AEClipTemplate clip = _clips.Find(c => c.anim == anim);
		_clipDictionary[clip.name] = clip;
		if (clip != _currentClip) anim.gameObject.SetActive(false);
		return clip;
	}

	public virtual bool RegisterClip(AfterEffectAnimation anim) {
		if (_clips.Exists(c => c.anim == anim)) return false;
		AEClipTemplate clip = new AEClipTemplate();
		clip.anim = anim;
		clip.name = anim.name;
		clip.wrapMode = anim.Loop ? AEWrapMode.Loop : AEWrapMode.Once;
		anim.PlayOnStart = false;
		if (_clips.Count == 0) SetDefaultClip(clip);
		_clips.Add(clip);
		return true;
	}

	public AEClipTemplate GetClipByName(string clipName) {
		AEClipTemplate clip;
		_clipDictionary.TryGetValue(clipName, out clip);
		return clip;
	}

	public bool ContainsClip(string clipName) {
		return _clipDictionary.ContainsKey(clipName);
	}

	protected void SetDefaultClip(AEClipTemplate clip) {
		if (_defaultClip != null) _defaultClip.defaultClip = false;
		_defaultClip = clip;
		if (clip != null) clip.defaultClip = true;
	}

	// Restarts the current clip, or the default one when none has played.
	public virtual void Play() {
		if (_currentClip != null) Play(_currentClip.name, true);
		else PlayDefault();
	}

	public void Play(string clip) {
		Play(clip, false, true, false);
	}

	public void Play(string clip, bool forcePlay) {
		Play(clip, forcePlay, true, false);
	}

	// Unless forcePlay, the clip already playing is left alone.
	public virtual void Play(string clip, bool forcePlay = false, bool canBeInterrupted = true, bool clearQueue = false) {
		AEClipTemplate next = GetClipByName(clip);
		if (next == null) {
			Debug.LogError(clip + " is not a valid animation in this controller.");
			return;
		}
		if (!forcePlay && next == _currentClip) return;
		if (!_canBeInterrupted) return;
		if (clearQueue) _clipQueue.Clear();
		if (_currentClip != null) {
			_currentClip.anim.OnComplete -= OnAnimationComplete;
			_currentClip.anim.Stop(false);
			_currentClip.anim.gameObject.SetActive(false);
		}
		next.anim.Loop = next.wrapMode == AEWrapMode.Loop;
		if (!next.anim.Loop) {
			next.anim.OnComplete += OnAnimationComplete;
			_canBeInterrupted = canBeInterrupted;
		}
		next.anim.gameObject.SetActive(true);
		next.anim.useUnscaledTime = _useUnscaledTime;
		_currentClip = next;
		next.anim.GoToAndPlay(0);
		CallOnAnimationChange();
	}

	// Plays the clip next when the current one completes.
	public void AddToQueue(string clip, bool forcePlay = false, bool canBeInterrupted = true) {
		QueuedClip q = new QueuedClip();
		q.clipName = clip;
		q.forcePlay = forcePlay;
		q.canBeInterrupted = canBeInterrupted;
		_clipQueue.Add(q);
	}

	public virtual void PlayFromFrame(string clip, int frame, bool canBeInterrupted = true) {
		if (!_canBeInterrupted) return;
		Play(clip, true, canBeInterrupted);
		if (_currentClip != null && _currentClip.name == clip) _currentClip.anim.GoToAndPlay(frame);
	}

	public void PlayFromTime(string clip, float time) {
		if (!_canBeInterrupted) return;
		Play(clip, true, true);
		if (_currentClip != null && _currentClip.name == clip) _currentClip.anim.GoToAndPlay(time);
	}

	public virtual void PlayDefault(bool forcePlay = true) {
		Play(_defaultClip.name, forcePlay, true);
	}

	// Freezes the current clip on its frame; nothing follows it.
	public void Stop() {
		if (_currentClip != null) _currentClip.anim.Stop(false);
	}

	public void Pause() {
		if (_currentClip != null) _currentClip.anim.Pause();
	}

	public void Resume() {
		if (_currentClip != null) _currentClip.anim.Resume();
	}

	// Editor tidy-up: drops clips whose object is no longer a child and shows only the default clip.
	public virtual void CleanUpLayers() {
		_clips.RemoveAll(c => c.anim == null || c.anim.transform.parent != transform);
		if (_defaultClip != null && !_clips.Contains(_defaultClip)) _defaultClip = null;
		if (_defaultClip == null && _clips.Count > 0) SetDefaultClip(_clips[0]);
		foreach (AEClipTemplate clip in _clips) {
			clip.anim.PlayOnStart = false;
			clip.anim.gameObject.SetActive(clip == _defaultClip);
			clip.anim.gameObject.hideFlags = hideAnimationObjects ? HideFlags.HideInHierarchy : HideFlags.None;
		}
	}

	protected void OnAnimationComplete(AfterEffectAnimation anim) {
		anim.OnComplete -= OnAnimationComplete;
		_canBeInterrupted = true;
		if (_clipQueue.Count > 0) {
			QueuedClip next = _clipQueue[0];
			_clipQueue.RemoveAt(0);
			Play(next.clipName, next.forcePlay, next.canBeInterrupted);
		} else if (returnToDefault && _defaultClip != null && _currentClip != _defaultClip) {
			PlayDefault();
		}
	}

	protected void CallOnAnimationChange() {
		if (OnAnimationChange != null) OnAnimationChange(this);
	}
}

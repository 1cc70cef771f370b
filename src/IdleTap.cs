/*
 * Plays the next clip in the list on each tap, wrapping to the first clip after the last. A tap is
 * ignored while the previous clip's AudioSource is still playing, and Update drops that reference
 * once playback stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IdleTap : MonoBehaviour {
	
	public tk2dUIItem uiItem;

	public bool onRelease;

	public List<AudioClip> clips;

	private int _clipIndex;

	private AudioSource _source;

	void Awake() {
		_clipIndex = 0;
	}

	void OnEnable() {
		if(onRelease) {
			uiItem.OnClick += HandleOnDown;
		}
		else {
			uiItem.OnDown += HandleOnDown;
		}
	}

	void OnDisable() {
		uiItem.OnClick -= HandleOnDown;
		uiItem.OnDown -= HandleOnDown;
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, and it fills uiItem
	/// from the children.
	/// </summary>
	void Reset() {
		if(uiItem == null) {
			uiItem = GetComponentInChildren<tk2dUIItem>();
		}
	}

	void Update() {
		if(_source != null && !_source.isPlaying) {
			_source = null;
		}
	}

	void HandleOnDown () {
		if(_source != null) {
			return;
		}

		_source = GFAudioManager.instance.PlayClip(clips[_clipIndex], 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		_clipIndex++;
		if(_clipIndex >= clips.Count) {
			_clipIndex = 0;
		}
	}
}

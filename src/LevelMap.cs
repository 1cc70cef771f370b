using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The map of a chapter's levels: a button for each, usable once the level is unlocked. Picking
/// one raises LevelSelected; the close button hides the map. Closed is raised once the map is
/// gone, the frame after Hide at the earliest.
/// </summary>
public class LevelMap : MonoBehaviour {
	public event Action Closed;
	public event Action<Level> LevelSelected;

	public tk2dUIItem closeButton;
	public List<tk2dUIItem> levelButtons = new List<tk2dUIItem>();
	public float showTime = 0.3f;

	private List<Level> _levels = new List<Level>();

	void OnEnable() {
		closeButton.OnClick += HandleClose;
		foreach (tk2dUIItem button in levelButtons) {
			button.OnClickUIItem += HandleLevelClick;
		}
	}

	void OnDisable() {
		closeButton.OnClick -= HandleClose;
		foreach (tk2dUIItem button in levelButtons) {
			button.OnClickUIItem -= HandleLevelClick;
		}
	}

	public void Show(bool animate, LevelChapter chapter) {
		gameObject.SetActive(true);
		_levels = LevelDatabase.instance.levels.FindAll(l => l.isActive && l.chapter == chapter);
		for (int i = 0; i < levelButtons.Count; i++) {
			levelButtons[i].gameObject.SetActive(i < _levels.Count);
			levelButtons[i].enabled = i < _levels.Count && PlayerGameState.instance.IsLevelUnlocked(_levels[i]);
		}
		if (animate) {
			transform.localScale = Vector3.zero;
			HOTween.To(transform, showTime, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
		}
	}

	public void Hide(bool animate) {
		StartCoroutine(PlayHide(animate));
	}

	private IEnumerator PlayHide(bool animate) {
		if (animate) {
			yield return StartCoroutine(HOTween.To(transform, showTime, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack)).WaitForCompletion());
		} else {
			yield return null;
		}
		if (Closed != null) {
			Closed();
		}
		gameObject.SetActive(false);
	}

	private void HandleClose() {
		Hide(true);
	}

	private void HandleLevelClick(tk2dUIItem button) {
		if (LevelSelected != null) {
			LevelSelected(_levels[levelButtons.IndexOf(button)]);
		}
	}
}

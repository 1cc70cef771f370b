/*
 * Dims the screen with a tint sprite and places mask rectangles over targets, using a pool of
 * tk2dUIMask objects seeded with the inspector's mask. AddHighlight takes a mask from the pool,
 * cloning the template when the pool is empty. RemoveAllHighlights deactivates every active mask
 * and returns it to the pool. The last instance to wake is reachable through the static instance
 * property.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class TutorialHighlighter : MonoBehaviour {
	public tk2dSprite tintSprite = null;
	public tk2dUIMask mask = null;

	private static TutorialHighlighter _instance;
	private List<tk2dUIMask> _maskPool = new List<tk2dUIMask>();
	private List<tk2dUIMask> _activeMasks = new List<tk2dUIMask>();

	private void Awake() {
		_instance = this;

		mask.gameObject.SetActive(false);
		_maskPool.Add(mask);
	}

	public void Show(float alpha = 0.75f) {
		Color hiddenColor = tintSprite.color;
		hiddenColor.a = 0f;
		tintSprite.color = hiddenColor;

		Color newColor = hiddenColor;
		newColor.a = alpha;
		tintSprite.gameObject.SetActive(true);

		gameObject.SetActive(true);
		// Fades up from alpha 0 over 0.25 seconds on unscaled time, so it still runs while the
		// time scale is 0.
		HOTween.To(tintSprite, 0.25f, new TweenParms().Prop("color", newColor).UpdateType(UpdateType.TimeScaleIndependentUpdate));
	}

	public void Hide() {
		HOTween.Kill(tintSprite);
		gameObject.SetActive(false);
	}

	public void AddHighlight(Transform target, tk2dBaseSprite.Anchor anchor, float width, float height) {
		tk2dUIMask highMask = GetMaskFromPool();
		_activeMasks.Add(highMask);

		highMask.gameObject.SetActive(true);
		highMask.anchor = anchor;
		// Only x and y follow the target. The z value keeps the mask's own depth.
		Vector3 pos = highMask.transform.position;
		pos.x = target.position.x;
		pos.y = target.position.y;
		highMask.transform.position = pos;
		highMask.size.x = width;
		highMask.size.y = height;
		highMask.Build();
	}

	public void RemoveAllHighlights() {
		// Walks backward so that RemoveAt does not shift entries that have not been visited yet.
		for (int i = _activeMasks.Count - 1; i >= 0; i--) {
			ReturnMaskToPool(_activeMasks[i]);
			_activeMasks.RemoveAt(i);
		}
	}

	private tk2dUIMask GetMaskFromPool() {
		tk2dUIMask pin = null;

		if (_maskPool.Count == 0) {
			// Create a new one!
			pin = (Instantiate(mask.gameObject) as GameObject).GetComponent<tk2dUIMask>();
			// The clone gets the template's parent and depth so it sits alongside the other masks.
			pin.transform.parent = mask.transform.parent;
			Vector3 pos = pin.transform.position;
			pos.z = mask.transform.position.z;
			pin.transform.position = pos;
		} else {
			pin = _maskPool[0];
			_maskPool.RemoveAt(0);
		}

		return pin;
	}

	private void ReturnMaskToPool(tk2dUIMask returnMask) {
		returnMask.gameObject.SetActive(false);
		_maskPool.Add(returnMask);
	}

	public static TutorialHighlighter instance {
		get { return _instance; }
	}
}

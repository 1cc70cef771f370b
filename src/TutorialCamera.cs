/*
 * Highlights chosen objects for a tutorial by moving them and their children onto the "Tutorial"
 * layer while a tint sprite fades in to 70% black. Each object's own layer is saved in a
 * dictionary so removal can restore it. The first highlight shows the sprite and starts a 0.2
 * fade-in, cancelling any fade-out; removing the last starts a fade-out that hides the sprite when
 * done. Both tweens ignore time scale. Disabling removes every highlight, kills both tweens and
 * hides the sprite at once.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class TutorialCamera : MonoBehaviour {
	
	public Camera camera;
	public tk2dCamera cameraTk2d;
	
	public tk2dSprite tintSprite;
	
	private int layerNum;
	
	private Dictionary<GameObject, int> highlightedObjects = new Dictionary<GameObject, int>();
	
	private Tweener tintFadeInTween;
	private Tweener tintFadeOutTween;
	
	private void Awake() {
		layerNum = LayerMask.NameToLayer("Tutorial");
		tintSprite.gameObject.SetActive(false);
	}
	
	private void OnDisable() {
		RemoveAllHighlights();
		
		if (tintFadeInTween != null) {
			tintFadeInTween.Kill();
			tintFadeInTween = null;
		}
		if (tintFadeOutTween != null) {
			tintFadeOutTween.Kill();
			tintFadeOutTween = null;
		}
		tintSprite.color = Color.clear;
		tintSprite.gameObject.SetActive(false);
	}
	
	public void AddHighlight(GameObject highlightObject) {
		if (highlightedObjects.ContainsKey(highlightObject)) {
			// already includes that as a highlighted object...
			return;
		}
		// Only the root object's layer is saved and later applied to all children, so children
		// that started on other layers come back on the root's layer.
		highlightedObjects.Add(highlightObject, highlightObject.layer);
		
		// if we're fading the tint out, it no longer needs to...
		if (tintFadeOutTween != null) {
			// The fade-out field is cleared here, so a later removal of all highlights will
			// start a new fade-out.
			tintFadeOutTween.Kill();
			tintFadeOutTween = null;
		}
		
		if (!tintSprite.gameObject.activeSelf) {
			tintSprite.gameObject.SetActive(true);
		}
		
		// A running fade-in is left alone. A finished one has been cleared, so a later highlight
		// tweens to the same color again.
		if (tintFadeInTween == null) {
			tintFadeInTween = HOTween.To(tintSprite,
				0.20f,
				new TweenParms().Prop("color", new Color(0, 0, 0, 0.7f)).Ease(EaseType.EaseOutSine).OnComplete(OnFadeInComplete).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		}
		
		highlightObject.SetLayerRecursively(layerNum);
	}
	
	public void AddHighlight(Transform highlightObject) {
		AddHighlight(highlightObject.gameObject);
	}
	
	public void AddHighlight(params GameObject[] args) {
		int count = args.Length;
		for (int i = 0; i < count; i++) {
			AddHighlight(args[i]);
		}
	}
	
	public void RemoveHighlight(GameObject highlightObject) {
		if (!highlightedObjects.ContainsKey(highlightObject)) {
			// doesn't include that highlight object...
			return;
		}
		
		// The layer is restored before Remove because it is read from the dictionary.
		highlightObject.SetLayerRecursively(highlightedObjects[highlightObject]);
		highlightedObjects.Remove(highlightObject);
		
		if (highlightedObjects.Count == 0) {
			// we've removed all of the highlights...
			if (tintFadeInTween != null) {
				// The fade-in is killed so the two tweens do not both drive the color.
				tintFadeInTween.Kill();
				tintFadeInTween = null;
			}
			
			if (tintFadeOutTween == null) {
				tintFadeOutTween = HOTween.To(tintSprite,
					0.20f,
					new TweenParms().Prop("color", Color.clear).Ease(EaseType.EaseOutSine).OnComplete(OnFadeOutComplete).UpdateType(UpdateType.TimeScaleIndependentUpdate));
			}
		}
	}
	
	public void RemoveAllHighlights() {
		// Keys are copied first because RemoveHighlight deletes dictionary entries during the
		// loop.
		List<GameObject> gameObjects = new List<GameObject>(highlightedObjects.Keys);
		
		int count = gameObjects.Count;
		for (int i = 0; i < count; i++) {
			RemoveHighlight(gameObjects[i]);
		}
		
		highlightedObjects.Clear();
	}
	
	private void OnFadeInComplete() {
		tintFadeInTween = null;
	}
	
	private void OnFadeOutComplete() {
		tintFadeOutTween = null;
		// The sprite is hidden only when the fade-out completes; AddHighlight kills this tween
		// first, so the sprite stays shown.
		tintSprite.gameObject.SetActive(false);
	}
}

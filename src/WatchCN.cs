/*
 * Shows or hides a panel with intro and outro animations, and each time it is enabled picks a
 * sprite for English and a text mesh for any other language. Hide plays the outro and deactivates
 * the object after 0.2 s. A Show call during that wait cancels the hide and replays the intro
 * instead of re-enabling the object.
 */
using UnityEngine;
using System.Collections;

public class WatchCN : MonoBehaviour {

	public Animator animator;
	public tk2dSprite sprite;
	public tk2dTextMesh textMesh;
	
	private IEnumerator hideSequence;
	
	void OnEnable() {
		if (Language.CurrentLanguage() == LanguageCode.EN) {
			sprite.gameObject.SetActive(true);
			textMesh.gameObject.SetActive(false);
		} else {
			sprite.gameObject.SetActive(false);
			textMesh.gameObject.SetActive(true);
		}
	}
	
	public void Show() {
		if (hideSequence != null) {
			StopCoroutine(hideSequence);
			hideSequence = null;
			animator.Play("Intro");
		} else if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
	}
	
	public void Hide() {
		// Ignored while a hide is already running or when the panel is inactive.
		if (hideSequence != null || !gameObject.activeSelf) {
			return;
		}
		
		hideSequence = PlayHide();
		StartCoroutine(hideSequence);
	}
	
	private IEnumerator PlayHide() {
		animator.Play("Outro");
		yield return new WaitForSeconds(0.2f);
		gameObject.SetActive(false);
		hideSequence = null;
	}
}

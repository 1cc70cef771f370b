/*
 * Shows a full-screen sprite for a set time, optionally fading its alpha linearly to zero, then
 * hides it and resets its color to white; starting a flash stops any running one.
 */
using UnityEngine;
using System.Collections;

public class ScreenFlasher : MonoBehaviour {

	public tk2dSprite sprite;
	
	private IEnumerator flashEnumerator;

	void Awake () {
		if (sprite == null) {
			sprite = GetComponent<tk2dSprite>();
		}
	}
	
	public void FlashScreen(float duration, bool fade=false) {
		if (flashEnumerator != null) {
			StopCoroutine(flashEnumerator);
		}
		flashEnumerator = Flash(duration, fade);
		StartCoroutine(flashEnumerator);
	}

	public void FlashScreen(float duration, Color color, bool fade=false) {
		sprite.color = color;
		FlashScreen(duration, fade);
	}

	IEnumerator Flash(float duration, bool fade) {
		sprite.gameObject.SetActive(true);
		
		if (fade) {
			float startDuration = duration;
			// A stopped fade leaves its partial alpha, so the next fade starts there; a 0.5 s fade
			// from alpha 1 is at 0.5 after 0.25 s.
			float startAlpha = sprite.color.a;
			while (duration > 0) {
				Color newColor = sprite.color;
				newColor.a = startAlpha * (duration/startDuration);
				sprite.color = newColor;
				yield return null;
				duration -= Time.deltaTime;
			}
		} else {
			yield return new WaitForSeconds(duration);
		}
		sprite.gameObject.SetActive(false);
		sprite.color = Color.white;
		flashEnumerator = null;
	}
}

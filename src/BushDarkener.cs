/*
 * Tints a sprite darker the farther it sits below the camera on the y axis, and re-tints only when
 * the camera's height has changed. Start fills in the camera and sprite if they are unassigned,
 * applies the tint once, then launches a per-frame polling coroutine. The coroutine's handle is
 * kept so OnDisable can stop it and OnEnable can restart it.
 */
using UnityEngine;
using System.Collections;

public class BushDarkener : MonoBehaviour {

	public Transform mainCamera;
	public tk2dSprite sprite;
	/// <summary>
	/// Both thresholds are offsets of sprite y minus camera y. Darkening begins below min and is
	/// full at max.
	/// </summary>
	public float minDarkenDistance = -20;
	public float maxDarkenDistance = -150;
	public float maxDarkenAmount = 0.4f;
	
	private Vector3 prevCameraPosition;
	private IEnumerator loopCheck;
	
	private Transform _cachedTransform;
	
	void Start () {
		if (mainCamera == null) {
			mainCamera = GameCamera.instance.transform;
		}
		
		if (sprite == null) {
			sprite = GetComponent<tk2dSprite>();
		}

		prevCameraPosition = mainCamera.position;
		UpdateDarkness();
		loopCheck = LoopCheck();
		StartCoroutine(loopCheck);
	}
	
	private IEnumerator LoopCheck() {
		while (true) {
			if (prevCameraPosition.y != mainCamera.position.y) {
				UpdateDarkness();
			}
			
			prevCameraPosition = mainCamera.position;
			
			yield return null;
		}
	}
	
	void OnEnable() {
		// Restarts polling after OnDisable has stopped the coroutine and cleared the handle.
		if (mainCamera != null && loopCheck == null) {
			loopCheck = LoopCheck();
			StartCoroutine(loopCheck);
		}
	}
	
	void OnDisable() {
		if (loopCheck != null) {
			StopCoroutine(loopCheck);
			loopCheck = null;
		}
	}
	
	private void UpdateDarkness() {
		float distance = cachedTransform.position.y - mainCamera.position.y;
		
		Color color = sprite.color;

		if (distance >= minDarkenDistance) {
			color.r = color.g = color.b = 1.0f;
		} else if (distance <= maxDarkenDistance) {
			color.r = color.g = color.b = 1.0f - maxDarkenAmount;
		} else {
			// Linear blend between the thresholds. With the defaults, distance -85 gives
			// (-85+20)/(-150+20) = 0.5, so each channel becomes 1 - 0.4*0.5 = 0.8. Only r, g and b
			// are written, so alpha is left as it was.
			float percentage = (distance - minDarkenDistance) / (maxDarkenDistance - minDarkenDistance);
			float adjustedAmount = maxDarkenAmount * percentage;
			color.r = color.g = color.b = 1.0f - adjustedAmount;
		}
		
		sprite.color = color;
	}
	
	public Transform cachedTransform {
		get {
			if (_cachedTransform == null) {
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}
}

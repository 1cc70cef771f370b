/*
 * Runs a pooled terms-of-use and privacy-policy prompt. Show takes it from the object pool and
 * activates it. OnEnable then attaches it to the first camera that renders the GUI layer and hooks
 * its three buttons. The two link buttons only raise events for a listener to act on. Accepting
 * stores a flag in PlayerPrefs and closes, and closing unhooks the buttons, plays an outro, raises
 * Closed and returns the object to the pool.
 */
using System;
using System.Collections;
using UnityEngine;

public class ToUPPPopup : MonoBehaviour {
	public event Action TermsOfUse;
	public event Action PrivacyPolicy;
	public event Action Closed;

	public tk2dUIItem touchBlocker = null;
	public tk2dSlicedSprite backing = null;
	public tk2dUIItem termsOfUseButton = null;
	public tk2dUIItem privacyPolicyButton = null;
	public tk2dUIItem acceptButton = null;
	public Animator animator = null;
	public tk2dCameraAnchor anchor = null;
	public tk2dUIAppleTVButtonGroup appleButtonGroup;

	private void OnEnable() {
		// Stops at the first match. If no camera includes the GUI layer, the anchor and parent
		// keep their previous values.
		for (int i = 0, camCount = Camera.allCameras.Length; i < camCount; i++) {
			if (Camera.allCameras[i].LayerCullingIncludes("GUI")) {
				anchor.AnchorCamera = Camera.allCameras[i];
				transform.parent = anchor.AnchorCamera.transform;
				break;
			}
		}

		termsOfUseButton.OnClick += HandleOnTermsOfUse;
		privacyPolicyButton.OnClick += HandleOnPrivacyPolicy;
		acceptButton.OnClick += HandleOnAccept;
	}

	private void OnDisable() {
		termsOfUseButton.OnClick -= HandleOnTermsOfUse;
		privacyPolicyButton.OnClick -= HandleOnPrivacyPolicy;
		acceptButton.OnClick -= HandleOnAccept;
	}

	public void Close() {
		StartCoroutine(CloseSequence());
	}

	private void HandleOnTermsOfUse() {
		if (TermsOfUse != null) {
			TermsOfUse();
		}
	}

	private void HandleOnPrivacyPolicy() {
		if (PrivacyPolicy != null) {
			PrivacyPolicy();
		}
	}

	private void HandleOnAccept() {
		PlayerPrefs.SetInt("AcceptedTerms", 1);
		PlayerPrefs.Save();
		Close();
	}

	private IEnumerator CloseSequence() {
		// Unhooking right away stops taps made during the outro from firing the handlers again.
		termsOfUseButton.OnClick -= HandleOnTermsOfUse;
		privacyPolicyButton.OnClick -= HandleOnPrivacyPolicy;
		acceptButton.OnClick -= HandleOnAccept;

		animator.Play ("Outro");
		yield return new WaitForSeconds(0.167f);

		if (Closed != null) {
			Closed();
		}

		ObjectPool.PoolObject2(this.gameObject, false);
	}

	public static ToUPPPopup Show() {
		ToUPPPopup popup = ObjectPool.instance.GetObjectByComponent<ToUPPPopup>("ToU_PP_Popup", false);
		popup.gameObject.SetActive(true);
		return popup;
	}
}

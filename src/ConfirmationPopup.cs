using System;
using UnityEngine;

/// <summary>
/// A yes/no question. Show puts one on screen; a tap on yes or no takes it away and reports the answer
/// through Closed (true for yes).
/// </summary>
public class ConfirmationPopup : MonoBehaviour {
	public event Action<bool> Closed;

	public tk2dTextMesh messageText;
	public tk2dTextMesh yesText;
	public tk2dTextMesh noText;
	public tk2dUIItem yesButton;
	public tk2dUIItem noButton;

	public static ConfirmationPopup Show(string message, string yesLabel, string noLabel) {
		ConfirmationPopup popup = ObjectPool.instance.GetObjectByComponent<ConfirmationPopup>("ConfirmationPopup", false);
		popup.transform.parent = GUICamera.instance.anchorMiddleCenter;
		popup.transform.localPosition = Vector3.zero;
		popup.messageText.text = message;
		popup.yesText.text = yesLabel;
		popup.noText.text = noLabel;
		popup.gameObject.SetActive(true);
		return popup;
	}

	void OnEnable() {
		yesButton.OnClick += HandleYes;
		noButton.OnClick += HandleNo;
	}

	void OnDisable() {
		yesButton.OnClick -= HandleYes;
		noButton.OnClick -= HandleNo;
	}

	private void HandleYes() {
		Close(true);
	}

	private void HandleNo() {
		Close(false);
	}

	// The listeners go with this answer, so a pooled popup starts with none.
	private void Close(bool isConfirmed) {
		Action<bool> closed = Closed;
		Closed = null;
		ObjectPool.PoolObject2(gameObject, false);
		if (closed != null) {
			closed(isConfirmed);
		}
	}
}

/*
 * Shows a pause button that calls PauseManager.Pause on click. While the game is paused the button
 * hides its sprite and stops taking input. OnEnable applies the current pause state at once, so a
 * button enabled during a pause starts hidden.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour
{
	public tk2dUIItem uiItem;

	public tk2dSprite buttonSprite;

	public Transform applePauseButton;

	public Transform appleMenuButton;

	private Vector3 applePauseButtonStartPosition;

	private Vector3 appleMenuButtonStartPosition;

	private void Awake()
	{
		if (uiItem == null)
		{
			uiItem = GetComponent<tk2dUIItem>();
		}
	}

	private void OnEnable()
	{
		uiItem.OnClick += HandleOnClick;
		PauseManager.instance.OnPaused += HandleOnPaused;
		// Syncs with the current state immediately, since OnPaused fires only on later changes.
		HandleOnPaused(PauseManager.instance.isPaused);
	}

	private void OnDisable()
	{
		uiItem.OnClick -= HandleOnClick;
		PauseManager.instance.OnPaused -= HandleOnPaused;
	}

	private void OnDestroy()
	{
		// Removing a handler that is not subscribed has no effect, so this is harmless after
		// OnDisable.
		PauseManager.instance.OnPaused -= HandleOnPaused;
	}

	private void HandleOnClick()
	{
		PauseManager.instance.Pause();
	}

	private void HandleOnPaused(bool value)
	{
		buttonSprite.gameObject.SetActive(!value);
		uiItem.enabled = !value;
	}
}

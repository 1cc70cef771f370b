/*
 * Blocks game input through GameController while its UI item is held down and lifts the block on
 * release. The isDown flag makes sure EnableInput is called only after a matching DisableInput,
 * including when the component is disabled mid-press.
 */
using UnityEngine;

public class InputDisabler : MonoBehaviour {

	public tk2dUIItem uiItem;

	private RoomSwipeController _roomSwipeController;

	private bool prevEnabled;

	private bool isDown;

	void Start() {
		if(GameCamera.instance != null) {
			_roomSwipeController = GameCamera.instance.roomSwipeController;
		}
	}

	void OnEnable() {
		uiItem.OnDown += HandleOnDown;
		uiItem.OnRelease += HandleOnRelease;
	}

	void OnDisable() {
		uiItem.OnDown -= HandleOnDown;
		uiItem.OnRelease -= HandleOnRelease;

		// Releases the block if disabled mid-press.
		if(isDown) {
			GameController.instance.EnableInput(this);
		}

		isDown = false;
	}

	void HandleOnDown() {
		isDown = true;
		GameController.instance.DisableInput(this);
	}

	void HandleOnRelease() {
		if(!isDown) {
			return;
		}

		isDown = false;
		GameController.instance.EnableInput(this);
	}
}

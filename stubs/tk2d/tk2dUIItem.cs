// Stands in for 2D Toolkit's tk2dUIItem: a touchable item that raises its events when pressed and released.
// There is no touch manager: the game calls SimulateDown/SimulateUp, the host SimulateClick.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour {
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;

	bool _pressed;

	// A press reaches only an enabled item in an active object, as a touch would.
	public void SimulateDown() {
		if (!enabled || !gameObject.activeInHierarchy) {
			return;
		}
		_pressed = true;
		if (OnDown != null) OnDown();
		if (OnDownUIItem != null) OnDownUIItem(this);
	}

	// Ends a press: up, then click when released over the item, then release.
	public void SimulateUp(bool click) {
		if (!_pressed) {
			return;
		}
		_pressed = false;
		if (OnUp != null) OnUp();
		if (click) {
			if (OnClick != null) OnClick();
			if (OnClickUIItem != null) OnClickUIItem(this);
		}
		if (OnRelease != null) OnRelease();
	}

	public void SimulateClick() {
		SimulateDown();
		SimulateUp(true);
	}
}

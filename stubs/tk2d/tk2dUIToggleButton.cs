// Stands in for 2D Toolkit's tk2dUIToggleButton: an on/off state that a click on its item flips.
using System;
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour {
	public tk2dUIItem uiItem;
	[SerializeField] bool _isOn = true;
	public event Action<tk2dUIToggleButton> OnToggle;

	public bool IsOn {
		get { return _isOn; }
		set {
			if (_isOn == value) {
				return;
			}
			_isOn = value;
			if (OnToggle != null) OnToggle(this);
		}
	}

	void OnEnable() {
		if (uiItem == null) uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null) uiItem.OnClick += Toggle;
	}

	void OnDisable() {
		if (uiItem != null) uiItem.OnClick -= Toggle;
	}

	void Toggle() {
		IsOn = !_isOn;
	}
}

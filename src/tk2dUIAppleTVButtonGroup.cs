using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of Apple TV focus buttons. One group at a time has the remote's focus (selectedGroup); the group's
/// selected button is the one shown as selected while its group has the focus.
/// </summary>
public class tk2dUIAppleTVButtonGroup : MonoBehaviour {
	public List<tk2dUIAppleTVButton> buttons = new List<tk2dUIAppleTVButton>();

	private static tk2dUIAppleTVButtonGroup _selectedGroup;
	private tk2dUIAppleTVButton _selectedButton;

	public static tk2dUIAppleTVButtonGroup selectedGroup {
		get { return _selectedGroup; }
		set {
			if (_selectedGroup != null && _selectedGroup._selectedButton != null) {
				_selectedGroup._selectedButton.isSelected = false;
			}
			_selectedGroup = value;
			if (_selectedGroup != null && _selectedGroup._selectedButton != null) {
				_selectedGroup._selectedButton.isSelected = true;
			}
		}
	}

	public tk2dUIAppleTVButton selectedButton {
		get { return _selectedButton; }
		set {
			if (_selectedButton != null) {
				_selectedButton.isSelected = false;
			}
			_selectedButton = value;
			if (_selectedButton != null && _selectedGroup == this) {
				_selectedButton.isSelected = true;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

public enum PlayerActionSelectorMode {
	Battle,
	Explore
}

/// <summary>
/// The party's action ring, used through statics. While enabled, a tap on a party member opens the
/// ActionSelector on it (its abilities in battle, its backpack outside) and raises CharacterSelected; the
/// action picked there is raised with the character. A tap on that member again or elsewhere on the screen
/// closes the ring unless canDeselect is off; ForceClose always does.
/// </summary>
public class PlayerActionSelector : MonoBehaviour {
	public static event Action<PlayerCharacter> CharacterSelected;
	public static event Action<PlayerCharacter, IAction> ActionSelected;
	public static event Action<PlayerCharacter, IAction> DescriptionDisplayed;
	public static event Action ItemsOpened;
	public static event Action Closed;

	public static PlayerActionSelector instance;

	public ActionSelector actionSelector;

	private static bool _isEnabled;
	private static bool _canDeselect = true;
	private static PlayerActionSelectorMode _mode;

	private PlayerCharacter _current;
	private List<PlayerCharacter> _watched = new List<PlayerCharacter>();

	void Awake() {
		instance = this;
		actionSelector.ActionSelected += HandleActionSelected;
		actionSelector.DescriptionDisplayed += HandleDescriptionDisplayed;
		actionSelector.ItemsOpened += HandleItemsOpened;
		actionSelector.gameObject.SetActive(false);
		Watch(_isEnabled);
	}

	// The ring goes with its scene, and so do the listeners and switches of that scene.
	void OnDestroy() {
		Watch(false);
		if (instance == this) {
			instance = null;
			CharacterSelected = null;
			ActionSelected = null;
			DescriptionDisplayed = null;
			ItemsOpened = null;
			Closed = null;
			_isEnabled = false;
			_canDeselect = true;
		}
	}

	// Listens to taps on the members of the current party (or stops listening).
	private void Watch(bool watch) {
		foreach (PlayerCharacter pc in _watched) {
			pc.battleChar.uiItem.OnClickUIItem -= HandleCharacterTapped;
		}
		_watched.Clear();
		if (watch && GameController.instance != null) {
			_watched.AddRange(GameController.instance.party);
			foreach (PlayerCharacter pc in _watched) {
				pc.battleChar.uiItem.OnClickUIItem += HandleCharacterTapped;
			}
		}
	}

	private void HandleCharacterTapped(tk2dUIItem item) {
		PlayerCharacter pc = _watched.Find(p => p.battleChar.uiItem == item);
		if (pc == _current) {
			Close(false);
			return;
		}
		PlayerActionSelectorMode mode = pc.battleChar.inBattle ? PlayerActionSelectorMode.Battle : PlayerActionSelectorMode.Explore;
		// Outside battle the ring is only the backpack, which only item users carry.
		if (mode == PlayerActionSelectorMode.Explore && !pc.canUseItems) {
			return;
		}
		actionSelector.Hide();
		_mode = mode;
		if (_current == null && GameCamera.instance != null) {
			GameCamera.instance.screenTouch.OnDown += HandleScreenTouch;
		}
		_current = pc;
		actionSelector.Init(pc);
		if (mode == PlayerActionSelectorMode.Battle) {
			actionSelector.Show(BattleController.instance.starCount);
		} else {
			actionSelector.ShowItemsOnly();
		}
		if (CharacterSelected != null) {
			CharacterSelected(pc);
		}
	}

	private void HandleScreenTouch() {
		Close(false);
	}

	private void Close(bool force) {
		if (_current == null || (!force && !_canDeselect)) {
			return;
		}
		_current = null;
		if (GameCamera.instance != null) {
			GameCamera.instance.screenTouch.OnDown -= HandleScreenTouch;
		}
		actionSelector.Hide();
		if (Closed != null) {
			Closed();
		}
	}

	// The chosen action closes the ring, unless deselecting is locked (then the listener closes it);
	// it closes first, so the backpack's outro doesn't cut into an item effect the listener starts.
	private void HandleActionSelected(IAction action) {
		PlayerCharacter character = _current;
		Close(false);
		if (ActionSelected != null) {
			ActionSelected(character, action);
		}
	}

	private void HandleDescriptionDisplayed(IAction action) {
		if (DescriptionDisplayed != null) {
			DescriptionDisplayed(_current, action);
		}
	}

	private void HandleItemsOpened() {
		if (ItemsOpened != null) {
			ItemsOpened();
		}
	}

	public static bool isEnabled {
		get { return _isEnabled; }
		set {
			_isEnabled = value;
			if (instance != null) {
				instance.Watch(value);
			}
		}
	}

	public static bool canDeselect {
		get { return _canDeselect; }
		set { _canDeselect = value; }
	}

	public static PlayerActionSelectorMode mode {
		get { return _mode; }
	}

	public static void ForceClose() {
		if (instance != null) {
			instance.Close(true);
		}
	}

	public static ActionButton GetActionButtonByName(string actionName) {
		return instance.actionSelector.GetActionButtonByName(actionName);
	}

	public static ActionButton GetItemsButton() {
		return instance.actionSelector.GetItemsButton();
	}

	public static void EnableAllButtons(bool enable, List<string> ignore) {
		instance.actionSelector.EnableAllButtons(enable, ignore);
	}

	public static void EnableAllButtons(bool enable, List<ActionButton> ignore, bool alterAppearance = false) {
		instance.actionSelector.EnableAllButtons(enable, ignore, alterAppearance);
	}

	public static void EnableNavigation(bool enable) {
		instance.actionSelector.EnableNavigation(enable);
	}
}

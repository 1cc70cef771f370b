using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One button of the action ring: shows its action's icon and star cost, greys out when disabled, and turns
/// its UI item's touches into Down, Tapped, Held (pressed for holdTime) and Release. A group button keeps
/// its group's actions in actions.
/// </summary>
public class ActionButton : MonoBehaviour {
	public event Action<ActionButton> Down;
	public event Action<ActionButton> Tapped;
	public event Action<ActionButton> Held;
	public event Action<ActionButton> Release;

	public tk2dUIItem uiItem;
	public tk2dUITweenItem tweenItem;
	public tk2dSprite background;
	public tk2dSprite icon;
	public StarCost starCost;
	public RadialPosition radialPosition;
	public float holdTime = 0.5f;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public Color unaffordableCostColor = Color.red;

	[NonSerialized]
	public PlayerCharacter playerCharacter;
	[NonSerialized]
	public List<IAction> actions = new List<IAction>();
	public bool holdCancelsTap = true;

	private IAction _action;
	private float _harmonyRequired;
	private bool _isEnabled = true;
	private bool _isPressed;
	private bool _wasHeld;
	private float _pressTime;

	void OnEnable() {
		uiItem.OnDown += HandleOnDown;
		uiItem.OnClick += HandleOnClick;
		uiItem.OnRelease += HandleOnRelease;
	}

	void OnDisable() {
		uiItem.OnDown -= HandleOnDown;
		uiItem.OnClick -= HandleOnClick;
		uiItem.OnRelease -= HandleOnRelease;
		_isPressed = false;
	}

	void Update() {
		if (_isPressed && !_wasHeld && Time.unscaledTime - _pressTime >= holdTime) {
			_wasHeld = true;
			if (Held != null) Held(this);
		}
	}

	private void HandleOnDown() {
		_isPressed = true;
		_wasHeld = false;
		_pressTime = Time.unscaledTime;
		if (Down != null) Down(this);
	}

	private void HandleOnClick() {
		if (_wasHeld && holdCancelsTap) {
			return;
		}
		if (Tapped != null) Tapped(this);
	}

	private void HandleOnRelease() {
		_isPressed = false;
		if (Release != null) Release(this);
	}

	// starCount colours the cost when it can't be paid; harmonyRequired is the harmony fraction the action needs.
	public void Init(int starCount, float harmonyRequired) {
		_harmonyRequired = harmonyRequired;
		if (_action is Ability && playerCharacter != null) {
			starCost.costText.color = starCount < playerCharacter.battleChar.GetAbilityStarCost(_action) ? unaffordableCostColor : Color.white;
		}
	}

	public void Enable() {
		isEnabled = true;
	}

	public void Disable() {
		isEnabled = false;
	}

	public void RemoveAllListeners() {
		Down = null;
		Tapped = null;
		Held = null;
		Release = null;
	}

	public IAction action {
		get { return _action; }
		set {
			_action = value;
			if (_action == null) {
				return;
			}
			icon.SetSprite(_action.iconSpriteName);
			// Only abilities cost stars; items show no cost.
			starCost.gameObject.SetActive(_action is Ability);
			if (_action is Ability && playerCharacter != null) {
				starCost.costText.text = playerCharacter.battleChar.GetAbilityStarCost(_action).ToString();
			}
		}
	}

	public float harmonyRequired {
		get { return _harmonyRequired; }
	}

	// A disabled button still takes taps (the ring explains why it can't be used), it only looks greyed out.
	public bool isEnabled {
		get { return _isEnabled; }
		set {
			_isEnabled = value;
			icon.color = value ? Color.white : disabledColor;
			background.color = value ? Color.white : disabledColor;
		}
	}
}

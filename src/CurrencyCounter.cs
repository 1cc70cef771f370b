/*
 * Shows the active inventory's currency and key counts. Start subscribes to the inventory's events
 * and OnDestroy unsubscribes. A currency change updates the text, moves the icon next to it and
 * plays a hit animation. In Auto mode the counter also slides in, and Update counts down a delay
 * before playing the outro. Refresh reads the inventory that Start stores.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CurrencyCounter : MonoBehaviour
{

	private static Dictionary<KeyType, string> keySpriteNames = new Dictionary<KeyType, string>() {
		{KeyType.Blue, "gui_key_blue"},
		{KeyType.Green, "gui_key_green"},
		{KeyType.Indigo, "gui_key_indigo"},
		{KeyType.Orange, "gui_key_orange"},
		{KeyType.Red, "gui_key_red"},
	};

	public Animation animator;
	public tk2dSprite sprite;
	public tk2dTextMesh textMesh;

	public List<tk2dSprite> keySprites;
	public List<tk2dTextMesh> keyTextMeshes;

	private PlayerInventory _activeInventory;
	private CurrencyCounterMode _mode = CurrencyCounterMode.Auto;
	/// <summary>
	/// Stays -1 until Start copies the inventory's value through the setter.
	/// </summary>
	private int _currency = -1;
	private bool _isShowing = false;
	/// <summary>
	/// Seconds left before Auto mode hides the counter. A value of 0 means no countdown, so Show()
	/// with the default stays up until Hide is called.
	/// </summary>
	private float _hideDelay = 0;

	void Start()
	{
		_activeInventory = PlayerGameState.instance.activeInventory;
		_activeInventory.CurrencyUpdated += HandleCurrencyUpdated;
		_activeInventory.MaxCurrencyUpdated += HandleMaxCurrencyUpdated;
		_activeInventory.KeysUpdated += HandleKeysUpdated;

		currency = _activeInventory.currency;

		HandleKeysUpdated();
	}

	void OnDestroy()
	{
		_activeInventory.CurrencyUpdated -= HandleCurrencyUpdated;
		_activeInventory.MaxCurrencyUpdated -= HandleMaxCurrencyUpdated;
		_activeInventory.KeysUpdated -= HandleKeysUpdated;
		_activeInventory = null;
	}

	public CurrencyCounterMode mode
	{
		get { return _mode; }
		set
		{
			if ( value == _mode ) return;
			_mode = value;
		}
	}

	public int currency
	{
		get { return _currency; }
		set
		{
			_currency = value;

			Refresh();
		}
	}

	public bool isShowing
	{
		get { return _isShowing; }
	}

	public void Show(float hideDelay = 0)
	{
		if ( !_isShowing )
		{
			animator.Play("CurrancyCounter_Intro");
			_isShowing = true;
			// The delay is only taken when the counter was hidden, so calling Show while visible
			// keeps the current countdown.
			_hideDelay = hideDelay;
		}
	}

	public void Hide()
	{
		if ( _isShowing )
		{
			animator.Play("CurrancyCounter_Outro");
			_isShowing = false;
		}
	}

	private void HandleCurrencyUpdated(int amount)
	{
		currency = amount;

		if ( !_isShowing )
		{
			Show();
		}

		// Every currency change resets the countdown to one second. A burst of changes therefore
		// stays visible until one second after the last one.
		_hideDelay = 1;
	}

	private void HandleMaxCurrencyUpdated(int amount)
	{
		Refresh();
	}

	private void HandleKeysUpdated()
	{
		int keySpriteI = 0;
		int amount = 0;

		// Slots are filled in the dictionary's enumeration order, and filling stops once every
		// slot is used.
		foreach (KeyType keyType in _activeInventory.keys.Keys)
		{
			if ( keySpriteI >= keySprites.Count ) break;
			amount = _activeInventory.keys[keyType];
			
			// A key type with a zero count is skipped without taking up a slot.
			if ( amount == 0 ) continue;

			if ( amount > 0 )
			{
				keySprites[keySpriteI].gameObject.SetActive(true);
				keySprites[keySpriteI].SetSprite(keySpriteNames[keyType]);
				keyTextMeshes[keySpriteI].gameObject.SetActive(true);
				keyTextMeshes[keySpriteI].text = amount.ToString();
			}
			
			keySpriteI++;
		}

		// Hides every slot after the last one filled. For example, with two key types held and
		// five slots, indices 2 to 4 are hidden.
		for ( int l = keySprites.Count, i = keySpriteI; i < l; i++ )
		{
			keySprites[i].gameObject.SetActive(false);
			keyTextMeshes[i].gameObject.SetActive(false);
		}
	}

	private void Refresh()
	{
		textMesh.text = _currency.ToString();
		textMesh.color = _activeInventory.IsCurrencyMaxed() ? Color.yellow : Color.white;

		Bounds bounds = textMesh.GetEstimatedMeshBoundsForString( _currency.ToString() );
		// Places the currency icon to the left of the text, at the text width plus 12 units and 4
		// units up. For example, a width of 30 gives an x offset of -42.
		sprite.transform.localPosition = textMesh.transform.localPosition + new Vector3(-bounds.size.x - 12, 4, 0);

		animator.Play("CurrancyCounter_Hit");
	}

	private void Update()
	{
		if ( _mode == CurrencyCounterMode.Auto && _isShowing )
		{
			if ( _hideDelay > 0 )
			{
				_hideDelay -= Time.deltaTime;
				
				if ( _hideDelay <= 0 )
				{
					// Clamps the delay so a large frame time doesn't leave it negative.
					_hideDelay = 0;
					Hide();
				}
			}
		}
	}

}

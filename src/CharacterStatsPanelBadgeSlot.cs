/*
 * Shows one badge slot on the character stats panel. Assigning a badge or changing the highlight
 * redraws the slot only when the value actually changes. Awake draws the starting state, which is
 * an empty, unhighlighted slot.
 */
using UnityEngine;

public class CharacterStatsPanelBadgeSlot : MonoBehaviour {
	
	public tk2dSprite slotSprite;
	public tk2dSprite badgeIcon;
	public tk2dUIItem uiItem;
	public Animator badgeIconAnimator;
	public string baseSlotSprite;
	public tk2dUIAppleTVButton appleTVButton;

	private Badge _badge;
	private bool _isHighlighted;

//------------------------------------------------------------------------------
// Getter Setter methods
//------------------------------------------------------------------------------
	
	public Badge badge
	{
		get { return _badge; }
		set
		{
			// Assigning the same badge again returns early and does no sprite work.
			if ( value == _badge ) return;
			_badge = value;

			Refresh();
		}
	}

	public bool isHighlighted
	{
		get { return _isHighlighted; }
		set
		{
			if ( value == _isHighlighted ) return;
			_isHighlighted = value;

			Refresh();
		}
	}

//------------------------------------------------------------------------------
// Lifecycle methods
//------------------------------------------------------------------------------

	void Awake()
	{
		Refresh();
	}

	private void Refresh()
	{
		// With no badge, the icon's animator object is turned off instead of clearing the icon
		// sprite.
		if (_badge == null)
		{
			badgeIconAnimator.gameObject.SetActive(false);
		}
		else
		{
			badgeIconAnimator.gameObject.SetActive(true);
			badgeIcon.SetSprite(_badge.spriteName);
		}
		
		// The highlight sprite name is the base name plus a suffix. For example, a base of "slot"
		// becomes "slot_highlight".
		slotSprite.SetSprite(_isHighlighted ? baseSlotSprite + "_highlight" : baseSlotSprite);
	}

}

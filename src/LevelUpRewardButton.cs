/*
 * Drives one selectable reward button in the level-up popup. Setting the reward property fills the
 * sprites and text meshes for that reward's type through Refresh and FitText, with Arabic putting
 * the two header lines in the opposite order. Touch events from the tk2dUIItem drive the press
 * animation. A click raises OnSelect, and for stat rewards a coroutine later shows the stat's new
 * base value in green. The backing sprite comes from the popup's player character, so popup must
 * be assigned before a reward is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpRewardButton : MonoBehaviour
{
	/// <summary>
	/// Indexed directly in Refresh, so a character or stat type missing from these tables throws
	/// KeyNotFoundException.
	/// </summary>
	private static Dictionary<Character, string> backingSprites = new Dictionary<Character, string>
	{
		{ Character.Amethyst, "gui_levelup_button_amethyst" },
		{ Character.Garnet, "gui_levelup_button_garnet" },
		{ Character.Pearl, "gui_levelup_button_pearl" },
		{ Character.Steven, "gui_levelup_button_steven" }
	};

	private static Dictionary<CharacterStatsType, string> statIconSprites = new Dictionary<CharacterStatsType, string>
	{
		{
			CharacterStatsType.HitPoints,
			"gui_levelup_icon_harmony"
		},
		{ CharacterStatsType.Attack, "gui_levelup_icon_attack" },
		{ CharacterStatsType.Defense, "gui_levelup_icon_defense" },
		{ CharacterStatsType.Luck, "gui_levelup_icon_luck" }
	};

	private static Dictionary<CharacterStatsType, string> statNames = new Dictionary<CharacterStatsType, string>
	{
		{ CharacterStatsType.HitPoints, "HARMONY" },
		{ CharacterStatsType.Attack, "ATTACK" },
		{ CharacterStatsType.Defense, "DEFENSE" },
		{ CharacterStatsType.Luck, "LUCK" }
	};

	public LevelUpPopup popup;

	public tk2dUIItem uiItem;

	public tk2dSprite backingSprite;

	public tk2dSprite iconSprite;

	public tk2dSprite itemSprite;

	public tk2dTextMesh statNameTextMesh;

	public tk2dTextMesh statValueTextMesh;

	public tk2dTextMesh unlockTextMesh;

	public tk2dTextMesh abilityNameTextMesh;

	public tk2dTextMesh curStatNameTextMesh;

	public tk2dTextMesh curStatValueTextMesh;

	public Animation animator;

	public string animName = string.Empty;

	/// <summary>
	/// Only written through the reward property, which calls Refresh whenever the value changes.
	/// </summary>
	private LevelUpReward _reward;

	/// <summary>
	/// Captured in Awake before any green highlight, so OnDisable can put the current-stat texts
	/// back to their normal colour.
	/// </summary>
	private Color originalTextColor;

	/// <summary>
	/// Set by a click and read on release to lock the button. OnDisable clears it.
	/// </summary>
	private bool isSelected;

	public event Action<LevelUpReward> OnSelect;

	private void Awake()
	{
		if (uiItem == null)
		{
			uiItem = GetComponent<tk2dUIItem>();
		}
		// Read in Awake rather than later because WaitForTime turns this mesh green.
		originalTextColor = curStatNameTextMesh.color;
	}

	private void OnEnable()
	{
		uiItem.OnDown += HandleOnDown;
		uiItem.OnUp += HandleOnUp;
		uiItem.OnClick += HandleOnClick;
		uiItem.OnRelease += HandleOnRelease;
	}

	private void OnDisable()
	{
		uiItem.OnDown -= HandleOnDown;
		uiItem.OnUp -= HandleOnUp;
		uiItem.OnClick -= HandleOnClick;
		uiItem.OnRelease -= HandleOnRelease;
		// Resetting the colour and selection lets a reused button start unhighlighted the next
		// time it is shown.
		curStatNameTextMesh.color = originalTextColor;
		curStatValueTextMesh.color = originalTextColor;
		isSelected = false;
	}

	private void HandleOnDown()
	{
		// Time 0 and speed 0 hold the press animation on its first frame while the finger is down.
		// HandleOnClick then resumes it at speed 1.
		animator[animName].time = 0f;
		animator[animName].speed = 0f;
		animator.Play(animName);
	}

	private void HandleOnUp()
	{
		// Pressing then releasing without a click drops back to the idle loop.
		animator.Play("LevelUpMenu_Loop");
	}

	private void HandleOnClick()
	{
		animator[animName].speed = 1f;
		animator.Play(animName);
		isSelected = true;
		// Subscribers run before the coroutine starts, so by the time WaitForTime reads the base
		// value it sees whatever they changed.
		if (this.OnSelect != null)
		{
			this.OnSelect(_reward);
		}
		if (_reward.type == LevelUpRewardType.Stat || _reward.type == LevelUpRewardType.StatBonus)
		{
			StartCoroutine(WaitForTime());
		}
	}

	private void HandleOnRelease()
	{
		if (isSelected)
		{
			// Disabling the item after a completed click stops any further presses on this button.
			uiItem.enabled = false;
		}
	}

	private IEnumerator WaitForTime()
	{
		// Polls each frame until the click animation has played for a third of a second before
		// changing the text.
		while (animator[animName].time < 1f / 3f)
		{
			yield return null;
		}
		curStatNameTextMesh.color = Color.green;
		curStatValueTextMesh.color = Color.green;
		// Re-read here instead of reusing the value Refresh showed, so the green text shows the
		// base value at this moment.
		float statValue = popup.playerCharacter.battleChar.stats.GetBaseValueByType(_reward.statType);
		if (Language.CurrentLanguage() == LanguageCode.AR)
		{
			// Arabic drops the colon, giving "NAME 12" instead of "NAME: 12".
			curStatNameTextMesh.text = string.Format("{0} ", Language.Get(statNames[_reward.statType], "MENUS,GUI")) + statValue;
		}
		else
		{
			curStatNameTextMesh.text = string.Format("{0}: ", Language.Get(statNames[_reward.statType], "MENUS,GUI")) + statValue;
		}
		curStatValueTextMesh.text = statValue.ToString();
	}

	private void Refresh()
	{
		// Assigning null stores it but leaves the previous visuals in place.
		if (_reward == null)
		{
			return;
		}
		backingSprite.SetSprite(backingSprites[popup.playerCharacter.character]);
		// Each case shows the meshes its layout needs and hides the rest. A mesh left out of a
		// case keeps whatever state an earlier reward gave it.
		switch (_reward.type)
		{
		case LevelUpRewardType.Stat:
		case LevelUpRewardType.StatBonus:
		{
			iconSprite.SetSprite(statIconSprites[_reward.statType]);
			// The icon stays active only when the mapped sprite name is non-empty.
			iconSprite.gameObject.SetActive(!string.IsNullOrEmpty(statIconSprites[_reward.statType]));
			FitText(statNameTextMesh, Language.Get(statNames[_reward.statType], "MENUS,GUI"), 82f);
			statValueTextMesh.text = "+" + _reward.statValueInt;
			float baseValueByType = popup.playerCharacter.battleChar.stats.GetBaseValueByType(_reward.statType);
			// Scale is set back to 0.6 here because ability and item layouts shrink this mesh to
			// 0.5 wide.
			curStatNameTextMesh.scale = new Vector3(0.6f, 0.6f, 1f);
			if (Language.CurrentLanguage() == LanguageCode.AR)
			{
				curStatNameTextMesh.text = string.Format("{0} ", Language.Get(statNames[_reward.statType], "MENUS,GUI")) + baseValueByType;
			}
			else
			{
				curStatNameTextMesh.text = string.Format("{0}: ", Language.Get(statNames[_reward.statType], "MENUS,GUI")) + baseValueByType;
			}
			curStatValueTextMesh.text = baseValueByType.ToString();
			itemSprite.gameObject.SetActive(false);
			unlockTextMesh.gameObject.SetActive(false);
			abilityNameTextMesh.gameObject.SetActive(false);
			statNameTextMesh.gameObject.SetActive(true);
			statValueTextMesh.gameObject.SetActive(true);
			curStatNameTextMesh.gameObject.SetActive(true);
			curStatValueTextMesh.gameObject.SetActive(false);
			break;
		}
		case LevelUpRewardType.Ability:
		{
			iconSprite.SetSprite(_reward.ability.levelUpSpriteName);
			iconSprite.gameObject.SetActive(true);
			// In Arabic the ability name comes first and the UNLOCK header second. Other languages
			// put the header on top.
			string nameText = ((Language.CurrentLanguage() != LanguageCode.AR) ? (Language.Get("UNLOCK", "ITEMS,ABILITIES,ACHIEVEMENTS") + "\n" + Language.Get(_reward.ability.nameKey, "ITEMS,ABILITIES,ACHIEVEMENTS")) : (Language.Get(_reward.ability.nameKey, "ITEMS,ABILITIES,ACHIEVEMENTS") + "\n" + Language.Get("UNLOCK", "ITEMS,ABILITIES,ACHIEVEMENTS")));
			FitText(abilityNameTextMesh, nameText, 100f);
			curStatNameTextMesh.gameObject.SetActive(true);
			// Reset to this scale before FitText, which only ever shrinks the x scale and never
			// restores it.
			curStatNameTextMesh.scale = new Vector3(0.5f, 0.6f, 1f);
			FitText(curStatNameTextMesh, Language.Get(_reward.ability.descriptionKey, "ITEMS,ABILITIES,ACHIEVEMENTS"), 103f);
			itemSprite.gameObject.SetActive(false);
			statNameTextMesh.gameObject.SetActive(false);
			statValueTextMesh.gameObject.SetActive(false);
			curStatValueTextMesh.gameObject.SetActive(false);
			unlockTextMesh.gameObject.SetActive(false);
			abilityNameTextMesh.gameObject.SetActive(true);
			break;
		}
		case LevelUpRewardType.AbilityUpgrade:
		{
			// The icon shows only when SetSprite reports that it found the named sprite.
			iconSprite.gameObject.SetActive(iconSprite.SetSprite(_reward.ability.levelUpSpriteName));
			string nameText = ((Language.CurrentLanguage() != LanguageCode.AR) ? (Language.Get("UPGRADE_HEADER", "ITEMS,ABILITIES,ACHIEVEMENTS") + "\n" + Language.Get(_reward.abilityUpgrade.nameKey, "ITEMS,ABILITIES,ACHIEVEMENTS")) : (Language.Get(_reward.abilityUpgrade.nameKey, "ITEMS,ABILITIES,ACHIEVEMENTS") + "\n" + Language.Get("UPGRADE_HEADER", "ITEMS,ABILITIES,ACHIEVEMENTS")));
			FitText(abilityNameTextMesh, nameText, 100f);
			// Moves this mesh to x = 0 and keeps its y and z.
			curStatNameTextMesh.transform.localPosition = new Vector3(0f, curStatNameTextMesh.transform.localPosition.y, curStatNameTextMesh.transform.localPosition.z);
			curStatNameTextMesh.scale = new Vector3(0.5f, 0.6f, 1f);
			FitText(curStatNameTextMesh, Language.Get(_reward.abilityUpgrade.descriptionKey, "ITEMS,ABILITIES,ACHIEVEMENTS"), 100f);
			itemSprite.gameObject.SetActive(false);
			statNameTextMesh.gameObject.SetActive(false);
			statValueTextMesh.gameObject.SetActive(false);
			curStatNameTextMesh.gameObject.SetActive(true);
			curStatValueTextMesh.gameObject.SetActive(false);
			unlockTextMesh.gameObject.SetActive(false);
			abilityNameTextMesh.gameObject.SetActive(true);
			break;
		}
		case LevelUpRewardType.Item:
		{
			itemSprite.SetSprite(_reward.item.spriteName);
			itemSprite.gameObject.SetActive(true);
			abilityNameTextMesh.text = Language.Get(_reward.item.itemNameKey, "ITEMS,ABILITIES,ACHIEVEMENTS");
			abilityNameTextMesh.gameObject.SetActive(true);
			iconSprite.gameObject.SetActive(false);
			statNameTextMesh.gameObject.SetActive(false);
			statValueTextMesh.gameObject.SetActive(false);
			curStatNameTextMesh.gameObject.SetActive(false);
			curStatValueTextMesh.gameObject.SetActive(false);
			unlockTextMesh.gameObject.SetActive(false);
			// Only these two item descriptions get a description line. Every other item shows just
			// its sprite and name.
			if (_reward.item.descriptionKey == "ROSE_TEAR_BADGE_DESC" || _reward.item.descriptionKey == "LEVEL_UP_CHARM_DESC")
			{
				curStatNameTextMesh.gameObject.SetActive(true);
				curStatNameTextMesh.scale = new Vector3(0.5f, 0.6f, 1f);
				FitText(curStatNameTextMesh, Language.Get(_reward.item.descriptionKey, "ITEMS,ABILITIES,ACHIEVEMENTS"), 103f);
			}
			break;
		}
		case LevelUpRewardType.LightBits:
		{
			itemSprite.SetSprite("item_lightbits");
			itemSprite.gameObject.SetActive(true);
			abilityNameTextMesh.text = "Light Stones";
			abilityNameTextMesh.gameObject.SetActive(true);
			iconSprite.gameObject.SetActive(false);
			statNameTextMesh.gameObject.SetActive(false);
			statValueTextMesh.gameObject.SetActive(false);
			curStatNameTextMesh.gameObject.SetActive(false);
			curStatValueTextMesh.gameObject.SetActive(false);
			unlockTextMesh.gameObject.SetActive(false);
			break;
		}
		case LevelUpRewardType.BadgeSlot:
			iconSprite.SetSprite("gui_levelup_icon_badgeslot");
			iconSprite.gameObject.SetActive(true);
			if (Language.CurrentLanguage() == LanguageCode.AR)
			{
				abilityNameTextMesh.text = Language.Get("BADGE_SLOT", "ITEMS,ABILITIES,ACHIEVEMENTS") + "\n" + Language.Get("UNLOCK", "ITEMS,ABILITIES,ACHIEVEMENTS");
			}
			else
			{
				abilityNameTextMesh.text = Language.Get("UNLOCK", "ITEMS,ABILITIES,ACHIEVEMENTS") + "\n" + Language.Get("BADGE_SLOT", "ITEMS,ABILITIES,ACHIEVEMENTS");
			}
			abilityNameTextMesh.gameObject.SetActive(true);
			// The text is set but the mesh stays hidden. The badge-slot label appears only through
			// abilityNameTextMesh.
			unlockTextMesh.text = Language.Get("UNLOCK", "ITEMS,ABILITIES,ACHIEVEMENTS");
			unlockTextMesh.gameObject.SetActive(false);
			itemSprite.gameObject.SetActive(false);
			statNameTextMesh.gameObject.SetActive(false);
			statValueTextMesh.gameObject.SetActive(false);
			curStatNameTextMesh.gameObject.SetActive(false);
			curStatValueTextMesh.gameObject.SetActive(false);
			break;
		case LevelUpRewardType.WalletUpgrade:
			iconSprite.SetSprite("gui_levelup_icon_steven_lightbitwallet");
			iconSprite.gameObject.SetActive(true);
			if (Language.CurrentLanguage() == LanguageCode.AR)
			{
				abilityNameTextMesh.text = Language.Get("WALLET_HEADER", "ITEMS,ABILITIES,ACHIEVEMENTS") + "\n" + Language.Get("UNLOCK", "ITEMS,ABILITIES,ACHIEVEMENTS");
			}
			else
			{
				abilityNameTextMesh.text = Language.Get("UNLOCK", "ITEMS,ABILITIES,ACHIEVEMENTS") + "\n" + Language.Get("WALLET_HEADER", "ITEMS,ABILITIES,ACHIEVEMENTS");
			}
			abilityNameTextMesh.gameObject.SetActive(true);
			unlockTextMesh.gameObject.SetActive(false);
			curStatNameTextMesh.gameObject.SetActive(true);
			curStatNameTextMesh.scale = new Vector3(0.5f, 0.6f, 1f);
			FitText(curStatNameTextMesh, Language.Get("WALLET_DESC", "ITEMS,ABILITIES,ACHIEVEMENTS"), 103f);
			itemSprite.gameObject.SetActive(false);
			statNameTextMesh.gameObject.SetActive(false);
			statValueTextMesh.gameObject.SetActive(false);
			curStatValueTextMesh.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Shrinks only the x scale to fit. For example, an estimated width of 100 with maxWidth 82
	/// multiplies scale.x by 0.82, and text that already fits leaves the scale unchanged.
	/// </summary>
	private void FitText(tk2dTextMesh textMesh, string text, float maxWidth)
	{
		// The bounds are estimated before the text is assigned, so they measure the new string at
		// the mesh's current scale.
		Bounds estimatedMeshBoundsForString = textMesh.GetEstimatedMeshBoundsForString(text);
		if (estimatedMeshBoundsForString.size.x > maxWidth)
		{
			Vector3 scale = textMesh.scale;
			scale.x *= maxWidth / estimatedMeshBoundsForString.size.x;
			textMesh.scale = scale;
		}
		textMesh.text = text;
	}

	public LevelUpReward reward
	{
		get
		{
			return _reward;
		}
		set
		{
			// Assigning the reward it already holds skips Refresh.
			if (value != _reward)
			{
				_reward = value;
				Refresh();
			}
		}
	}
}

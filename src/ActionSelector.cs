using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using HOTween = Holoville.HOTween.HOTween;
using System.Collections;
using Holoville.HOTween;

public class ActionSelector : MonoBehaviour
{
	public event Action<IAction> DescriptionDisplayed;
	public event Action<IAction> ActionSelected;
	public event Action ItemsOpened;
	public event Action ItemsClosed;
	
	// mapping from Character to appropriate sprite for the ability button
	private static Dictionary<Character, string> abilityButtonSpriteNames = new Dictionary<Character, string>
	{
		{Character.Steven, "gui_action_bg_stevenbasic"},
		{Character.Amethyst, "gui_action_bg_amethyst"},
		{Character.Garnet, "gui_action_bg"},
		{Character.Pearl, "gui_action_bg_pearl"}
	};
	
	// mapping from Abilitiy group to appropriate sprite for the ability group button
	private static Dictionary<string, string> groupIcons = new Dictionary<string, string>
	{
		{"songs", "gui_abilitybutton_steven_cure"}
	};
	
	// mapping from Character to    selectionConeSprite.color
	private static Dictionary<Character, Color> selectionConeColors = new Dictionary<Character, Color>
	{
		{Character.Steven, new Color(0.3098039f, 0.7058824f, 0.9294118f)},
		{Character.Garnet, new Color(0.9803922f, 0.5882353f, 0.6352941f)},
		{Character.Pearl, new Color(0.372549f, 0.9254902f, 0.8470588f)},
		{Character.Amethyst, new Color(0.7882353f, 0.654902f, 0.8627451f)}
	};

	public tk2dSprite harmonyBG;
	public tk2dSprite star;
	public Transform harmonyFill;
	public tk2dSprite harmonyFillLeft;
	public tk2dSprite harmonyFillRight;
	public RadialMask radialMask;
	public tk2dUIItem previousButton;
	public tk2dUIItem nextButton;
	public tk2dSprite previousButtonSprite;
	public tk2dSprite nextButtonSprite;
	public tk2dTextMesh pageText;
	public RadialPosition edgeParticles;
	public GameObject buttonPrefab;
	public GameObject descriptionPrefab;
	public bool resetPageOnClose;
	public List<string> openBackpackSounds;
	public Transform selectionCone;
	public tk2dSprite selectionConeSprite;
	public LinkToSortableTk2d selectionConeLink;

	public float buttonPlacementRadius = 50f;
	public float buttonOutTime = 0.3f;
	public int maxButtons = 6;
	public tk2dUIAppleTVRadialButtonGroup radialGroup;

	private ActionDescriptionBubble descriptionBubble;
	private PlayerCharacter _playerCharacter;
	private ActionButton itemsButton;
	private ActionButton groupButton;
	private List<ActionButton> _buttons = new List<ActionButton>();
	private Dictionary<string, ActionButton> groupButtons = new Dictionary<string, ActionButton>();
	private float itemsButtonAngle; // the radial starting point for the item buttons
	private Sequence itemSequence; // sequences the creation of the items buttons
	private bool isViewingItems; // if true, indicates that the item buttons are being viewed
	private bool itemsOnly; // if true, view the battle items and close the selector when one is chosen
	private int numPages = 1; // the number of pages on the item screen
	private List<Item> itemList; // the items that will populate the item buttons
	private int curPageIndex;
	private int _starCount;
	private string _curGroup = string.Empty;
	private ActionButton _selectedButton;
	private Sequence _flashSequence;
	private Vector3 previousButtonScale;
	private Vector3 nextButtonScale;

	private static bool _ignoreStarCost = false;

	#region Startup and Shutdown
	void Awake()
	{
		descriptionBubble = ((GameObject)Instantiate(descriptionPrefab)).GetComponent<ActionDescriptionBubble>();
		descriptionBubble.transform.parent = transform;
		descriptionBubble.gameObject.SetActive(false);
		previousButton.gameObject.SetActive(false);
		nextButton.gameObject.SetActive(false);
		pageText.gameObject.SetActive(false);
		edgeParticles.SetPosition(new Vector3(0f, -3f, 0f), 46.5f, 0f);
		edgeParticles.gameObject.SetActive(false);
		previousButton.transform.localPosition = new Vector3(previousButton.transform.localPosition.x - 4f, buttonPlacementRadius - 2f + 10f, -10f);
		nextButton.transform.localPosition = new Vector3(nextButton.transform.localPosition.x + 4f, buttonPlacementRadius - 2f + 10f, -10f);
		pageText.transform.localPosition = new Vector3(pageText.transform.localPosition.x, buttonPlacementRadius - 18f + 10f, 0f);
		previousButtonScale = previousButtonSprite.scale;
		nextButtonScale = nextButtonSprite.scale;
	}

	void OnEnable()
	{
		previousButton.OnClick += HandleOnPreviousClick;
		nextButton.OnClick += HandleOnNextClick;
	}

	void OnDisable()
	{
		// Disabling the object also ends its coroutines, so the backpack state and the page
		// buttons are reset here as well.
		itemsOnly = false;
		RemoveItemsButton();
		harmonyBG.SetSprite("gui_action_harmony_bg");
		harmonyFill.gameObject.SetActive(true);
		if (_flashSequence != null) 
		{
			_flashSequence.Complete();
			_flashSequence = null;
		}
		previousButton.gameObject.SetActive(false);
		nextButton.gameObject.SetActive(false);
		pageText.gameObject.SetActive(false);
		edgeParticles.gameObject.SetActive(false);

		previousButton.OnClick -= HandleOnPreviousClick;
		nextButton.OnClick -= HandleOnNextClick;	

		if (resetPageOnClose)
		{
			curPageIndex = 0;
		}
	}

	public void Init(PlayerCharacter newPlayerCharacter)
	{
		// if the player is already initialized with a character just bail out
		if (newPlayerCharacter == _playerCharacter) return;

		// if the player is initialized, but the character is no longer the same (meaning we've switched players) reset everything
		if (_playerCharacter != null)
		{
			Reset();
		}

		// set the player parent and content offset
		_playerCharacter = newPlayerCharacter;
		transform.parent = _playerCharacter.transform;
		transform.localPosition = new Vector3(_playerCharacter.actionSelectorOffset.x, _playerCharacter.actionSelectorOffset.y, 0f);
		// The star is sorted together with the character's animator, so it draws in the same layer
		// as that character.
		star.GetComponent<LinkToSortableTk2d>().sortable = _playerCharacter.animator.GetComponent<Sortable>();

		// the harmony bar represents how much harmony the player currently has. Once harmony reaches 0, the player will be knocked out
		radialMask.angle = 360f * _playerCharacter.battleChar.stats.hitPointsPercent;

		// the backpack item button, only for characters that can use items
		if (_playerCharacter.canUseItems) 
		{
			itemsButton = GetActionButton();
			itemsButton.uiItem.OnDown += HandleViewItems;

			if (itemsButton.tweenItem != null) 
			{
				// The backpack button's tween is switched off. ReturnActionButton switches it back
				// on before the button goes back to the pool.
				itemsButton.tweenItem.enabled = false;
			}

			itemsButton.action = null;
			itemsButton.starCost.gameObject.SetActive(false);
			itemsButton.icon.gameObject.SetActive(true);
			itemsButton.icon.SetSprite("gui_abilitybutton_steven_cbbp_closed");
			itemsButton.background.SetSprite(abilityButtonSpriteNames[_playerCharacter.character]);
			itemsButton.radialPosition.SetPosition(harmonyBG.transform.position, buttonPlacementRadius, 0f);
			itemsButton.transform.position += new Vector3(0f, 0f, -45f);

			if (PlayerActionSelector.mode == PlayerActionSelectorMode.Battle) 
			{
				if (BattleController.instance.itemUsed || !BattleController.instance.encounter.itemsEnabled)
				{
					itemsButton.Disable();
				}
			} 
			// The backpack keeps angle 0, and the item ring is laid out from this angle.
			itemsButtonAngle = 0f;
		}
	}
	#endregion

	#region Action Button Logic
	public void Populate(List<Ability> abilities, string closingGroup = "")
	{
		Populate(abilities.ConvertAll((input) => {return input as IAction;}), closingGroup);
	}

	// creates a new set of action buttons. The number of buttons is determined by the input list plus 1 for the crystal gem item button 
	public void Populate(List<IAction> abilities, string closingGroup = "")
	{
		RemoveButtons();

		float startAngle = 0f; // the starting angle for the first button
		float segment; // the actual radial segment to use (angle offset). The intervals are determined by the number of abilities plus 1 for the item button

		// figure out how many buttons there are in the current view
		int itemCount = abilities.Count; // all items, regardless of whether they're being shown or not
		int startingOffset = _playerCharacter.canUseItems ? 1 : 0; // the number of extra buttons (either the Steven items button or the CG group toggle)
		int currentItemCount = 0; // the number of currently visible buttons

		Dictionary<string, bool> groups = new Dictionary<string, bool>();
		// This counts what will be on the ring. Abilities in the current group each get a button.
		// When no group is open, every distinct selectorPath gets one button, whether it is a
		// single ability or a group.
		for (int i = 0; i < itemCount; i++) 
		{
			if (abilities[i].selectorPath.Equals(_curGroup)) 
			{
				currentItemCount++;
			} 
			else if (String.IsNullOrEmpty(_curGroup) && !groups.ContainsKey(abilities[i].selectorPath)) 
			{
				currentItemCount++;
				groups.Add(abilities[i].selectorPath, true);
			}
		}

		if (groupButton != null) 
		{
			// While a group is open the ring holds the visible group members plus the group button
			// itself, and the first member starts one segment after the group button's angle so it
			// never overlaps it.
			segment = 360f / (currentItemCount + 1);
			startAngle = groupButton.radialPosition.angle + segment;
		} 
		else 
		{
			// With no open group the ring holds the visible buttons plus the backpack button when
			// the character can use items. With 5 visible entries and a backpack that is 360 / 6 =
			// 60 degrees, and the backpack keeps angle 0.
			segment = 360f / (currentItemCount + startingOffset);
			if (_playerCharacter.canUseItems) 
			{
				startAngle += segment;
			}
		}

		bool firstTime = false; // used to determine whether the gap for the group button being pressed has been created yet
		int showIndex = 0;
		for (int i = 0; i < itemCount; i++)
		{
			bool forward = true; // if true, this button doesn't belong to a group that's currently expanded
			ActionButton actionButton;

			if (abilities[i].selectorPath.Equals(_curGroup)) 
			{
				actionButton = GetActionButton();
				actionButton.playerCharacter = _playerCharacter;
				actionButton.action = abilities[i];
				// The value passed here is the fraction of the ring that comes before this button,
				// as showIndex / currentItemCount, and it is compared against hitPointsPercent in
				// HandleTapped. Buttons inside an open group all take their group button's
				// threshold instead.
				actionButton.Init(_starCount, (groupButton == null) ? showIndex * (360f / currentItemCount / 360f) : groupButton.harmonyRequired);
				_buttons.Add(actionButton);

				actionButton.Down += HandleDown;
				actionButton.Tapped += HandleTapped;
				actionButton.Held += HandleHeld;
				actionButton.Release += HandleRelease;

				// disable the ability button if it's specifically called for
				if (actionButton.action.actionName.Equals("Escape")
					&& !BattleController.instance.encounter.escapeEnabled)
				{
					actionButton.Disable();
				}
			} 
			else 
			{
				if (!groupButtons.TryGetValue(abilities[i].selectorPath, out actionButton)) 
				{
					// ability group buttons may have special icons set for the group. default to the first ability's icon if not
					actionButton = GetActionButton();
					actionButton.icon.SetSprite(groupIcons.ContainsKey(abilities[i].selectorPath) ? groupIcons[abilities[i].selectorPath] : abilities[i].iconSpriteName);
					actionButton.Init(_starCount, showIndex * (360f / currentItemCount / 360f));
					actionButton.holdCancelsTap = false;
					if (actionButton.tweenItem != null) 
					{
						actionButton.tweenItem.enabled = false;
					}
					actionButton.Down += HandleToggleGroup;
					actionButton.starCost.gameObject.SetActive(false);

					groupButtons.Add(abilities[i].selectorPath, actionButton);
				} 
				else 
				{
					// if we're closing a group, handle that with out closingGroup parameter
					if (!String.IsNullOrEmpty(closingGroup))
					{
						// When a group closes, its group button is already on the ring at its old
						// angle, so that one slot is skipped once here. The remaining buttons then
						// keep the positions they had before the group was opened.
						if (!firstTime && abilities[i].selectorPath.Equals(closingGroup))
						{
							firstTime = true;
							startAngle += segment;
							showIndex++;
							continue;
						}
					}

					// Group buttons that already exist are not moved or animated again. Their
					// abilities are still added to the group's action list further down.
					forward = false;
				}
				
				// Populate runs each time a group opens or closes while group buttons persist, so
				// this guard stops an ability from being added to its group twice.
				if (!actionButton.actions.Contains(abilities[i]))
				{
					actionButton.actions.Add(abilities[i]);
				}
			}

			// give it the character's background
			actionButton.background.SetSprite(abilityButtonSpriteNames[_playerCharacter.character]);

			if (forward) 
			{
				actionButton.radialPosition.SetPosition(harmonyBG.transform.position, buttonPlacementRadius, startAngle);
				actionButton.transform.position += new Vector3(0f, 0f, -40f);

				if (groupButton != null)
				{
					// Group members fan out from the group button's angle, while a fresh ring
					// scales each button up in turn, 0.05 s apart.
					HOTween.From(actionButton.radialPosition, buttonOutTime, new TweenParms().Prop("angle", groupButton.radialPosition.angle).Ease(EaseType.EaseOutQuad));
				}
				else
				{
					HOTween.From(actionButton.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutBack).Delay(0.05f * showIndex));
				}
				
				startAngle += segment;
				showIndex++;
			}
		}
		
		// show the star edge particles for everyone but steven
		if (_playerCharacter.character != Character.Steven)
		{
			edgeParticles.gameObject.SetActive(true);
			edgeParticles.angle = radialMask.angle;
			HOTween.From(edgeParticles, 0.5f, new TweenParms().Prop("angle", 0f).Ease(EaseType.EaseOutQuad));
			HOTween.From(radialMask, 0.5f, new TweenParms().Prop("angle", 0f).Ease(EaseType.EaseOutQuad));
		}
		else 
		{
			edgeParticles.gameObject.SetActive(false); // don't even show it if this is steven
		}
	}

	// returns all the ability buttons
	public List<ActionButton> GetAllActionButtons()
	{
		return _buttons;
	}

	// returns an ability button given its name
	public ActionButton GetActionButtonByName(string actionName)
	{
		if (_buttons == null || _buttons.Count == 0) return null;

		ActionButton retval = null;
		int len = _buttons.Count;
		
		for (int i = 0; i < len; i++) 
		{
			if (_buttons[i].action != null && _buttons[i].action.actionName.Equals(actionName)) 
			{
				retval = _buttons[i];
				break;
			}
		}
		return retval;
	}

	// returns the jump item button
	public ActionButton GetItemsButton()
	{
		return itemsButton;
	}

	// enable or disabling interaction with buttons
	public void EnableAllButtons(bool enable)
	{
		int len = _buttons.Count;
		for (int i = 0; i < len; i++) 
		{
			_buttons[i].uiItem.enabled = enable;
		}
	}

	// enable or disabling interaction with buttons with an ignore list
	public void EnableAllButtons(bool enable, List<ActionButton> ignore, bool alterAppearance = false)
	{
		int len = _buttons.Count;
		for (int i = 0; i < len; i++) 
		{
			if (ignore.Contains(_buttons[i])) continue;
			if (alterAppearance) _buttons[i].isEnabled = enable;
			else _buttons[i].uiItem.enabled = enable;
		}
	}

	public void EnableAllButtons(bool enable, List<string> ignore)
	{
		int len = _buttons.Count;
		for (int i = 0; i < len; i++) 
		{
			if (ignore.Contains(_buttons[i].action.actionName)) continue;
			_buttons[i].uiItem.enabled = enable;
		}
	}

	public void EnableNavigation(bool enable)
	{
		nextButton.enabled = enable;
		previousButton.enabled = enable;
	}
	#endregion

	#region Page Navigation
	// open the previous page
	private void HandleOnPreviousClick()
	{
		curPageIndex--;
		// When moving back from the first page, the index wraps round to the last page.
		if (curPageIndex < 0) curPageIndex = numPages - 1;
		RefreshNavigation();
		RefreshItemButtons();
	}

	// open the next page
	private void HandleOnNextClick()
	{
		curPageIndex++;
		if (curPageIndex >= numPages) curPageIndex = 0;
		RefreshNavigation();
		RefreshItemButtons();
	}

	// refresh the navigation text and visibility
	private void RefreshNavigation()
	{
		// hide if there is only one page of items
		if (numPages == 1) 
		{
			previousButton.gameObject.SetActive(false);
			nextButton.gameObject.SetActive(false);
			pageText.gameObject.SetActive(false);
			return;
		}

		previousButton.gameObject.SetActive(true);
		nextButton.gameObject.SetActive(true);
		pageText.gameObject.SetActive(true);

		pageText.text = String.Format("{0}/{1}", curPageIndex + 1, numPages);
	}
	#endregion

	#region Items
	// refreshes the button positioning. Fired when navigating a multi page item view
	private void RefreshItemButtons()
	{
		RemoveButtons();
		RemoveGroupButtons();

		// Each item page holds maxButtons - 1 items because one slot of the ring stays with the
		// backpack button. With maxButtons 6 and 12 items, page 0 shows items 0-4, page 1 shows
		// 5-9 and page 2 shows 10-11.
		int startIndex = curPageIndex * (maxButtons - 1);
		int endIndex = Mathf.Min(itemList.Count, startIndex + (maxButtons - 1));
		ActionButton item;
		// The ring is split into the visible items plus one for the backpack button, so 5 items
		// give 360 / 6 = 60 degrees each, and the first item sits one segment past
		// itemsButtonAngle.
		float segment = 360f / (endIndex - startIndex + 1);
		float startAngle = itemsButtonAngle + segment;

		// kill any existing animation sequence
		if (itemSequence != null)
		{
			itemSequence.Kill();
		}

		// sequence for animating the buttons in and then tell them when they're in that they can be interacted with
		itemSequence = new Sequence(new SequenceParms().OnComplete(OnItemButtonsIn));
		for (int i = startIndex; i < endIndex; i++)
		{
			// create and init the item button
			item = GetActionButton();
			item.Down += HandleDown;
			item.Tapped += HandleTapped;
			item.holdCancelsTap = false;
			item.Release += HandleRelease;
			item.transform.parent = transform;
			item.radialPosition.SetPosition(harmonyBG.transform.position, buttonPlacementRadius, startAngle);
			item.transform.position += new Vector3(0f, 0f, -40f);
			item.action = itemList[i] as IAction;
			
			// this will disable and grey out items that cannot be used in either explore or battle
			if (PlayerActionSelector.mode == PlayerActionSelectorMode.Battle) 
			{
				if (!(item.action as Consumable).canUseInBattle || BattleController.instance.itemUsed)
				{
					item.Disable();
				}
			} 
			else if (PlayerActionSelector.mode == PlayerActionSelectorMode.Explore)
			{
				if (!(item.action as Consumable).canUseInExplore)
				{
					item.Disable();
				}
			}
			
			// add it to the master list
			_buttons.Add(item);
			
			// disable it for now
			item.uiItem.enabled = false;
			
			// and then animate it in
			itemSequence.Insert(0f, HOTween.From(item.radialPosition, buttonOutTime, "angle", itemsButtonAngle));
			
			// move the next item creation slot up a segment
			startAngle += segment;
		}
		
		// play the sequence created above
		itemSequence.Play();
	}

	// fired when the items are all in and can be interacted with
	private void OnItemButtonsIn(TweenEvent evt)
	{
		int len = _buttons.Count;
		for (int i = 0; i < len; i++)
		{
			_buttons[i].uiItem.enabled = true;
		}

		if (ItemsOpened != null) 
		{
			ItemsOpened();
		}
	}

	// creates a list of items. Will generate num / (maxButtons - 1) pages if the list is longer than maxButtons - 1
	public void Populate(List<Item> items)
	{
		itemList = items;
		// Max with 1 keeps at least one page when the list is empty, so the page arithmetic and
		// the "{0}/{1}" text never see zero pages. 12 items at 5 per page give ceil(2.4) = 3
		// pages.
		numPages = Mathf.Max(1, Mathf.CeilToInt((float)itemList.Count / (maxButtons - 1)));
		// The page index can survive a close when resetPageOnClose is false, so it is clamped in
		// case the item list shrank since the last view.
		curPageIndex = Mathf.Clamp(curPageIndex, 0, numPages - 1);
		RefreshItemButtons();
		RefreshNavigation();
	}
	#endregion

	#region Selection / Reset
	// show or create the action buttons
	public void Show(int starCount, bool viewItems = false)
	{
		_starCount = starCount;
		gameObject.SetActive(true);
		if (viewItems && _playerCharacter.canUseItems)
		{
			HandleViewItems();
		}
		else 
		{
			Populate(_playerCharacter.battleChar.abilities);
		}
	}

	// allows just the jump button to work so players can choose an item via the backpack
	public void ShowItemsOnly()
	{
		if (_playerCharacter.canUseItems) 
		{ 
			gameObject.SetActive(true);
			HandleViewItems();
			// The flag is set after HandleViewItems runs, because HandleViewItems returns early
			// while it is set, and the backpack would then not open.
			itemsOnly = true;
		}
	}

	// hides the selector
	public void Hide()
	{
		if (!gameObject.activeSelf) return;

		Reset();

		gameObject.SetActive(false);
	}

	// plays a color flash on the harmony bar
	public void FlashHarmonyBar(Color color, int count = 2)
	{
		// An earlier flash is completed rather than killed, so the fill colours finish a full yoyo
		// cycle and return to where they started.
		if (_flashSequence != null) 
		{
			_flashSequence.Complete();
		}
		// Yoyo loops count one way per loop, so count * 2 makes each flash go to the colour and
		// back. With count 2 that is four 0.2 s legs.
		_flashSequence = new Sequence(new SequenceParms().Loops(count * 2, LoopType.Yoyo).OnComplete(() => _flashSequence = null));
		_flashSequence.Insert(0f, HOTween.To(harmonyFillLeft, 0.2f, new TweenParms().Prop("color", color).Ease(EaseType.Linear)));
		_flashSequence.Insert(0f, HOTween.To(harmonyFillRight, 0.2f, new TweenParms().Prop("color", color).Ease(EaseType.Linear)));
		_flashSequence.Play();
	}
	#endregion

	// fire off a delegate so users know what ability/item was selected
	protected void OnActionSelected(IAction action)
	{
		if (ActionSelected != null)
		{
			ActionSelected(action);
		}
	}

	// fully resets the selector so it can be reopened
	private void Reset()
	{
		// The coroutines are stopped by name, which only works because they were started with
		// StartCoroutine(string).
		StopCoroutine("ShowItems");
		StopCoroutine("HideItems");
		StopCoroutine("OpenGroup");
		StopCoroutine("CloseGroup");

		// If the backpack was open, the character's backpack animation is played out and the
		// animator goes back to its default state.
		if (isViewingItems) 
		{
			isViewingItems = false;
			_playerCharacter.animator.Play("cbbp_outro", true, true);
			_playerCharacter.animator.returnToDefault = true;
		}

		// always kill these because we're going away
		HOTween.Kill(previousButtonSprite);
		HOTween.Kill(nextButtonSprite);
		HOTween.Kill(pageText);
		HOTween.Kill(radialMask);

		if (_flashSequence != null) 
		{
			_flashSequence.Complete();
		}
		_flashSequence = null;

		if (itemSequence != null)
		{
			itemSequence.Kill();
		}
		itemSequence = null;

		RemoveButtons();
		RemoveItemsButton();
		RemoveGroupButtons();

		previousButtonSprite.scale = previousButtonScale;
		previousButton.gameObject.SetActive(false);
		nextButtonSprite.scale = nextButtonScale;
		nextButton.gameObject.SetActive(false);
		pageText.gameObject.SetActive(false);

		harmonyBG.SetSprite("gui_action_harmony_bg");
		harmonyFill.gameObject.SetActive(true);

		// Clearing the character here also makes the next Init call rebuild the selector, even
		// when it is given the same character as before.
		_playerCharacter = null;
		_curGroup = String.Empty;
	}

	// removes the ability buttons and puts them back in the pool for later use
	private void RemoveButtons()
	{
		// go through all the buttons in the list and return them to the pool
		for (int i = _buttons.Count - 1; i >= 0; i--) 
		{
			ReturnActionButton(_buttons[i]);
			_buttons.RemoveAt(i);
		}
		
		descriptionBubble.gameObject.SetActive(false);
		_selectedButton = null;
	}

	// removes the items button and returns it to the pool
	private void RemoveItemsButton()
	{
		if (itemsButton != null) 
		{	
			ReturnActionButton(itemsButton);
			itemsButton = null;
		}	
	}

	// removes the group toggle buttons and puts them back into the pool
	private void RemoveGroupButtons()
	{
		foreach(ActionButton button in groupButtons.Values)
		{
			button.Down -= HandleToggleGroup;
			ReturnActionButton(button);
		}
		groupButtons.Clear();
		groupButton = null;
	}

	// the down event for action buttons. if another button is currently selected and hasn't been pressed
	// to open it's description box, this will reset it.
	private void HandleDown(ActionButton button)
	{
		if (_selectedButton != null && _selectedButton != button) 
		{
			HOTween.Kill(_selectedButton.transform);
			if (_selectedButton.tweenItem != null) 
			{
				_selectedButton.tweenItem.enabled = true;
			}
			descriptionBubble.gameObject.SetActive(false);
			_selectedButton = null;
		}
	}

	// fired when an action button that is not being described is tapped. this will fire off
	// the ActionSelected event which will close the selector and use the button's ability/item
	private void HandleTapped(ActionButton button)
	{
		if (button.action is Ability)
		{
			// if the player does not have enough harmony, bounce the button
			if (playerCharacter.battleChar.stats.hitPointsPercent < button.harmonyRequired)
			{
				GUILabelManager.instance.ShowLabel(Language.Get("NOT_ENOUGH_HARMONY", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f), 1f, true, "UI", "GUI");
				GFAudioManager.instance.PlayClip("sfx_gui_needharmony");
				FlashHarmonyBar(Color.red, 2);
				GUICamera.instance.battleGUI.GetGemGUI(playerCharacter.character).FlashHealthBar(Color.red, 2);
				
				// This assumes the battle character is a GemBC. A different type would make gbc
				// null.
				GemBC gbc = _playerCharacter.battleChar as GemBC;
				if (gbc.insufficientHarmonySounds.Count > 0)
				{
					GFAudioManager.instance.PlayClip(gbc.insufficientHarmonySounds[UnityEngine.Random.Range(0, gbc.insufficientHarmonySounds.Count)]);
				}
				return;
			}
			else if (!_ignoreStarCost && _starCount < _playerCharacter.battleChar.GetAbilityStarCost(button.action)) 
			{
				// if the player does not have enough star points, bounce the star and star counter
				GUILabelManager.instance.ShowLabel(Language.Get("NOT_ENOUGH_STAR_POINTS", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f), 1f, true, "UI", "GUI");
				GUICamera.instance.battleGUI.stevenGUI.BounceStarCounter(2);
				return;
			}
			else if (BattleController.instance.actionUseCounts.ContainsKey(button.action) &&
					 (button.action as Ability).numUsesPerBattle != -1 &&
			         BattleController.instance.actionUseCounts[button.action] >= (button.action as Ability).numUsesPerBattle) 
			{
				// if the ability's uses per battle are exhausted, goodbye
				GUILabelManager.instance.ShowLabel(Language.Get("ONLY_ONE_FUSION", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f), 1f, true, "UI", "GUI");
				return;
			}
			else if (button.action.actionName.Equals("Alexandrite Fusion")) {
				// the special case for ALL members at full health. this does not apply to Hijacked or Paralyzed members
				List<GemBC> hurtBC = new List<GemBC>();
				List<GemBC> unalexandriteableBC = new List<GemBC>();
				int len = GameController.instance.party.Count;
				// The loop starts at index 1, so party member 0 is never checked for full harmony
				// or status.
				for (int i = 1; i < len; i++)
				{
					if (GameController.instance.party[i].battleChar.stats.hitPointsPercent < 1)
					{
						if (GameController.instance.party[i] == _playerCharacter)
						{
							FlashHarmonyBar(Color.red, 2);
						}
						else
						{
							GameController.instance.party[i].QuickFlash(Color.red, 2);
						}
						GUICamera.instance.battleGUI.GetGemGUI(GameController.instance.party[i].character).FlashHealthBar(Color.red, 2);
						hurtBC.Add(GameController.instance.party[i].battleChar as GemBC);
					}
					else if (GameController.instance.party[i].battleChar.properties.isParalyzed ||
						GameController.instance.party[i].battleChar.properties.isKnockedOut ||
						!GameController.instance.party[i].battleChar.properties.isTargetable) 
					{
						unalexandriteableBC.Add(GameController.instance.party[i].battleChar as GemBC);
					}
				}
				
				// the player cannot alexandrite at all if any party members are currently hurt
				if (hurtBC.Count > 0)
				{
					GUILabelManager.instance.ShowLabel(Language.Get("NEED_FULL_HARMONY", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f), 1f, true, "UI", "GUI");
					
					// play an insufficient harmony sound
					GemBC gbc = hurtBC[UnityEngine.Random.Range(0, hurtBC.Count)];
					if (gbc.alexandriteFailSounds.Count > 0)
					{
						GFAudioManager.instance.PlayClip(gbc.alexandriteFailSounds[UnityEngine.Random.Range(0, gbc.alexandriteFailSounds.Count)]);
					}
					return;
				}
				else if (unalexandriteableBC.Count > 0)
				{
					GUILabelManager.instance.ShowLabel(Language.Get("CANNOT_USE", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f), 1.5f, true, "UI", "GUI");
					return;
				}
			}
		}
		else if (button.action is Consumable)
		{
			// ignore non selected buttons. we could be closing the group buttons and this gets fired by accident
			if (_selectedButton != button)
			{
				HandleHeld(button);
				return;
			}

			if (PlayerActionSelector.mode == PlayerActionSelectorMode.Explore && !(button.action as Consumable).canUseInExplore)
			{
				GUILabelManager.instance.ShowLabel(Language.Get("ITEM_OUT_OF_BATTLE", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f), 1.5f, true, "UI", "GUI");
				return;
			}
			else if (PlayerActionSelector.mode == PlayerActionSelectorMode.Battle && !(button.action as Consumable).canUseInBattle)
			{
				GUILabelManager.instance.ShowLabel(Language.Get("ITEM_IN_OF_BATTLE", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f), 1.5f, true, "UI", "GUI");
				return;
			}
		}

		// this is the call we were waiting for! The ability/item will be used and the selector will close
		if (button.isEnabled)
		{
			OnActionSelected(button.action);
		}
		else 
		{
			GUILabelManager.instance.ShowLabel(Language.Get("CANNOT_USE", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f), 1.5f, true, "UI", "GUI");
		}
	}

	// when an button is held down (force press), this displays the description box. if the button is currently held
	// the box will close and the button will return to it's normal state
	private void HandleHeld(ActionButton button)
	{
		if (_selectedButton == button)
		{
			HOTween.Kill(_selectedButton.transform);
			if (_selectedButton.tweenItem != null) 
			{
				_selectedButton.tweenItem.enabled = true;
			}
			descriptionBubble.gameObject.SetActive(false);
			_selectedButton = null;
			return;
		}
		_selectedButton = button;
		if (_selectedButton.tweenItem != null) 
		{
			_selectedButton.tweenItem.enabled = false;
		}
		// The bubble is placed relative to the backpack button when there is one, otherwise
		// relative to the first ring button. This needs at least one of them to exist.
		Transform parent = (itemsButton == null) ? _buttons[0].transform : itemsButton.transform;
		
		// figure out where this is trying to open relative to the center mass of the action selector, invert it upside
		// down if it won't work (e.g. too close to the top of the screen)
		Vector3 screenPos = GameCamera.instance.GetComponent<Camera>().WorldToScreenPoint(parent.position + new Vector3(0f, 15f, 0f));
		float aspectRatio = GameCamera.instance.GetComponent<Camera>().pixelWidth / GameCamera.instance.cameraTk2d.ScreenExtents.width;
		
		// If the bubble's height, converted from 2D Toolkit units to pixels, would run past the
		// top of the screen, the bubble is flipped and placed below the ring instead.
		if (screenPos.y + descriptionBubble.background.dimensions.y * aspectRatio > GameCamera.instance.GetComponent<Camera>().pixelHeight)
		{
			descriptionBubble.isFlipped = true;
			screenPos = GameCamera.instance.GetComponent<Camera>().WorldToScreenPoint(parent.position - new Vector3(0f, buttonPlacementRadius * 2 + 20f, 0f));
		}
		else 
		{
			descriptionBubble.isFlipped = false;
		}

		Vector3 pos = GUICamera.instance.GetComponent<Camera>().ScreenToWorldPoint(screenPos);
		descriptionBubble.Init(button.action);
		descriptionBubble.transform.position = pos;

		descriptionBubble.gameObject.SetActive(true);
		descriptionBubble.animator.Play("DialogueTree_BubbleRight_Intro");
		// The intro animation is started a quarter of a second in, which skips the first part of
		// it.
		descriptionBubble.animator["DialogueTree_BubbleRight_Intro"].time = 0.25f;
		
		HOTween.Kill(_selectedButton.transform);
		HOTween.To(_selectedButton.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.15f, 1.15f, 1f)).Loops(-1, LoopType.Yoyo).Ease(EaseType.EaseOutQuad));
		
		if (DescriptionDisplayed != null)
		{
			DescriptionDisplayed(button.action);
		}
	}
	
	// used this when a button is released while hold down to enlarge the description box. it doesn't force
	// the box to close when the button is released
	private void HandleRelease(ActionButton button)
	{
	}

	#region Group Buttons
	// fired when a force press event is fired on a group toggle button. toggles the the group view
	private void HandleToggleGroup(ActionButton button)
	{
		if (_selectedButton != null)
		{
			_selectedButton = null;
			descriptionBubble.gameObject.SetActive(false);
		}
		if (String.IsNullOrEmpty(_curGroup)) 
		{
			StopCoroutine("CloseGroup");
			groupButton = button;
			// A group button's selectorPath comes from its first action. Every action in the group
			// shares that path.
			_curGroup = groupButton.actions[0].selectorPath;
			StartCoroutine("OpenGroup");
		} 
		else 
		{
			StopCoroutine("OpenGroup");
			StartCoroutine("CloseGroup");
			// The group state is cleared right away, but CloseGroup captures the group name first,
			// since it runs its first step during this StartCoroutine call.
			_curGroup = String.Empty;
			groupButton = null;
		}
	}
	
	// expand the ability group; grow it a little too
	private IEnumerator OpenGroup()
	{
		HOTween.To(groupButton.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.15f, 1.15f, 1f)).Ease(EaseType.EaseOutQuad));
		HOTween.To(groupButton.radialPosition, 0.2f, new TweenParms().Prop("radius", buttonPlacementRadius + 10f).Ease(EaseType.EaseOutQuad));

		if (itemsButton != null) 
		{
			itemsButton.gameObject.SetActive(false);
		}
		Populate(groupButton.actions);
		yield break;
	}
	
	// fold the ability group back up; grow the group button back down
	private IEnumerator CloseGroup()
	{
		string groupName = groupButton.actions[0].selectorPath;
		HOTween.To(groupButton.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutQuad));
		HOTween.To(groupButton.radialPosition, 0.2f, new TweenParms().Prop("radius", buttonPlacementRadius).Ease(EaseType.EaseOutQuad));
		
		int len = _buttons.Count;
		for (int i = 0; i < len; i++)
		{
			HOTween.To(_buttons[i].radialPosition, buttonOutTime, new TweenParms().Prop("angle", groupButton.radialPosition.angle).Ease(EaseType.EaseOutQuad));
		}
		// The rebuild waits until the members have collapsed into the group button, so they don't
		// vanish halfway through that animation.
		yield return new WaitForSeconds(buttonOutTime);
		
		if (itemsButton != null) 
		{
			itemsButton.gameObject.SetActive(true);
		}

		Populate(_playerCharacter.battleChar.abilities, groupName);
	}
	#endregion

	#region Items
	// fired when the jump item button is force pressed. shows, moves and populates items if the button is possible/valid
	private void HandleViewItems()
	{
		// if itemsOnly is set to true, we're just using the items menu. Jumping in here shouldn't have any effect
		if (itemsOnly) return;

		if (!itemsButton.isEnabled)
		{
			if (PlayerActionSelector.mode == PlayerActionSelectorMode.Battle && BattleController.instance.itemUsed)
			{
				GUILabelManager.instance.ShowLabel(Language.Get("ONLY_ONE_ITEM", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f), 1.5f, true, "UI", "GUI");
			}
			return;
		}
		if (_selectedButton != null)
		{
			_selectedButton = null;
			descriptionBubble.gameObject.SetActive(false);
		}
		if (isViewingItems) 
		{
			StopCoroutine("ShowItems");
			StartCoroutine("HideItems");
		} 
		else 
		{
			StopCoroutine("HideItems");
			StartCoroutine("ShowItems");
		}
		// The flag flips even though the show or hide animation is still running. The animator
		// only returns to its default state while the backpack is closed.
		isViewingItems = !isViewingItems;
		_playerCharacter.animator.returnToDefault = !isViewingItems;
	}
	
	// opens the backpack and animates in the items
	private IEnumerator ShowItems() 
	{
		itemsButton.icon.SetSprite("gui_abilitybutton_steven_cbbp_open");
		HOTween.To(itemsButton.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(1.15f, 1.15f, 1f)).Prop("localPosition", new Vector3(0f, 10f, 0f), true).Ease(EaseType.EaseOutQuad));
		HOTween.From(previousButtonSprite, 0.2f, new TweenParms().Prop("scale", Vector3.zero).Ease(EaseType.EaseOutBack));
		HOTween.From(nextButtonSprite, 0.2f, new TweenParms().Prop("scale", Vector3.zero).Ease(EaseType.EaseOutBack));
		HOTween.From(pageText, 0.2f, new TweenParms().Prop("scale", new Vector3(0.01f, 0.01f, 1f)).Ease(EaseType.EaseOutBack));
		harmonyBG.SetSprite("gui_action_harmony_bg_steven");
		harmonyFill.gameObject.SetActive(false);
		Populate(PlayerGameState.instance.activeInventory.consumablesSorted);
		if (openBackpackSounds.Count > 0)
		{
			GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + openBackpackSounds[UnityEngine.Random.Range(0, openBackpackSounds.Count)], GFAudioManager.SFX_GROUP, String.Empty);
		}

		_playerCharacter.battleChar.StopCurrentSequence();
		_playerCharacter.animator.Play("cbbp_intro");

		AfterEffectAnimation anim = _playerCharacter.animator.currentAnim;
		// The idle animation starts only after the intro has finished. Reset stops this coroutine
		// if the selector closes first.
		while (anim.isPlaying)
		{
			yield return null;
		}
		_playerCharacter.animator.Play("cbbp_idle");
	}
	
	// closes the backpack and animates the items away
	private IEnumerator HideItems()
	{
		if (itemSequence != null)
		{
			itemSequence.Kill();
			itemSequence = null;
		}

		previousButton.gameObject.SetActive(false);
		nextButton.gameObject.SetActive(false);
		pageText.gameObject.SetActive(false);	

		itemsButton.icon.SetSprite("gui_abilitybutton_steven_cbbp_closed");
		HOTween.To(itemsButton.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one).Prop("localPosition", new Vector3(0f, -10f, 0f), true).Ease(EaseType.EaseOutQuad));
		harmonyBG.SetSprite("gui_action_harmony_bg");
		harmonyFill.gameObject.SetActive(true);
		_playerCharacter.animator.Play("cbbp_outro");
		
		int len = _buttons.Count;
		for (int i = 0; i < len; i++)
		{
			_buttons[i].uiItem.enabled = false;
			// Item buttons collapse back into the backpack's angle and stay non-interactive until
			// the abilities are rebuilt.
			HOTween.To(_buttons[i].radialPosition, buttonOutTime, "angle", itemsButtonAngle);
		}
		
		yield return new WaitForSeconds(buttonOutTime);
		
		Populate(_playerCharacter.battleChar.abilities);
		if (ItemsClosed != null)
		{
			ItemsClosed();
		}
	}
	#endregion

	#region Button Pool
	// creates a new button or gets on out of the pool
	private ActionButton GetActionButton()
	{
		ActionButton actionButton = ObjectPool.instance.GetObjectByComponent<ActionButton>("ActionButton");
		actionButton.gameObject.SetActive(true);
		return actionButton;
	}
	
	// puts a button back into the pool for later use or away for good if the pool is full
	private void ReturnActionButton(ActionButton button)
	{
		if (button == null) return;

		// Pooled buttons come back in a neutral state, with no tweens, listeners, actions, scale
		// or angle, so their next use does not inherit any of that. The backpack handler is
		// removed separately because it was attached to uiItem directly.
		HOTween.Kill(button.transform);
		HOTween.Kill(button.radialPosition);
		button.uiItem.OnDown -= HandleViewItems;
		button.RemoveAllListeners();
		button.holdCancelsTap = true;
		button.uiItem.enabled = true;
		button.action = null;
		button.actions.Clear();
		button.Enable();
		button.transform.position = Vector3.zero;
		button.transform.localScale = Vector3.one;
		
		if (button.tweenItem != null)
		{
			button.tweenItem.enabled = true;
		}
		button.radialPosition.angle = 0f;
		button.gameObject.SetActive(true);
		button.icon.gameObject.SetActive(true);
		ObjectPool.PoolObject2(button.gameObject);
	}
	#endregion

	public PlayerCharacter playerCharacter
	{
		get { return _playerCharacter; }
	}

	public static bool ignoreStarCost
	{
		get { return _ignoreStarCost; }
		set 
		{
			if (value == _ignoreStarCost) return;
				_ignoreStarCost = value;
		}
	}
}

/*
 * Teaches item use through Steven as a chain of one-shot steps. Enter and PlaySequence mirror the
 * other scripted states: only Steven's cursor is kept, then it reappears with label 12 after a
 * one-second wait and the conversation. Selecting Steven locks deselecting, leaves only the items
 * button enabled and hooks its press. Opening the items list restricts buttons to "Star Fruit",
 * turns navigation off and points at the item's button. Once its description appears, the hint
 * becomes TAP_TO_USE. Each event handler unsubscribes itself on its first call, so every step
 * fires once.
 */
using UnityEngine;
using System;
using System.Collections;

public class Tutorial_UseItem_SelectingActionState_1 : SelectingActionState
{
	private Conversation _conversation;
	/// <summary>
	/// Used only to find the item button the hand points at when the items list opens.
	/// </summary>
	private string _itemName;
	
	private PlayerCharacter _steven;
	private TargetCursor _stevenCursor;
	/// <summary>
	/// Set when Steven is selected; HandleOnDown unhooks from it.
	/// </summary>
	private ActionButton _itemsButton;
	
	public Tutorial_UseItem_SelectingActionState_1(Conversation conversation, string itemName)
	{
		_conversation = conversation;
		_itemName = itemName;
	}
	
	public override void Enter(BattleController controller, params object[] args)
	{
		base.Enter(controller, args);
		
		PlayerActionSelector.isEnabled = false;
		
		_steven = _controller.GetPlayerCharacter(Character.Steven);
		
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(false);
		
		int i = cursors.Count - 1;
		
		while (i >= 0)
		{
			if (cursors[i].transform.parent.Equals(_steven.transform))
			{
				cursors[i].gameObject.SetActive(false);
				_stevenCursor = cursors[i];
			}
			else
			{
				cursors[i].isEnabled = true;
				ObjectPool.PoolObject2(cursors[i].gameObject, false);
				cursors.RemoveAt(i);
			}
			
			i--;
		}
		
		_controller.StartCoroutine(PlaySequence());
	}
	
	private IEnumerator PlaySequence()
	{
		yield return new WaitForSeconds(1f);
		yield return _controller.StartCoroutine(DialogueTree.Play(_conversation));
		
		_stevenCursor.gameObject.SetActive(true);
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_12", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(92, 30, 0), _steven.transform, TutorialHandDirection.Left, 1, "Tutorial");
		
		// Subscribed only after the conversation; HandleItemsOpened removes the subscription on
		// its first call.
		PlayerActionSelector.ItemsOpened += HandleItemsOpened;
		PlayerActionSelector.isEnabled = true;
	}
	
	protected override void OnCharacterSelected(PlayerCharacter character)
	{
		// Any other character closes the selector without being selected.
		if (character != _steven)
		{
			PlayerActionSelector.ForceClose();
			return;
		}
		
		base.OnCharacterSelected(character);
		
		// Stays false until OnActionSelectedHandler resets it.
		PlayerActionSelector.canDeselect = false;
		
		_itemsButton = PlayerActionSelector.GetItemsButton();
		// The press is hooked before the other buttons are disabled; HandleOnDown removes this
		// hook.
		_itemsButton.uiItem.OnDown += HandleOnDown;
		
		PlayerActionSelector.EnableAllButtons(false, new System.Collections.Generic.List<ActionButton>(new ActionButton[] {_itemsButton}), false);
		
		// Steven's battle character is skipped by reference; Exit turns the others back on.
		for (int i = 0, len = _controller.players.Count; i < len; i++)
		{
			if (_controller.players[i] == _steven.battleChar)
				continue;
			
			_controller.players[i].uiItemEnabled = false;
		}
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_12", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BACKPACK_1", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(65f, 0, 0), _itemsButton.transform, TutorialHandDirection.Left, 1, "Tutorial");
	}
	
	protected override void OnActionSelectedHandler(PlayerCharacter playerCharacter, IAction action)
	{
		// TAP_TO_USE is the last hint in the chain; it is removed together with the hand.
		GUILabelManager.instance.RemoveLabel(Language.Get("TAP_TO_USE", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		
		PlayerActionSelector.canDeselect = true;
		PlayerActionSelector.ForceClose();
		
		base.OnActionSelectedHandler(playerCharacter, action);
	}
	
	/// <summary>
	/// Runs on the first press of the items button: unhooks itself, turns off the button's UI item
	/// component and clears the backpack 1 hint.
	/// </summary>
	private void HandleOnDown()
	{
		_itemsButton.uiItem.OnDown -= HandleOnDown;
		_itemsButton.uiItem.enabled = false;
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BACKPACK_1", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
	}
	
	/// <summary>
	/// Runs once when the items list opens and arms the description step next.
	/// </summary>
	private void HandleItemsOpened()
	{
		PlayerActionSelector.ItemsOpened -= HandleItemsOpened;
		PlayerActionSelector.DescriptionDisplayed += HandleDescriptionDisplayed;
		
		PlayerActionSelector.EnableAllButtons(false, new System.Collections.Generic.List<string>(new string[] {"Star Fruit"}));
		// Navigation is turned off so the list stays on the page with the pointed-at item.
		PlayerActionSelector.EnableNavigation(false);
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BACKPACK_2", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(65f, 0, 0), PlayerActionSelector.GetActionButtonByName(_itemName).transform, TutorialHandDirection.Left, 1, "Tutorial");
	}
	
	/// <summary>
	/// Runs once when an item description is shown and swaps the backpack 2 hint for TAP_TO_USE.
	/// </summary>
	private void HandleDescriptionDisplayed(PlayerCharacter character, IAction action)
	{
		PlayerActionSelector.DescriptionDisplayed -= HandleDescriptionDisplayed;
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BACKPACK_2", "TUTORIALS"));
		GUILabelManager.instance.ShowLabel(Language.Get("TAP_TO_USE", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1, false);
	}
	
	/// <summary>
	/// Switches back on every player's UI item except Steven's, undoing OnCharacterSelected.
	/// </summary>
	public override void Exit()
	{
		base.Exit();
		
		for (int i = 0, len = _controller.players.Count; i < len; i++)
		{
			if (_controller.players[i] == _steven.battleChar)
				continue;
			
			_controller.players[i].uiItemEnabled = true;
		}
	}
}

/*
 * Forces the player to select one given character and then one named action. Enter pools every
 * target cursor except the one parented to that character, which it keeps hidden, and disables the
 * selector and end-turn button. After the next tutorial conversation, the kept cursor and selector
 * come back with label 6 pointing at the character. Choosing any other character force-closes the
 * selector. Choosing the right one swaps to label 3 pointing at the named action button. Only that
 * action is accepted, and the stored _ability is what gets passed on.
 */
using System;
using System.Collections;

using UnityEngine;

public class TutorialSelectingActionStateTwo : SelectingActionState
{
	/// <summary>
	/// The character the tutorial requires; Enter resolves it to its scene PlayerCharacter.
	/// </summary>
	protected Character _character;
	/// <summary>
	/// Compared against the selected action's actionName and used to find the button the hand
	/// points at.
	/// </summary>
	protected string _actionName;
	/// <summary>
	/// Handed to the base handler in place of whatever action object the selector reported.
	/// </summary>
	protected Ability _ability;
	
	/// <summary>
	/// Null until Enter runs; every later handler depends on it.
	/// </summary>
	protected PlayerCharacter playerCharacter;
	
	public TutorialSelectingActionStateTwo(Character character, string actionName, Ability ability)
	{
		_character = character;
		_actionName = actionName;
		_ability = ability;
	}
	
	public override void Enter(BattleController controller, params object[] args)
	{
		base.Enter(controller, args);
		
		playerCharacter = _controller.GetPlayerCharacter(_character);
		
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(false);
		
		PlayerActionSelector.isEnabled = false;
		
		// Walking from the end lets RemoveAt drop entries without skipping the one that shifts
		// into the freed index; each cursor must have a parent transform.
		int i = cursors.Count - 1;
		
		while (i >= 0)
		{
			if (!cursors[i].transform.parent.Equals(playerCharacter.transform))
			{
				cursors[i].isEnabled = true;
				ObjectPool.PoolObject2(cursors[i].gameObject, false);
				cursors.RemoveAt(i);
			}
			else
			{
				cursors[i].gameObject.SetActive(false);
			}
			
			i--;
		}
		
		_controller.StartCoroutine(ShowConversation());
	}
	
	protected IEnumerator ShowConversation()
	{
		yield return _controller.StartCoroutine(DialogueTree.Play(TutorialEncounterEvent.instance.NextConversation));
		// The selector stays off and the kept cursor stays hidden until the conversation ends.
		PlayerActionSelector.isEnabled = true;
		
		// After Enter's filtering the list holds only cursors under the chosen character.
		int len = cursors.Count;
		
		for (int i = 0; i < len; i++)
			cursors[i].gameObject.SetActive(true);
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_6", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(92f, 20, 0), playerCharacter.transform, TutorialHandDirection.Left, 1, "Tutorial");
	}
	
	protected override void OnCharacterSelected(PlayerCharacter character)
	{
		// Any other character closes the selector and returns before the base handler, so no
		// selection is made.
		if (character != playerCharacter)
		{
			PlayerActionSelector.ForceClose();
			
			return;
		}
		
		base.OnCharacterSelected(character);

		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_6", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(65f, 0, 0), PlayerActionSelector.GetActionButtonByName(_actionName).transform, TutorialHandDirection.Left, 1, "Tutorial");
	}
	
	protected override void OnActionSelectedHandler(PlayerCharacter playerCharacter, IAction action)
	{
		// Other actions are ignored and the label 3 hint stays up.
		if (!action.actionName.Equals(_actionName))
			return;
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		
		// Passes _ability, not the action argument, so the scripted ability is what the base state
		// acts on.
		base.OnActionSelectedHandler(playerCharacter, _ability);
	}
	
	protected override void OnDeselectHandler()
	{
		base.OnDeselectHandler();
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"));
		GUILabelManager.instance.RemoveHand();
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_6", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(92f, 30, 0), playerCharacter.transform, TutorialHandDirection.Left, 1, "Tutorial");
	}
	
	/// <summary>
	/// Either label 6 or label 3 may be up when the state ends, so both are removed.
	/// </summary>
	public override void Exit()
	{
		base.Exit();
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_6", "TUTORIALS"));
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
	}
}

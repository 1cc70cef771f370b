/*
 * Guides the player through a tutorial step that needs a specific character and a named action.
 * Enter keeps only that character's cursor, hidden, and disables the selector while a tutorial
 * conversation plays. ShowConversation then reveals the cursor, shows the guiding label and hand,
 * and enables the selector. The selection handlers reject other characters and actions; unlike in
 * TutorialSelectingActionState, the chosen action passes through unchanged.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutorialSelectingActionStateFour : SelectingActionState
{
	protected Character _character;
	protected string _actionName;
	protected PlayerCharacter playerCharacter;

	public TutorialSelectingActionStateFour (Character character, string actionName)
	{
		_character = character;
		_actionName = actionName;
	}
	
	override public void Enter (BattleController controller, params object[] args)
	{
		base.Enter (controller, args);
		
		playerCharacter = _controller.GetPlayerCharacter(_character);
		
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(false);
		
		// Iterating backwards keeps RemoveAt from skipping entries. Other characters' cursors are
		// pooled, and the tutorial character's cursor is hidden until the dialogue ends.
		for (int i = cursors.Count - 1; i >= 0; i--) {
			if (cursors[i].transform.parent != playerCharacter.transform) {
				cursors[i].isEnabled = true;
				ObjectPool.PoolObject2(cursors[i].gameObject, false);
				cursors.RemoveAt(i);
			} else {
				cursors[i].gameObject.SetActive(false);
			}
		}

		// The selector stays off during the dialogue, so no input is taken before it ends.
		PlayerActionSelector.isEnabled = false;

		_controller.StartCoroutine(ShowConversation());
	}

	protected IEnumerator ShowConversation() {
		yield return _controller.StartCoroutine(DialogueTree.Play(TutorialEncounterEvent.instance.NextConversation));

		int len = cursors.Count;
		for (int i = 0; i < len; i++) {
			cursors[i].gameObject.SetActive(true);
		}

		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_12", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0.0f, 10.0f, 0.0f), -1.0f, false, "UI", "GUI");
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(92.0f, 20.0f, 0.0f), playerCharacter.transform, TutorialHandDirection.Left, 1.0f, "Tutorial");
		
		// Enabled last, after the guide is shown, so that input starts with the prompts already in
		// place.
		PlayerActionSelector.isEnabled = true;
	}
	
	override protected void OnCharacterSelected (PlayerCharacter character)
	{
		// Choosing a different character closes the selector and leaves the TUTORIAL_BATTLE_12
		// prompt in place.
		if (character != playerCharacter) {
			PlayerActionSelector.ForceClose();
			return;
		}

		base.OnCharacterSelected (character);

		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_12", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0.0f, 10.0f, 0.0f), -1.0f, false, "UI", "GUI");
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(65f, 0.0f, 0.0f), PlayerActionSelector.GetActionButtonByName(_actionName).transform, TutorialHandDirection.Left, 1.0f, "Tutorial");
	}
	
	override protected void OnActionSelectedHandler (PlayerCharacter playerCharacter, IAction action)
	{
		if (!action.actionName.Equals(_actionName)) {
			return;
		}
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		base.OnActionSelectedHandler (playerCharacter, action); // Explicitly use the passed in action

	}
	
	override protected void OnDeselectHandler ()
	{
		// Closing the selector swaps the action prompt back to the character prompt and points the
		// hand at the character again.
		base.OnDeselectHandler ();
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"));
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_12", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0.0f, 10.0f, 0.0f), -1.0f, false, "UI", "GUI");
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(92.0f, 20.0f, 0.0f), playerCharacter.transform, TutorialHandDirection.Left, 1.0f, "Tutorial");
	}
	
	override public void Exit ()
	{
		base.Exit ();
		
		// Both prompts are cleared, because the state can end with either one shown.
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_12", "TUTORIALS"));
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
	}
}

/*
 * Narrows action selection to one scripted tutorial step. Only the given character may be chosen,
 * and only the action with the given name is accepted. The ability passed to the constructor is
 * used in place of that action. Labels and a pointing hand guide the player from the character to
 * the action button, and back again when the selector closes.
 */
using System;
using UnityEngine;

public class TutorialSelectingActionState : SelectingActionState
{
	protected Character _character;
	protected string _actionName;
	protected Ability _ability;
	protected PlayerCharacter playerCharacter;

	public TutorialSelectingActionState (Character character, string actionName, Ability ability)
	{
		_character = character;
		_actionName = actionName;
		_ability = ability;
	}
	
	override public void Enter (BattleController controller, params object[] args)
	{
		base.Enter (controller, args);

		playerCharacter = _controller.GetPlayerCharacter(_character);
		
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(false);
		
		// Runs backwards so that RemoveAt does not shift entries still to be checked. Only the
		// tutorial character's cursor is kept.
		for (int i = cursors.Count - 1; i >= 0; i--) {
			if (cursors[i].transform.parent != playerCharacter.transform) {
				cursors[i].isEnabled = true;
				ObjectPool.PoolObject2(cursors[i].gameObject, false);
				cursors.RemoveAt(i);
			}
		}

		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_2", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0.0f, 10.0f, 0.0f), -1.0f, false, "UI", "GUI");
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(92.0f, 30.0f, 0.0f), playerCharacter.transform, TutorialHandDirection.Left, 1.0f, "Tutorial");
	}

	override protected void OnCharacterSelected (PlayerCharacter character)
	{
		// Choosing any other character closes the selector at once.
		if (character != playerCharacter) {
			PlayerActionSelector.ForceClose();
			return;
		}

		base.OnCharacterSelected (character);

		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_2", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0.0f, 10.0f, 0.0f), -1.0f, false, "UI", "GUI");
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(65f, 0.0f, 0.0f), PlayerActionSelector.GetActionButtonByName(_actionName).transform, TutorialHandDirection.Left, 1.0f, "Tutorial");
	}

	override protected void OnActionSelectedHandler (PlayerCharacter playerCharacter, IAction action)
	{
		// Other actions are ignored, which leaves the guide on screen.
		if (!action.actionName.Equals(_actionName)) {
			return;
		}

		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		// The base handler receives the constructor's ability, so the star cost and effect checked
		// there are that ability's.
		base.OnActionSelectedHandler (playerCharacter, _ability); // Explicitly use the passed in action
	}

	override protected void OnDeselectHandler ()
	{
		base.OnDeselectHandler ();
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"));
		GUILabelManager.instance.RemoveHand();
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_2", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0.0f, 10.0f, 0.0f), -1.0f, false, "UI", "GUI");
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(92.0f, 30.0f, 0.0f), playerCharacter.transform, TutorialHandDirection.Left, 1.0f, "Tutorial");
	}

	override public void Exit ()
	{
		// Both labels are removed, because either one may be showing when the state ends.
		base.Exit ();
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_2", "TUTORIALS"));
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_3", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
	}
}

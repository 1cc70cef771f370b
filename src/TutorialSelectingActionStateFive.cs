/*
 * Holds back the player's first choice until a tutorial conversation finishes. After the base
 * Enter sets them up, the cursors, the selector and the end turn button are hidden or disabled.
 * ShowConversation restores them once the dialogue ends.
 */
using UnityEngine;
using System.Collections;

public class TutorialSelectingActionStateFive : SelectingActionState
{
	public TutorialSelectingActionStateFive ()
	{
	}

	override public void Enter (BattleController controller, params object[] args)
	{
		base.Enter (controller, args);
		
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(false);
		
		int len = cursors.Count;
		for (int i = 0; i < len; i++) {
			cursors[i].gameObject.SetActive(false);
		}

		PlayerActionSelector.isEnabled = false;

		_controller.StartCoroutine(ShowConversation());
	}

	protected IEnumerator ShowConversation() {
		yield return _controller.StartCoroutine(DialogueTree.Play(TutorialEncounterEvent.instance.NextConversation));

		int len = cursors.Count;
		for (int i = 0; i < len; i++) {
			cursors[i].gameObject.SetActive(true);
		}

		PlayerActionSelector.isEnabled = true;
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(true);

		// This runs only after the dialogue, once the selector is usable again.
		_controller.SetDefaultState(BattleState.SelectingAction);
	}
}

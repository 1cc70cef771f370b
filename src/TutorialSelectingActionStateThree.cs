/*
 * Runs a tutorial turn in which the player cannot choose actions and is walked through two
 * prompts. Enter hides the end-turn button, returns every target cursor to the pool, turns the
 * action selector off and starts ShowConversation. That coroutine plays the next tutorial
 * conversation and fades in a half-black screen overlay. It then shows label 9 until any left
 * click, and finally brings back the end-turn button with label 10 pointing at it. Pressing end
 * turn hides the button and fades the overlay out, and the base end-turn logic runs only when that
 * fade completes.
 */
using System.Collections;

using UnityEngine;

using Holoville.HOTween;

public class TutorialSelectingActionStateThree : SelectingActionState
{
	public TutorialSelectingActionStateThree()
	{
	}

	public override void Enter(BattleController controller, params object[] args)
	{
		base.Enter(controller, args);
		
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(false);
		
		// Each cursor gets isEnabled set back to true before it returns to the pool; the list is
		// cleared afterwards rather than per entry.
		int i = cursors.Count - 1;
		
		while (i >= 0)
		{
			cursors[i].isEnabled = true;
			ObjectPool.PoolObject2(cursors[i].gameObject, false);
			i--;
		}
		
		cursors.Clear();
		
		PlayerActionSelector.isEnabled = false;
		
		_controller.StartCoroutine(ShowConversation());
	}
	
	private IEnumerator ShowConversation()
	{
		// Nothing else in the sequence starts until the dialogue coroutine has finished.
		yield return _controller.StartCoroutine(DialogueTree.Play(TutorialEncounterEvent.instance.NextConversation));
		
		GameCamera.instance.screenFlasher.sprite.color = new Color(0, 0, 0, 0.5f);
		GameCamera.instance.screenFlasher.sprite.gameObject.SetActive(true);
		
		// From animates from Color.clear to the colour set above, so over 0.5 s the overlay goes
		// from transparent to 50% black.
		Tweener tween = HOTween.From(GameCamera.instance.screenFlasher.sprite, 0.5f, new TweenParms().Prop("color", Color.clear).Ease(EaseType.Linear));
		yield return _controller.StartCoroutine(tween.WaitForCompletion()); 
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_9", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowHand(TutorialHandType.Point, new Vector3(36f, -75f, 0), GUICamera.instance.battleGUI.stevenGUI.transform, TutorialHandDirection.Up);
		
		// Yielding before the check makes the test run once per frame; a left-button press
		// anywhere dismisses label 9 and the hand.
		while (true)
		{
			yield return null;
			
			if (Input.GetMouseButtonDown(0))
			{
				GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_9", "TUTORIALS"));
				GUILabelManager.instance.RemoveHand();
				break;
			}
		}
		
		// The end-turn button only reappears here, so the turn cannot end until label 9 has been
		// dismissed.
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(true);
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_10", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowHand(TutorialHandType.Tap, new Vector3(10f, 37f, 0), GUICamera.instance.battleGUI.endTurnButton.transform, TutorialHandDirection.Left);
	}
	
	protected override void OnEndTurnHandler()
	{
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(false);
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_10", "TUTORIALS"));
		GUILabelManager.instance.RemoveHand();
		
		// The base end-turn handler is deferred to the tween's OnComplete callback so the overlay
		// finishes fading first.
		HOTween.To(GameCamera.instance.screenFlasher.sprite, 0.5f, new TweenParms().Prop("color", Color.clear).Ease(EaseType.Linear).OnComplete(ActuallyEndTurn));
	}
	
	/// <summary>
	/// Runs when the fade-out tween completes: hides the overlay object, then performs the normal
	/// end turn.
	/// </summary>
	protected void ActuallyEndTurn()
	{
		GameCamera.instance.screenFlasher.sprite.gameObject.SetActive(false);	
		base.OnEndTurnHandler();
	}
}

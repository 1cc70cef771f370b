/*
 * Forces Garnet to use the "Shield Breaker" action. Enter disables the selector and end-turn
 * button and pools every cursor except Garnet's, which it hides and keeps. PlaySequence waits one
 * second and plays the conversation, then shows that cursor with label 2 before enabling the
 * selector. Picking another character force-closes the selector. Picking Garnet blocks
 * deselecting, restricts the buttons to Shield Breaker, and turns off the other players' UI items
 * until Exit. Choosing the action clears the hint, restores deselecting and closes the selector
 * before the base handler.
 */
using UnityEngine;
using System;
using System.Collections;

public class Tutorial_ShieldBreaker_SelectingActionState_1 : SelectingActionState
{
	private Conversation _conversation;
	
	private PlayerCharacter _garnet;
	/// <summary>
	/// Set in Enter; Garnet must have a cursor then, because PlaySequence reactivates it
	/// unconditionally.
	/// </summary>
	private TargetCursor _garnetCursor;
	
	public Tutorial_ShieldBreaker_SelectingActionState_1(Conversation conversation)
	{
		_conversation = conversation;
	}
	
	public override void Enter(BattleController controller, params object[] args)
	{
		base.Enter(controller, args);
		
		PlayerActionSelector.isEnabled = false;
		
		_garnet = _controller.GetPlayerCharacter(Character.Garnet);
		
		GUICamera.instance.battleGUI.endTurnButton.gameObject.SetActive(false);
		
		int i = cursors.Count - 1;
		
		// Backward walk so RemoveAt does not skip entries; Garnet's cursor is hidden instead of
		// removed.
		while (i >= 0)
		{
			if (cursors[i].transform.parent.Equals(_garnet.transform))
			{
				cursors[i].gameObject.SetActive(false);
				_garnetCursor = cursors[i];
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
		
		_garnetCursor.gameObject.SetActive(true);
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_2", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(92, 30, 0), _garnet.transform, TutorialHandDirection.Left, 1, "Tutorial");
		
		// Enabled last, after the hint is already on screen.
		PlayerActionSelector.isEnabled = true;
	}
	
	protected override void OnCharacterSelected(PlayerCharacter character)
	{
		if (character != _garnet)
		{
			PlayerActionSelector.ForceClose();
			return;
		}
		
		base.OnCharacterSelected(character);

		// Stays false until OnActionSelectedHandler resets it.
		PlayerActionSelector.canDeselect = false;
		// Passes false with a name list holding only "Shield Breaker".
		PlayerActionSelector.EnableAllButtons(false, new System.Collections.Generic.List<string>(new string[] {"Shield Breaker"}));
		
		// Garnet's battle character is skipped by reference comparison; Exit reverses this loop.
		for (int i = 0, len = _controller.players.Count; i < len; i++)
		{
			if (_controller.players[i] == _garnet.battleChar)
				continue;
			
			_controller.players[i].uiItemEnabled = false;
		}
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_2", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_SHIELDBREAKER", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(65f, 0, 0), PlayerActionSelector.GetActionButtonByName("Shield Breaker").transform, TutorialHandDirection.Left, 1, "Tutorial");
	}
	
	protected override void OnActionSelectedHandler(PlayerCharacter playerCharacter, IAction action)
	{
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_SHIELDBREAKER", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		
		// Deselecting is restored and the selector closed before the base handler runs.
		PlayerActionSelector.canDeselect = true;
		PlayerActionSelector.ForceClose();
		
		base.OnActionSelectedHandler(playerCharacter, action);
	}
	
	public override void Exit()
	{
		base.Exit();
		
		// Mirrors the loop in OnCharacterSelected, switching the other players' UI items back on.
		for (int i = 0, len = _controller.players.Count; i < len; i++)
		{
			if (_controller.players[i] == _garnet.battleChar)
				continue;
			
			_controller.players[i].uiItemEnabled = true;
		}
	}
}

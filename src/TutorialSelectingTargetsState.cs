/*
 * Limits target selection to one given character. Enter pools every cursor not parented to that
 * character and points label 15 and a hand at it. Cancelling the target is disabled. Taps on any
 * other character are ignored, and a tap on the right one clears the hint before the base handler
 * runs.
 */
using System;

using UnityEngine;

public class TutorialSelectingTargetsState : SelectingTargetsState
{
	protected Character _character;
	protected PlayerCharacter playerCharacter;
	
	public TutorialSelectingTargetsState(Character character)
	{
		_character = character;
	}
	
	public override void Enter(BattleController controller, params object[] args)
	{
		base.Enter(controller, args);
		
		playerCharacter = _controller.GetPlayerCharacter(_character);
		
		int i = cursors.Count - 1;
		
		while (i >= 0)
		{
			if (!cursors[i].transform.parent.Equals(playerCharacter.transform))
			{
				cursors[i].isEnabled = true;
				ObjectPool.PoolObject2(cursors[i].gameObject, false);
				cursors.RemoveAt(i);
			}
			
			i--;
		}
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_15", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, new Vector3(92, 30, 0), playerCharacter.transform, TutorialHandDirection.Left, 1, "Tutorial");
	}
	
	/// <summary>
	/// Left empty, so the base deselect behaviour never runs in this state.
	/// </summary>
	protected override void OnDeselectTargetHandler() { }
	
	protected override void OnTargetEnemyHandler(tk2dUIItem obj)
	{
		// GetComponentInParent finds the PlayerCharacter on the tapped item or one of its
		// ancestors, and its character is compared with the required one.
		if (obj.GetComponentInParent<PlayerCharacter>().character != _character)
			return;
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_15", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		base.OnTargetEnemyHandler(obj);
	}
}

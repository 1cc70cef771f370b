/*
 * Adds a hint to target selection: label 4 and a tap hand anchored to the first enemy. Cancelling
 * the target is disabled. Exit clears the hint before the base Exit.
 */
using UnityEngine;

public class Tutorial_ShieldBreaker_SelectingTargetsState_1 : SelectingTargetsState
{
	public Tutorial_ShieldBreaker_SelectingTargetsState_1()
	{
		
	}
	
	public override void Enter(BattleController controller, params object[] args)
	{
		base.Enter(controller, args);
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_4", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		// Requires at least one enemy.
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Tap, new Vector3(-7f, 57f, 0), controller.enemies[0].transform, TutorialHandDirection.Right, 1, "Tutorial");
	}
	
	/// <summary>
	/// Empty, so the base deselect behaviour never runs here.
	/// </summary>
	protected override void OnDeselectTargetHandler() {}
	
	public override void Exit()
	{
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_4", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
		
		base.Exit();
	}
}

/*
 * Adds a tutorial hint to ordinary target selection. Label 4 and a pointing hand appear after the
 * base Enter. The hand is placed at the GUI camera's position with z set to 0 and no parent
 * transform. Exit removes both after the base Exit.
 */
using UnityEngine;

public class TutorialSelectingTargetsStateOne : SelectingTargetsState
{
	public TutorialSelectingTargetsStateOne()
	{
		
	}
	
	public override void Enter(BattleController controller, params object[] args)
	{
		base.Enter(controller, args);
		
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_4", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		
		Vector3 pos = GUICamera.instance.transform.position;
		pos.z = 0;
		
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Point, pos, null, TutorialHandDirection.Right, 1, "Tutorial");
	}
	
	public override void Exit()
	{
		base.Exit();
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_4", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();
	}
}

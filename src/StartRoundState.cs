/*
 * Starts a new battle round. It grants the round's stars, clears the item, party and turn flags,
 * and plays the attack or defend banner. It then passes control to whichever side moves first.
 */
using UnityEngine;

public class StartRoundState : IBattleState
{
	public StartRoundState ()
	{
	}

	#region IBattleState implementation

	virtual public void Enter (BattleController controller, params object[] args)
	{
		controller.AddStars(controller.starsPerRound);
		controller.itemUsed = false;
		for (int i = 0; i < controller.party.Count; i++) {
			controller.party[i].SetAsUsed(false);
		}
		controller.playerTurnComplete = false;
		controller.enemyTurnComplete = false;

		string playerFileName = "AttackText";
		string enemyFileName = "DefendText";
		// Non-English languages use the localized banner animations. When enemyFirst is set the
		// defend banner plays, otherwise the attack banner.
		if (Language.CurrentLanguage() != LanguageCode.EN) {
			playerFileName = "AttackText_Localized";
		}
		if (Language.CurrentLanguage() != LanguageCode.EN) {
			enemyFileName = "DefendText_Localized";
		}

		AEAnimationTk2dNew battleAttackText = ObjectPool.instance.GetObjectByComponent<AEAnimationTk2dNew>(controller.enemyFirst ? enemyFileName : playerFileName, false);
		battleAttackText.transform.parent = GUICamera.instance.anchorUpperCenter;
		battleAttackText.transform.localPosition = new Vector3(0.0f, -200.0f, -125.0f);
		// With the enemy on the west side the banner plays in reverse, starting at 0.9 instead of
		// 0.
		battleAttackText.PlayBackwards = (controller.encounter.enemySide == Direction.West);
		battleAttackText.gameObject.SetActive (true);
		battleAttackText.GoToAndPlay(battleAttackText.PlayBackwards ? 0.9f : 0.0f);

		// No arguments are passed, so SelectingActionState.Enter treats this as a fresh player
		// turn.
		controller.ChangeState(controller.enemyFirst ? BattleState.WaitingForEnemyTurn : BattleState.SelectingAction);
	}

	virtual public void Exit ()
	{
	}
	#endregion

	public BattleState type {
		get {
			return BattleState.StartRound;
		}
	}
}

/*
 * Ends the battle when the first IndigoBossBody in the controller's enemy list is dead. Init must
 * find one before IsBattleComplete is called.
 */
using UnityEngine;

public class IndigoBossConditions : EndBattleConditions {

	IndigoBossBody _indigoBossBody;

	public override void Init(BattleController battleController) {
		base.Init(battleController);
		_indigoBossBody = _battleController.enemies.Find(obj => obj is IndigoBossBody) as IndigoBossBody;
	}
	
	public override bool IsBattleComplete () {
		return _indigoBossBody.stats.isDead;
	}
}

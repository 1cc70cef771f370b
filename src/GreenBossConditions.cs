/*
 * Ends the battle when the enemy found by the name "Green Boss" is dead. Init must run before
 * IsBattleComplete, and that lookup must give a GreenBossBC.
 */
using UnityEngine;

public class GreenBossConditions : EndBattleConditions  {
	
	GreenBossBC _greenBoss;
	
	public override void Init(BattleController battleController) {
		base.Init(battleController);
		_greenBoss = _battleController.FindEnemyByName("Green Boss") as GreenBossBC;
	}
	
	public override bool IsBattleComplete () {
		return _greenBoss.stats.isDead;
	}
}

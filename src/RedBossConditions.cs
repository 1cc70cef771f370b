/*
 * The battle completes once the shared RedBossEvent instance reports done.
 */
using UnityEngine;

public class RedBossConditions : EndBattleConditions {
	
	public override bool IsBattleComplete () {
		return RedBossEvent.instance.done;
	}
}

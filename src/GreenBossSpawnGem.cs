/*
 * Starts the base action effect's Play as a separate coroutine and then finishes at once. Init and
 * Reset add nothing beyond the base.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GreenBossSpawnGem : ActionEffect {
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
	}
	
	
	public override IEnumerator Play()
	{
		StartCoroutine(PlayBase());
		yield break;
	}
	protected override void Reset()
	{
		
		base.Reset();
		
	}
	IEnumerator PlayBase() {
		return base.Play();
	}
}

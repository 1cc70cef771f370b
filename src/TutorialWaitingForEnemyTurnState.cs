/*
 * Replaces the enemy turn with one scripted attack. After the controller's start delay, the first
 * enemy uses the given ability on Pearl's battle character. The effect is played, the targets are
 * cleared, and after a 0.5 s pause the battle-complete check runs with EndRound.
 */
using UnityEngine;
using System.Collections;

public class TutorialWaitingForEnemyTurnState : WaitingForEnemyTurnState
{
	protected Ability _ability;
	
	public TutorialWaitingForEnemyTurnState(Ability ability)
	{
		_ability = ability;
	}
	
	protected override IEnumerator PerformEnemyAttacks()
	{
		yield return new WaitForSeconds(_controller.enemyTurnStartDelay);
		
		// Requires at least one enemy in the list.
		BattleCharacter enemy = _controller.enemies[0];
		
		// The enemy's own ability list only decides whether an attack happens; the ability used is
		// always _ability.
		if (enemy.abilities.Count > 0)
		{
			AIResult result = new AIResult(_ability, new System.Collections.Generic.List<BattleCharacter>(new BattleCharacter[] {_controller.GetPlayerCharacter(Character.Pearl).battleChar}));
			
			ActionEffect effect = ObjectPool.instance.GetObjectForType(result.action.effect.name, false).GetComponent<ActionEffect>();
			targets = result.targets;
			effect.Init(enemy, targets, _controller, result.action);
			yield return _controller.StartCoroutine(PlayEnemyActionEffect(effect));
			
			targets.Clear();
			
			yield return new WaitForSeconds(0.5f);
		}
		
		_controller.CheckForBattleComplete(BattleState.EndRound);
	}
}

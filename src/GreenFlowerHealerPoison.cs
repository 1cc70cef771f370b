/*
 * Poisons one target. At addEffectFrame of the caster's attack clip, a pooled poison effect is
 * placed on the target, drawn one order above it and looped, and a Poison status lasting numTurns
 * turns is added. Play waits for the caster's clip to end and then returns the effect to the pool
 * itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GreenFlowerHealerPoison : ActionEffect {
	public int addEffectFrame = 10;
	public int numTurns = 3;

	protected BattleCharacter _target;
	protected Transform effect;
	protected AEAnimationControllerTk2dNew effectAnimator;
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		_target = _targets[0];
		effect = ObjectPool.instance.GetObjectForType("Green_FlowerPoisonFX", false, Vector3.zero, true).transform;
		effectAnimator = effect.GetComponentInChildren<AEAnimationControllerTk2dNew>();
	}
	
	public override IEnumerator Play()
	{
		_caster.animator.Play("attack");
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.currentFrame < addEffectFrame) yield return null;
		
		effect.position = _target.center;
		effectAnimator.sortingOrder = _target.sortable.sortingOrder + 1;
		effectAnimator.PlayFromFrame("idle", 0, true);
		
		effect.gameObject.SetActive(true);
		_target.AddStatusEffect(typeof(Poison), numTurns, string.Empty);
		
		while (anim.isPlaying) {
			yield return null;
		}
		ObjectPool.PoolObject2(effect.gameObject, false);
	}
}

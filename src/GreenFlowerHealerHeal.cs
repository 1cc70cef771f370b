/*
 * Heals one target. The caster plays its attack clip, and at addEffectFrame a pooled heal effect
 * is placed on the target, drawn one sorting order above it and started. The heal is applied when
 * the effect reaches healFrame. The base Play runs alongside as its own coroutine, and this Play
 * ends when the effect animation stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GreenFlowerHealerHeal : ActionEffect {
	public AudioClip healSound;
	public int healAmount = 10;
	public int addEffectFrame = 10;
	public int healFrame = 5;
	
	private BattleCharacter _target;
	private Transform effect;
	private ParticleSorter effectParticles;
	private AEAnimationTk2dNew effectAnimation;
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		_target = _targets[0];
		effect = ObjectPool.instance.GetObjectForType("Green_FlowerHealFX", false, Vector3.zero, true).transform;
		
		effectParticles = effect.GetComponentInChildren<ParticleSorter>();
		effectAnimation = effect.GetComponentInChildren<AEAnimationTk2dNew>();
		
		// The effect stays hidden until Play positions and starts it.
		effect.gameObject.SetActive(false);
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(PlayBase());
		_caster.animator.Play("attack");
		GFAudioManager.instance.PlayClip(healSound);
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.currentFrame < addEffectFrame) yield return null;
		
		effect.position = _target.center;
		effectAnimation.SortingOrder = _target.animator.sortingOrder + 1;
		effectParticles.sortingOrder = _target.animator.sortingOrder + 1;
		effect.gameObject.SetActive(true);
		effectAnimation.GoToAndPlay(0);
		while (effectAnimation.currentFrame < healFrame) yield return null;
		
		_target.Heal(healAmount);
		
		while (effectAnimation.isPlaying) {
			yield return null;
		}
	}
	IEnumerator PlayBase() {
		return base.Play();
	}
}

/*
 * Plays the caster's buff animation and sound. Once the animation reaches castFrame, it rolls
 * poisonChance a single time and on success adds a Burn status for numTurns turns to the first
 * target only, then waits for the animation to end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OrangeDragonflyPoison : ActionEffect
{
	public int castFrame = 28;
	public float poisonChance = 1f;
	public int numTurns = 3;

	public AudioClip attackSound;
	public float attackSoundDelay;

	private BattleCharacter _target;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		// Only the first target is kept, so the targets list must hold at least one entry.
		_target = _targets[0];
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		_caster.animator.Play("buff");
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
		
		while (anim.currentFrame < castFrame)
		{
			yield return null;
		}
		
		// Random.value lies in [0,1], so the default chance of 1 always succeeds.
		if (Random.value <= poisonChance)
		{
			_target.AddStatusEffect(typeof(Burn), numTurns);
		}
		
		while(anim.isPlaying)
		{
			yield return null;
		}
	}
}

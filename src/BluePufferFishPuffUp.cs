/*
 * Puffs up the blue puffer fish: it sets the PuffedUp state, plays "puff_intro" with its sound,
 * and returns when that clip stops, leaving BluePufferFishAttack to restore the Default state.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BluePufferFishPuffUp : ActionEffect {
	// Unity Editor
	public AudioClip puffSound;
	public float puffSoundDelay = 0f;
	
	// Public
	
	// Private
	private BluePufferFishBC bluePufferFish;
	
	
	// Lifecycle //////////////////////////////////////////////////////////////
	
	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action) {
		base.Init(caster, targets, battleController, action);
		
		bluePufferFish = _caster as BluePufferFishBC;
	}
	
	public override IEnumerator Play() {
		// The base Play is started as its own coroutine and not awaited, so it runs alongside the
		// clip.
		StartCoroutine(base.Play());
		bluePufferFish.SetState(BluePufferFishState.PuffedUp);
		
		_caster.animator.Play("puff_intro");
		GFAudioManager.instance.PlayClip(puffSound, 1f, false, puffSoundDelay);

		AEAnimationTk2d anim = _caster.animator.currentAnim;
		// Uses the clip captured right after Play("puff_intro"), so Play ends when that intro
		// stops.
		while (anim.isPlaying) {
			yield return null;
		}
	}
		
	// Protected methods
	protected override void Reset() {
		base.Reset();
	}
}

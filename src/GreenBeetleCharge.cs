/*
 * Puts the GreenBeetle caster into its Charging state and plays the charge intro, then the charge
 * loop, finishing 0.25 s after the intro. The caster must be a GreenBeetle.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class GreenBeetleCharge : ActionEffect
{
	public AudioClip chargeSound;

	GreenBeetle _greenBeetle;

	public override void Init (BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init (caster, targets, battleController, action);
		_greenBeetle = _caster as GreenBeetle;
	}
	
	public override IEnumerator Play ()
	{
		StartCoroutine(base.Play());

		_greenBeetle.SetState (GreenBeetleState.Charging);
		_caster.animator.Play ("charge_intro");
		_caster.animator.AddToQueue ("charge_loop");

		GFAudioManager.instance.PlayClip (chargeSound);
		
		// This handle is the intro clip, so the wait ends when the intro ends while the charge
		// loop carries on.
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		
		while (anim.isPlaying) {
			yield return null;
		}

		yield return new WaitForSeconds (0.25f);
	}
}

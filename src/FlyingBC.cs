/*
 * Battle character that can fly. SetIsFlying swaps the idle, hit and death clip names between the
 * flying and ground sets and refreshes the idle animation. PlayFlyUp runs a sequence that sets
 * flying, plays the fly clip and waits for it to finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class FlyingBC : BattleCharacter 
{
	void Start()
	{
		UpdateIdleState();
	}

	public void SetIsFlying(bool newIsFlying, bool force = false)
	{	
		// force re-applies the clips even when the flag already matches, which Reset uses to
		// restore the ground set whatever the current flag.
		if(!force && newIsFlying == properties.isFlying)
			return;

		properties.isFlying = newIsFlying;
	
		if(properties.isFlying)
		{
			animations.idleBattle = "idle_flying";
			animations.idleBattleParalyzed = "idle_flying";
			animations.idleHurt = "idle_flying";
			animations.hit = "hit_flying";
			animations.hitParalyzed = "hit_flying";
			animations.death = "death_flying";
		}
		else
		{
			animations.idleBattle = "idle_battle";
			animations.idleBattleParalyzed = "idle_battle";
			animations.idleHurt = "idle_hurt";
			animations.hit = "hit";
			animations.hitParalyzed = "hit";
			animations.death = "death";
		}

		UpdateIdleState();
	}

	public void PlayFlyUp()
	{
		if(ignoreSequences)
			return;
		
		StopCurrentSequence();
		curSequence = PlayFlyUpSequence();
		finishSequence = FinishFlyUp;
		BattleController.instance.StartCoroutine(curSequence);
	}
	
	protected IEnumerator PlayFlyUpSequence()
	{
		SetIsFlying(true);
		animator.Play("fly");
		
		// Waits on the fly clip captured here, then ends the sequence.
		AEAnimationTk2d anim = animator.currentAnim;
		
		while(anim.isPlaying)
		{
			yield return null;
		}
		
		StopCurrentSequence();
	}
	
	protected void FinishFlyUp()
	{
	}

	public override void Reset ()
	{
		base.Reset();

		if(Application.isPlaying)
		{	
			SetIsFlying(false, true);
			animator.PlayDefault();
		}
	}
}

/*
 * Battle character that can burrow. SetIsUnderground swaps the idle clip names and disables or
 * enables the hit target colliders. The bury, popup and knock-up sequences each set that state
 * first, play one clip, wait for it to stop and then end the sequence. Reset brings the character
 * to the surface only while the application is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class BuriedBC : BattleCharacter 
{
	public List<Collider2D> hitTargetColliders;

	void Start()
	{
		UpdateIdleState();
	}

	public void SetIsUnderground(bool newIsUnderground)
	{	
		// Returning on no change keeps repeated calls from re-running the collider loops and
		// UpdateIdleState.
		if(newIsUnderground == properties.isUnderground)
			return;

		properties.isUnderground = newIsUnderground;

		if(properties.isUnderground)
		{
			animations.idleBattle = "idle_battle_buried";
			animations.idleBattleParalyzed = "idle_battle_buried";
			animations.idleHurt = "idle_battle_buried";

			foreach(Collider2D col in hitTargetColliders)
			{
				col.enabled = false;
			}
		}
		else
		{
			animations.idleBattle = "idle_battle";
			animations.idleBattleParalyzed = "idle_battle";
			animations.idleHurt = "idle_hurt";

			foreach(Collider2D col in hitTargetColliders)
			{
				col.enabled = true;
			}
		}

		UpdateIdleState();
	}

	public void PlayBury()
	{
		// Each Play method follows one pattern: skip when ignoreSequences is set, stop the running
		// sequence, store the new coroutine and its finish callback, then run it on
		// BattleController's instance.
		if(ignoreSequences)
			return;

		StopCurrentSequence();
		curSequence = PlayBurySequence();
		finishSequence = FinishBury;
		BattleController.instance.StartCoroutine(curSequence);
	}

	private IEnumerator PlayBurySequence()
	{
		SetIsUnderground(true);
		animator.Play("bury");

		// The clip is captured right after Play, so the loop waits on this clip even if
		// currentAnim changes meanwhile.
		AEAnimationTk2d anim = animator.currentAnim;

		while(anim.isPlaying)
		{
			yield return null;
		}

		StopCurrentSequence();
	}

	private void FinishBury()
	{

	}

	public void PlayPopup()
	{
		if(ignoreSequences)
			return;

		StopCurrentSequence();
		curSequence = PlayPopupSequence();
		finishSequence = FinishPopup;
		BattleController.instance.StartCoroutine(curSequence);
	}

	private IEnumerator PlayPopupSequence()
	{
		SetIsUnderground(false);
		animator.Play("popup");
		
		AEAnimationTk2d anim = animator.currentAnim;
		
		while(anim.isPlaying)
		{
			yield return null;
		}
		
		StopCurrentSequence();
	}
	
	private void FinishPopup()
	{
	}

	public void PlayKnockUp()
	{
		if(ignoreSequences)
			return;

		StopCurrentSequence();
		curSequence = PlayKnockUpSequence();
		finishSequence = FinishKnockUp;
		BattleController.instance.StartCoroutine(curSequence);
	}
	
	private IEnumerator PlayKnockUpSequence()
	{
		SetIsUnderground(false);
		animator.Play("hit_buried");
		
		AEAnimationTk2d anim = animator.currentAnim;
		
		while(anim.isPlaying)
		{
			yield return null;
		}
		
		StopCurrentSequence();
	}
	
	private void FinishKnockUp()
	{
	}

	public override void Reset ()
	{
		base.Reset();

		// Outside play mode only the base reset runs.
		if(Application.isPlaying)
		{	
			SetIsUnderground(false);
			animator.PlayDefault();
		}
	}
}

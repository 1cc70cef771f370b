/*
 * Plays the caster's buff animation and sound, calls Heal(healAmount) on every target once the
 * animation reaches castFrame, then yields until the animation ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OrangeDragonflyHeal : ActionEffect
{
	public int castFrame = 28;
	/// <summary>
	/// The default of -1 is passed to Heal unchanged, so Heal decides what a negative amount means.
	/// </summary>
	public int healAmount = -1;

	public AudioClip attackSound;
	public float attackSoundDelay;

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
		
		int len = _targets.Count;
		for (int a = 0; a < len; a++)
		{
			_targets[a].Heal(healAmount);
		}
		
		while(anim.isPlaying)
		{
			yield return null;
		}
	}
}

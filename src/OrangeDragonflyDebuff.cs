/*
 * Plays the caster's buff animation and sound, gives every target DefenseDown for numTurns turns
 * once the animation reaches castFrame, and finishes only when the animation stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OrangeDragonflyDebuff : ActionEffect
{
	public int castFrame = 28;
	public int numTurns = 3;
	
	public AudioClip attackSound;
	public float attackSoundDelay;

	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		_caster.animator.Play("buff");
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
		
		// The check is less-than, so the debuff lands on the first update where the animation is
		// at or past castFrame.
		while (anim.currentFrame < castFrame)
		{
			yield return null;
		}
		int len = _targets.Count;
		for (int a = 0; a < len; a++)
		{
			_targets[a].AddStatusEffect(typeof(DefenseDown), numTurns);
		}
		
		while(anim.isPlaying)
		{
			yield return null;
		}
	}
}

/*
 * Fires a beam from above the red boss at the first target. Init places the pooled beam sprite.
 * Play syncs the beam with the boss's attack clip, aims it, tints the target white while the beam
 * plays, then restores the tint, hits, and waits for the boss clip to end. Reset returns the beam
 * to the pool, so Init has to run before Play and Reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class RedBossIndigoBeamAttack : ActionEffect
{
	public AudioClip attackSound;
	public float attackSoundDelay;
	
	private RedBossBC redBoss;
	private BattleCharacter target;
	private AEAnimationControllerTk2dNew beam;
	public float damageModifier = 1f;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		redBoss = _caster as RedBossBC;
		// Only the first target is used, so the list needs at least one entry.
		target = _targets[0];
		beam = ObjectPool.instance.GetObjectByComponent<AEAnimationControllerTk2dNew>("RedBossIndigoBeam", false);
		// The beam sits 15 units toward the side given by the sign of directionVector.x and 60
		// units above the boss.
		beam.transform.position = redBoss.transform.position + new Vector3(redBoss.direction.directionVector.x * 15f, 60f, 0f);
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		redBoss.animator.Play("attack_indigo_beam", false, true, false);
		beam.gameObject.SetActive(true);
		beam.PlayDefault(true);
		
		AEAnimationTk2d anim = redBoss.animator.currentAnim;
		while (anim.currentFrame < 36)
		{
			yield return null;
		}
		
		GFAudioManager.instance.PlayClip(this.attackSound, 1, false, this.attackSoundDelay, 0x80, GFAudioManager.SFX_GROUP);
		
		Vector3 targetCenter = target.center;
		// This is the angle from the beam to the target's center. A target 100 units right and 100
		// below gives atan2(-100, 100), which is -45 degrees.
		float angle = Mathf.Atan2(targetCenter.y - beam.transform.position.y, targetCenter.x - beam.transform.position.x);
		Vector3 newRotation = beam.transform.localEulerAngles;
		newRotation.z = angle * Mathf.Rad2Deg;
		beam.transform.localRotation = Quaternion.Euler(newRotation);
		
		if (target.animator != null)
		{
			(target.animator as AEAnimationControllerTk2dNew).tintColor = Color.white;
		}
		else if (target is BagelSandwichBC)
		{
			(target as BagelSandwichBC).animationAdapter.tintColor = Color.white;
		}
		
		// The first wait followed the boss clip, but this one follows the beam's own clip, so the
		// hit lands on beam frame 48.
		while (beam.currentAnim.currentFrame < 48)
		{
			yield return null;
		}
		
		
		if (target.animator != null)
		{
			(target.animator as AEAnimationControllerTk2dNew).UseOriginalMaterial();
		}
		else if (target is BagelSandwichBC)
		{
			(target as BagelSandwichBC).animationAdapter.tintColor = Color.clear;
		}
		
		HitTarget(_caster, target, damageModifier, true, false);
		
		// Wait till animation is done completely
		
		while (anim.isPlaying)
		{
			yield return null;
		}
		
		// Done
	}

	
	protected override void Reset ()
	{
		base.Reset ();
		
		// Play leaves a z rotation on the beam, and clearing it here keeps the pooled object
		// unrotated for its next use.
		beam.transform.localRotation = Quaternion.identity;
		ObjectPool.PoolObject2(beam.gameObject, false);
	}
	
}

/*
 * A boss beam attack. Init places a pooled beam head in front of the caster. Play aims the head at
 * the target near frame 32 of attackBeam, then holds it there while the target is tinted white and
 * the camera shakes from hitFrame to endHitFrame. Damage lands once at endHitFrame, after the tint
 * and shake are undone and the head starts swinging back. There is no tap window here, and
 * base.Play runs alongside without being awaited.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class OrangeBossBeamAttack : ActionEffect
{
	public AudioClip attackSound;

	public float attackSoundDelay;

	public float damageModifier = 1f;

	public int hitFrame = 33;

	public int endHitFrame = 45;

	private BattleCharacter target;

	private AEAnimationTk2dNew beamHead;

	public OrangeBossBeamAttack()
		: base()
	{
	}

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		target = _targets[0];
		beamHead = ObjectPool.instance.GetObjectByComponent<AEAnimationTk2dNew>("OrangeBossBeamHead");
		// Placed 85 units ahead along the facing axis and 57.5 units up, and drawn over the
		// caster.
		beamHead.transform.position = _caster.transform.position + new Vector3(_caster.direction.directionVector.x * 85f, 57.5f, 0f);
		beamHead.SortingOrder = _caster.animator.sortingOrder + 1;
		// West-facing casters mirror the head. Reset clears the flip before pooling, so a reused
		// head starts unflipped.
		if (_caster.direction.direction == Direction.West)
		{
			beamHead.flipH = true;
		}
	}

	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		_caster.animator.Play("attackBeam", false, true, false);
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
		beamHead.gameObject.SetActive(true);
		beamHead.GoToAndPlay(0);
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.currentFrame < 32)
		{
			yield return null;
		}
		Vector3 targetCenter = target.center;
		float targetAngle = Mathf.Atan2(targetCenter.y - beamHead.transform.position.y, targetCenter.x - beamHead.transform.position.x);
		// Atan2 of (0, dx) is 0 or π, so diff is the tilt away from horizontal in whichever
		// direction the beam faces, mirrored when the head is flipped.
		float baseAngle = Mathf.Atan2(0f, targetCenter.x - beamHead.transform.position.x);
		// E.g. head at (0,0), target at (100,50): 0.464 - 0 = 0.464 rad, about 26.6°. Target at
		// (-100,50) with the head flipped: 2.678 - π = -0.464, negated to 0.464, so both sides
		// tilt the same way in local space.
		float diff = (targetAngle - baseAngle) * (beamHead.flipH ? -1f : 1f);
		Quaternion prevRotation = beamHead.transform.localRotation;
		Quaternion newRotation = Quaternion.Euler(beamHead.transform.localRotation.eulerAngles + new Vector3(0f, 0f, diff * Mathf.Rad2Deg));
		// Turns over one frame of the caster's clip.
		HOTween.To(beamHead.transform, anim.frameDuration, new TweenParms().Prop("localRotation", newRotation).Ease(EaseType.EaseOutSine));
		while (anim.currentFrame < hitFrame)
		{
			yield return null;
		}
		// Targets without an animator are tinted only when they are BagelSandwichBC; other targets
		// get no flash.
		if (target.animator != null)
		{
			(target.animator as AEAnimationControllerTk2dNew).tintColor = Color.white;
		}
		else if (target is BagelSandwichBC)
		{
			(target as BagelSandwichBC).animationAdapter.tintColor = Color.white;
		}
		GameCamera.instance.screenShaker.StartShaking(new Vector3(0f, 3f, 0f), false);
		while (anim.currentFrame < endHitFrame)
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
		GameCamera.instance.screenShaker.StopShake();
		// Swings back to the rotation saved before aiming, over ten frames.
		HOTween.To(beamHead.transform, 10f * anim.frameDuration, new TweenParms().Prop("localRotation", prevRotation).Ease(EaseType.EaseInOutSine));
		HitTarget(_caster, target, damageModifier, true, false);
		while (anim.isPlaying)
		{
			yield return null;
		}
		beamHead.gameObject.SetActive(false);
	}

	protected override void Reset()
	{
		base.Reset();
		beamHead.flipH = false;
		ObjectPool.PoolObject2(beamHead.gameObject);
		beamHead = null;
	}
}

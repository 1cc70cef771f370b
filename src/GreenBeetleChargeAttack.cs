/*
 * Starts the dash intro and switches to the looping dash at frame 16. The beetle then travels at a
 * fixed speed to a point offset from the target. On arrival it shakes the camera, damages the
 * target, adds BeetleKnockout and runs back once the outro finishes.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Enemy dash: the beetle tweens straight to the first target, shakes the camera, hits it and knocks
/// it out for some turns, then runs back. The caster must be a GreenBeetle.
/// </summary>
public class GreenBeetleChargeAttack : ActionEffect
{
	public AudioClip chargeAttackSound;
	public AudioClip chargeAttackOutroSound;

	public float damageModifier = 1.5f;
	public float dashSpeed = 200f;
	public Vector3 targetOffset = new Vector3(0, -5, 0);
	public int numTurnsOut = 2;

	GreenBeetle _greenBeetle;
	BattleCharacter _target;

	Vector3 _originalPosition;
	Direction _originalDirection;

	public override void Init (BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init (caster, targets, battleController, action);

		_greenBeetle = _caster as GreenBeetle;
		// The target and the starting position and facing are captured at Init, before anything
		// moves.
		_target = targets [0];

		_originalPosition = _caster.transform.position;
		_originalDirection = _caster.direction.direction;
	}
	
	public override IEnumerator Play ()
	{
		StartCoroutine(base.Play());

		// Takes the beetle out of the Charging state set by GreenBeetleCharge.
		_greenBeetle.SetState (GreenBeetleState.Idle);

		_caster.animator.returnToDefault = false;
		_caster.animator.Play ("dash_intro");

		GFAudioManager.instance.PlayClip (chargeAttackSound);
		
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		
		while (anim.currentFrame < 16) {
			yield return null;
		}

		_caster.animator.Play ("dash_loop");

		// SpeedBased makes HOTween read dashSpeed as units per second rather than as a duration.
		// For example, 400 units at 200 takes 2 s.
		Tweener tween = HOTween.To (_caster.transform, 
		               dashSpeed, 
		               new TweenParms ()
		               .Prop ("position", _target.transform.position + targetOffset)
		               .Ease (EaseType.Linear)
		               .SpeedBased ());

		yield return StartCoroutine (tween.WaitForCompletion ());
		GameCamera.instance.screenShaker.Shake (1f, new Vector3 (5, 3, 0), false, 1f);

		// Default return is switched back on before the outro, so the beetle goes back to its
		// default animation after the outro.
		_caster.animator.returnToDefault = true;
		_caster.animator.Play("dash_outro");

		GFAudioManager.instance.PlayClip (chargeAttackOutroSound);

		HitTarget (_caster, _target, damageModifier);
		// The knockout lasts numTurnsOut turns and is added even if the hit has just killed the
		// target.
		_target.AddStatusEffect (typeof(BeetleKnockout), numTurnsOut);

		anim = _caster.animator.currentAnim;

		while (anim.isPlaying) {
			yield return null;
		}

		yield return new WaitForSeconds (0.5f);

		// Runs back to the stored position and facing.
		yield return StartCoroutine(_caster.movement.RunTo(_originalPosition, _originalDirection));
	}
}

/*
 * Fires a tail gem's beam at the first target. The gem turns toward the target while the attack
 * animation runs up to beamStartFrame, and the beam is then stretched to reach the target. From
 * beamEndFrame the gem turns back until the clip ends. Damage is not dealt along this coroutine
 * but by a frame handler on the animation, which fires when hitFrame is entered; the handler is
 * unsubscribed once the clip stops.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IndigoBossChargeAttack : ActionEffect
{
	public AudioClip attackSound;
	public float damageModifier = 1f;
	public int beamStartFrame = 17;
	public int beamEndFrame = 37;
	public int hitFrame;
	
	private IndigoBossTailGem _tail;
	private BattleCharacter _target;

	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_tail = _caster as IndigoBossTailGem;
		_target = _targets[0];
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		_tail.PlayAttack();
		
		AEAnimationControllerTk2d gem = _tail.animator;
		Quaternion oldQuat = gem.transform.localRotation;
		// The angle runs from target to gem, so it is subtracted from attackAngleOffset.
		float angle = Mathf.Atan2(gem.transform.position.y - _target.transform.position.y, gem.transform.position.x - _target.transform.position.x) * Mathf.Rad2Deg;
		Quaternion newAngle = Quaternion.Euler(oldQuat.eulerAngles.x, oldQuat.eulerAngles.y, _tail.attackAngleOffset - angle);
		
		AEAnimationTk2d anim = _tail.animator.currentAnim;
		anim.OnEnterFrame += HandleOnEnterFrame;
		
		// The turn lasts exactly beamStartFrame frames, so the gem faces the target as the beam
		// appears.
		HOTween.To(gem.transform, anim.frameDuration * beamStartFrame, new TweenParms()
			.Prop("localRotation", newAngle)
			.Ease(EaseType.EaseInOutSine)
		);
		
		while (anim.currentFrame < beamStartFrame) yield return null;
		
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);

		// The beam sprite's width is set to its distance from the target, and the hit sprite is
		// moved to the beam's far end, so the beam visually stops on the target.
		float distance = Vector3.Distance(_tail.beamSprite.transform.position, _target.transform.position);
		Vector2 newDimensions = _tail.beamSprite.dimensions;
		newDimensions.x = distance;
		_tail.beamSprite.dimensions = newDimensions;
		_tail.beamHitSprite.localPosition = new Vector3(_tail.beamSprite.dimensions.x, 0f, _tail.beamHitSprite.localPosition.z);
		
		// The target's tint is set to white, through its animator when it has one, or through the
		// adapter when it is a BagelSandwichBC.
		if (_target.animator != null)
		{
			(_target.animator as AEAnimationControllerTk2dNew).tintColor = Color.white;
		}
		else if (_target is BagelSandwichBC)
		{
			(_target as BagelSandwichBC).animationAdapter.tintColor = Color.white;
		}
		
		while (anim.currentFrame < beamEndFrame) yield return null;
		
		// Turning back takes the clip's remaining time, so the gem reaches its old rotation as the
		// clip finishes.
		HOTween.To(gem.transform, anim.totalTime - anim.currentTime, new TweenParms()
			.Prop("localRotation", oldQuat)
			.Ease(EaseType.EaseInOutSine)
		);
			
		while (anim.isPlaying) yield return null;
		
		anim.OnEnterFrame -= HandleOnEnterFrame;
	}
	
	/// <summary>
	/// Called for every frame entered while subscribed; only hitFrame deals damage.
	/// </summary>
	private void HandleOnEnterFrame(int frame)
	{
		if (frame == hitFrame)
		{
			HitTarget(_caster, _target, damageModifier, true, false);
		}
	}
}

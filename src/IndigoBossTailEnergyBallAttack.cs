/*
 * Launches an energy ball from a tail gem at the first target. The gem turns toward the target
 * until launchFrame. A pooled ball then flies from the gem part to the target's center at a fixed
 * speed while the gem turns back, and a defensive tap window opens for the last DEFENSE_TIME
 * seconds of the flight. On arrival the target takes damage, the marker is hidden and the ball
 * returns to the pool; the coroutine ends with the attack animation. Init must run before Play and
 * Reset.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IndigoBossTailEnergyBallAttack : ActionEffect
{
	public AudioClip launchSound;
	public float damageModifier = 1f;
	public int launchFrame;
	public float energyBallSpeed = 100f;
	
	private BattleCharacter _target;
	private IndigoBossTailGem _tail;
	private tk2dSprite _energyBall;
	private TapStar tapStar;
	private ProjectileTarget projectileTarget;

	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_target = _targets[0];
		
		_tail = _caster as IndigoBossTailGem;
		
		_energyBall = ObjectPool.instance.GetObjectForType("IndigoEnergyBall", false).GetComponent<tk2dSprite>();
		
		tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap", false).GetComponent<TapStar>();
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}
	
	public override IEnumerator Play()
	{
		// The marker is placed at the target's position, while the ball itself flies to the
		// target's center.
		projectileTarget.transform.position = _target.transform.position;
		projectileTarget.Show();
		
		_tail.PlayAttackBall();
		
		AEAnimationTk2d anim = _tail.animator.currentAnim;
		AEAnimationControllerTk2d gem = _tail.animator;
		
		Quaternion oldQuat = gem.transform.localRotation;
		float angle = Mathf.Atan2(gem.transform.position.y - _target.transform.position.y, gem.transform.position.x - _target.transform.position.x) * Mathf.Rad2Deg;
		Quaternion newAngle = Quaternion.Euler(oldQuat.eulerAngles.x, oldQuat.eulerAngles.y, _tail.attackAngleOffset - angle);
		
		HOTween.To(gem.transform, anim.frameDuration * launchFrame, new TweenParms()
			.Prop("localRotation", newAngle)
			.Ease(EaseType.EaseInOutSine)
		);

		while (anim.currentFrame < launchFrame) yield return null;
		
		GFAudioManager.instance.PlayClip(launchSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		_energyBall.transform.position = new Vector3(_tail.gemPart.position.x, _tail.gemPart.position.y, 0f);
		_energyBall.gameObject.SetActive(true);
		
		// SpeedBased makes energyBallSpeed a speed rather than a duration, so the flight time
		// depends on distance.
		Tweener tween = HOTween.To(_energyBall.transform, energyBallSpeed, new TweenParms()
			.Prop("position", _target.center)
			.SpeedBased()
		);
		
		HOTween.To(gem.transform, anim.totalTime - anim.currentTime, new TweenParms()
			.Prop("localRotation", oldQuat)
			.Ease(EaseType.EaseInOutSine)
		);
		
		// The distance is measured after the ball is placed at the gem, so it covers the full
		// flight; e.g. 300 units at speed 100 give a 3 s flight, and a 0.5 s window opens at 2.5
		// s.
		float distance = Vector3.Distance(_energyBall.transform.position, _target.center);
		float blockStartTime = (distance / energyBallSpeed) - DEFENSE_TIME;
		float timeToHit = distance / energyBallSpeed;
		// The star sound is delayed to the predicted impact time plus the configured offset.
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
		
		while (tween.elapsed < blockStartTime) yield return null;
		
		// Overshoot past the opening point is cut from the window, so it still closes at impact.
		float overflow = tween.elapsed - blockStartTime;
		StartBonusCheck(DEFENSE_TIME - overflow, true);
		if (checkForBonusTap)
		{
			tapStar.Show(_target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}
		
		while (!tween.isComplete) yield return null;

		HitTarget(_caster, _target, damageModifier);
		projectileTarget.Hide();
		// The ball returns to the pool right after the hit, while the gem may still be animating.
		ObjectPool.PoolObject2(_energyBall.gameObject);
		
		while (anim.isPlaying) yield return null;
	}
	
	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap();
		
		if (_target.properties.canBlock)
		{
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", _target.center);
		}
	}
	
	protected override void LateBonusTap()
	{
		base.LateBonusTap();

		if (_target.properties.canBlock)
		{
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", _target.center);
		}
	}
	
	protected override void Reset()
	{
		base.Reset();

		ObjectPool.PoolObject2(tapStar.gameObject);
		tapStar = null;
	}

}

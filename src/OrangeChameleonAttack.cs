/*
 * A tongue attack from a chameleon thief. Play first drops stealth if the caster has it, then runs
 * Attack. The attack clip plays, and at frame 32 a pooled tongue is placed and aimed at the
 * target's center. It stretches to the target over four frames, deals damage, and retracts over
 * eight. Alongside, WaitForBlockStart counts down to the tap window.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class OrangeChameleonAttack : ActionEffect
{
	public AudioClip attackSound;

	public float attackSoundDelay;

	public float damageModifier = 1f;

	private ThiefBC thiefBC;

	private BattleCharacter target;

	private ChameleonTongue tongue;

	private TapStar tapStar;

	private ProjectileTarget projectileTarget;

	public OrangeChameleonAttack()
		: base()
	{
	}

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		thiefBC = _caster as ThiefBC;
		target = _targets[0];
		tongue = ObjectPool.instance.GetObjectByComponent<ChameleonTongue>("OrangeChameleonTongue");
		tongue.gameObject.SetActive(false);
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}

	public override IEnumerator Play()
	{
		if (thiefBC.properties.isStealthed)
		{
			thiefBC.PlayStealthDeactivate();
			yield return StartCoroutine(thiefBC.WaitForCurrentSequence());
		}
		yield return StartCoroutine(Attack());
	}

	private IEnumerator Attack()
	{
		// 36 frames is the frame-32 launch plus the four-frame stretch, so the star sound and the
		// tap window line up with the hit.
		float timeToHit = 36f * _caster.animator.GetClipByName("attack").anim.frameDuration;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
		// Not awaited; runs in parallel with the animation below.
		StartCoroutine(WaitForBlockStart(timeToHit - ActionEffect.DEFENSE_TIME));
		projectileTarget.transform.position = target.transform.position;
		projectileTarget.Show();
		_caster.animator.Play("attack", false, true, false);
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.currentFrame < 32)
		{
			yield return null;
		}
		Vector3 targetCenter = target.center;
		// Offsets of 21 along the facing and 15 up are multiplied by the animator's x scale, and
		// the tongue takes the same scale.
		tongue.transform.position = _caster.transform.position + new Vector3(_caster.direction.directionVector.x * (21f * _caster.animator.transform.localScale.x), 15f * _caster.animator.transform.localScale.x, -5f);
		tongue.transform.localScale = _caster.animator.transform.localScale;
		tongue.tongue.SortingOrder = _caster.animator.sortingOrder;
		tongue.tip.SortingOrder = _caster.animator.sortingOrder;
		float angle = Mathf.Atan2(targetCenter.y - tongue.transform.position.y, targetCenter.x - tongue.transform.position.x) * Mathf.Rad2Deg;
		// The length to tween to so that the tip reaches the target's center, measured in 2D.
		float distance = Vector2.Distance(new Vector2(tongue.transform.position.x, tongue.transform.position.y), new Vector2(targetCenter.x, targetCenter.y));
		tongue.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		tongue.gameObject.SetActive(true);
		Tweener tween = HOTween.To(tongue, 4f * anim.frameDuration, new TweenParms().Prop("length", distance).Ease(EaseType.Linear));
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
		yield return StartCoroutine(tween.WaitForCompletion());
		HitTarget(_caster, target, damageModifier);
		projectileTarget.Hide();
		// Retracts to a length of 16 rather than zero before hiding.
		tween = HOTween.To(tongue, 8f * anim.frameDuration, new TweenParms().Prop("length", 16f).Ease(EaseType.Linear));
		yield return StartCoroutine(tween.WaitForCompletion());
		tongue.gameObject.SetActive(false);
	}

	private IEnumerator WaitForBlockStart(float time)
	{
		// Counts down by frame time. It yields before the first subtraction, so at least one frame
		// passes even when time starts at or below zero.
		while (true)
		{
			yield return null;
			time -= Time.deltaTime;
			if (time <= 0f)
			{
				break;
			}
		}
		// How far the last frame overshot. E.g. if time ends at -0.02, overflow is 0.02 and the
		// window is DEFENSE_TIME - 0.02, still ending at the hit.
		float overflow = 0f - time;
		StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
		if (checkForBonusTap)
		{
			tapStar.Show(target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}
	}

	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap();
		if (target.properties.canBlock)
		{
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", target.center);
		}
	}

	protected override void LateBonusTap()
	{
		base.LateBonusTap();
		if (target.properties.canBlock)
		{
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", target.center);
		}
	}

	protected override void Reset()
	{
		base.Reset();
		// Pooling happens only in play mode.
		if (Application.isPlaying)
		{
			ObjectPool.PoolObject2(tongue.gameObject);
			tongue = null;
			ObjectPool.PoolObject2(tapStar.gameObject);
			tapStar = null;
		}
	}
}

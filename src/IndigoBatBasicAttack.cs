/*
 * Runs a bat's basic melee attack as a coroutine. It marks the target, plays the attack clip,
 * dashes the caster onto a point just below the target, and opens a timed defensive tap window
 * just before contact. It then deals damage on arrival and glides back to where it started. Init
 * must run before Play: it takes the first target, the caster's start position and a pooled tap
 * star and target marker. The hit lands 32 frames into the clip (24 frames of windup plus the
 * 8-frame dash), and the star sound is scheduled against that moment.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IndigoBatBasicAttack : ActionEffect
{
	public AudioClip attackSound;
	public float damageModifier = 1f;
	private Vector3 startPosition;
	private BattleCharacter _target;
	private TapStar tapStar;
	private ProjectileTarget projectileTarget;

	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_target = _targets[0];
		
		startPosition = _caster.transform.position;
		
		tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap", false).GetComponent<TapStar>();
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}
	
	public override IEnumerator Play()
	{
		float timeToHit = _caster.animator.GetClipByName("attack").anim.frameDuration * 32;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);		
		
		projectileTarget.transform.position = _target.transform.position;
		projectileTarget.Show();
		_caster.animator.Play("attack");
		AfterEffectAnimation anim = _caster.animator.currentAnim;
		while (anim.currentFrame < 12) yield return null;
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		while (anim.currentFrame < 24) yield return null;
		
		Tweener tween = HOTween.To(_caster.transform, anim.frameDuration * 8, new TweenParms()
			.Prop("position", _target.transform.position + new Vector3(0, -10, 0))
			.Ease(EaseType.EaseInCubic)
			);
		
		// The defense window is the last DEFENSE_TIME seconds of the dash; for example, a 0.32 s
		// dash with a 0.2 s window opens it at 0.12 s.
		float blockStartTime = tween.duration - DEFENSE_TIME;
		while (tween.position < blockStartTime) yield return null;

		// The tween can pass the opening point between frames, so the window is shortened by that
		// overshoot and still closes when the dash ends.
		float overflow = tween.position - blockStartTime;
		StartBonusCheck(DEFENSE_TIME - overflow, true);
		if (checkForBonusTap)
		{
			tapStar.Show(_target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}

		while (!tween.isComplete) yield return null;

		// Damage is dealt only after the dash tween has completed, with the bat at the target.
		HitTarget(_caster, _target, damageModifier);
		projectileTarget.Hide();
		
		while (anim.currentFrame < 41) yield return null;
		
		HOTween.To(_caster.transform, anim.frameDuration * 26, new TweenParms()
			.Prop("position", startPosition)
			.Ease(EaseType.EaseInOutSine)
			);
		
		while (anim.isPlaying) yield return null;
		_caster.animator.PlayDefault();
	}
	
	/// <summary>
	/// Shows a TOO_EARLY message over the target only when it can block; all other handling is left
	/// to the base class.
	/// </summary>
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

		// Returns the tap star to the pool and clears the field, so a later Init has to fetch a
		// new one.
		ObjectPool.PoolObject2(tapStar.gameObject);
		tapStar = null;
	}
	
}

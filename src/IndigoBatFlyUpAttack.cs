/*
 * Runs the same dash-and-strike as the bat's basic attack, but from the air. It clears the
 * caster's flying state, plays the flying attack clip and dives onto a point 20 units below the
 * target. A defensive tap window opens for the last DEFENSE_TIME seconds of the dive; damage is
 * scaled by 1.5 by default, and the bat then glides back to its start. Init must run before Play:
 * it records the caster as FlyingBC, its start position and the pooled tap star and target marker
 * that Play and Reset use.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IndigoBatFlyUpAttack : ActionEffect
{
	public AudioClip attackSound;
	public float damageModifier = 1.5f;
	
	private FlyingBC flyingBC;
	private Vector3 startPosition;
	private BattleCharacter _target;
	private TapStar tapStar;
	private ProjectileTarget projectileTarget;

	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		flyingBC = _caster as FlyingBC;
		
		_target = _targets[0];
		
		startPosition = _caster.transform.position;
		
		tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap", false).GetComponent<TapStar>();
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}
	
	public override IEnumerator Play()
	{
		float timeToHit = _caster.animator.GetClipByName("attack_flying").anim.frameDuration * 32;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
		
		projectileTarget.transform.position = _target.transform.position;
		projectileTarget.Show();
		// Flying state is cleared before the attack clip plays and is not restored by this effect.
		flyingBC.SetIsFlying(false);
		_caster.animator.Play("attack_flying");
		AfterEffectAnimation anim = _caster.animator.currentClip.anim;
		while (anim.currentFrame < 12) yield return null;
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		while (anim.currentFrame < 24) yield return null;
		
		Tweener tween = HOTween.To(_caster.transform, anim.frameDuration * 8, new TweenParms()
			.Prop("position", _target.transform.position + new Vector3(0, -20, 0))
			.Ease(EaseType.EaseInCubic)
		);
		
		// Example: with a 0.05 s frame the dive lasts 8 × 0.05 = 0.4 s, so a 0.25 s defense window
		// would open 0.15 s into it.
		float blockStartTime = tween.duration - DEFENSE_TIME;
		while (tween.position < blockStartTime) yield return null;

		// Any overshoot past the opening point is cut from the window so it still ends at contact.
		float overflow = tween.position - blockStartTime;
		StartBonusCheck(DEFENSE_TIME - overflow, true);
		if (checkForBonusTap)
		{
			tapStar.Show(_target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}
		
		while (!tween.isComplete) yield return null;

		// The hit is applied once the dive tween is complete, before the return glide starts at
		// frame 41.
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

		// Returns the tap star to the pool; tapStar is null afterwards until the next Init.
		ObjectPool.PoolObject2(tapStar.gameObject);
		tapStar = null;
	}
}

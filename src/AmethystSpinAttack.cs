/*
 * Runs a spin attack: the caster transforms, a pooled tap meter GUI runs while each tap replays a
 * tapped animation and toggles a tap indicator, then the caster dashes through the target and
 * deals damage scaled by the meter rating. Init records the start position and takes two objects
 * from the pool, Play drives the whole sequence as a coroutine, and Reset returns both pooled
 * objects. A Great rating can roll a knockout status instead of damage, which elite targets are
 * immune to. A target with ReflectDamage makes the caster play a hit reaction before jumping back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class AmethystSpinAttack : ActionEffect
{
	public UnityEngine.AudioClip attackSound;
	public float attackSoundDelay;
	
	public float damageModifier = 1.0f;
	public float normalDamageModifier = 0.25f;
	public float goodDamageModifier = 0.5f;
	public float greatDamageModifier = 0.75f;
	/// <summary>
	/// Compared against the Roll.QuickRoll result in Play; the upgraded value applies once the
	/// ability upgrade level is at least 1.
	/// </summary>
	public int chanceToKO = 35;
	public int chanceToKOUpgraded = 50;
	Ability _ability;
	int _upgradeLevel;
	
	Vector3 startPosition;
	BattleCharacter target;
	AEClipTemplate prevDefaultClip;
	AmethystSpinAttackGUI spinAttackGUI;
	Animator tapTapGUI;
	/// <summary>
	/// Animator state name on tapTapGUI; HandleTapped switches it between Idle1 and Idle2 on every
	/// tap.
	/// </summary>
	string tapAnim;
	bool isInterrupted;
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		startPosition = _caster.transform.position;
		target = _targets[0];
		// Both GUI objects come from the pool here and go back to it in Reset, so Reset relies on
		// Init having run.
		spinAttackGUI = ObjectPool.instance.GetObjectByComponent<AmethystSpinAttackGUI>("AmethystSpinAttackGUI", false);
		tapTapGUI = ObjectPool.instance.GetObjectByComponent<Animator>("Butterfly_TapTap", false);
		tapAnim = "Idle1";
		
		_ability = action as Ability;
		
		_upgradeLevel = _caster.GetAbilityUpgradeLevel(_ability);
		isInterrupted = false;
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		// do transition anim
		prevDefaultClip = _caster.animator.defaultClip;
		// The animator falls back to the sonicBall idle clip between clips until prevDefaultClip
		// is restored right after the dash.
		_caster.animator.defaultClip = _caster.animator.GetClipByName("sonicBall_idle");
		_caster.animator.Play("sonicBall_transform", false, true, false);
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.isPlaying == true) 
			yield return null;
		
		// show gui
		spinAttackGUI.transform.parent = GUICamera.instance.anchorLowerCenter;
		spinAttackGUI.transform.localPosition = new Vector3(0f, 100f, 0f);
		// Subscribe before Show so that no tap is lost. The handler is removed as soon as RunTapMeter
		// ends.
		spinAttackGUI.Tapped += HandleTapped;
		spinAttackGUI.Show();
		yield return new WaitForSeconds(0.25f);
		tapTapGUI.transform.position = _caster.transform.position;
		tapTapGUI.gameObject.SetActive(true);
		// wait for gui to finish
		yield return StartCoroutine(spinAttackGUI.RunTapMeter());
		spinAttackGUI.Tapped -= HandleTapped;
		spinAttackGUI.Hide();
		tapTapGUI.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(0.5f);
		
		// run attack anim
		_caster.animator.Play("sonicBall_attack", false, true, false);
		anim = _caster.animator.currentAnim;
		
		// play sound
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
		
		// run for target
		Vector3 targetPos = (target.frontPosition + target.transform.position) / 2f;
		// targetPos is the midpoint between the target's front position and its transform, and the
		// dash lasts five frames of the attack animation. The next tween, which is not awaited,
		// carries the caster 30 units further along the target's facing over 16 frames.
		Tweener tween = HOTween.To(_caster.transform, anim.frameDuration * 5, new TweenParms().Prop("position", targetPos).Ease(EaseType.Linear));
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// restore default anim
		_caster.animator.defaultClip = prevDefaultClip;
		// move to final position
		tween = HOTween.To(_caster.transform, 16 * anim.frameDuration, new TweenParms().Prop("position", targetPos + new Vector3(target.direction.directionVector.x * 30f, 0f, 0f)).Ease(EaseType.Linear));
		
		// apply damage
		GameCamera.instance.screenShaker.Shake(1f, new Vector3(8f, 8f, 0f), true, 0.95f);
		// The knockout roll happens only on a Great rating; any other rating, or a failed roll,
		// falls through to the plain damage branch.
		if (spinAttackGUI.rating == AmethystSpinAttackRating.Great && Roll.QuickRoll(5, 20, 0) <= (_upgradeLevel >= 1 ? chanceToKOUpgraded : chanceToKO))
		{
			// Elite targets get the IMMUNE message plus damage instead of the KnockoutKill status.
			if (target.properties.isElite == true)
			{
				// display IMMUNE
				ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage", false).Show(BattleMessageType.Other, "IMMUNE", target.center);
				
				// hit for extra damage
				float damageMod = damageModifier + (spinAttackGUI.rating == AmethystSpinAttackRating.Great ? greatDamageModifier : spinAttackGUI.rating == AmethystSpinAttackRating.Good ? goodDamageModifier : normalDamageModifier);
				HitTarget(_caster, target, damageMod);
				
				if (target.GetComponent<ReflectDamage>() != null)
					isInterrupted = true;
				if (target.stats.isDead == true)
					target.MarkAsDead();
			} else
				target.AddStatusEffect(typeof(KnockoutKill), -1, string.Empty);
		} else
		{
			// With the default values, damage scales as 1.0 + 0.25 = 1.25 for a normal rating, 1.5
			// for Good and 1.75 for Great.
			float damageMod = damageModifier + (spinAttackGUI.rating == AmethystSpinAttackRating.Great ? greatDamageModifier : spinAttackGUI.rating == AmethystSpinAttackRating.Good ? goodDamageModifier : normalDamageModifier);
			HitTarget(_caster, target, damageMod);
			
			if (target.GetComponent<ReflectDamage>() != null)
				isInterrupted = true;
			if (target.stats.isDead == true)
				target.MarkAsDead();
		}
		
		// When the target reflects damage, the caster's hit sequence replaces waiting for the
		// attack animation.
		if (isInterrupted == true)
		{
			_caster.PlayHit();
			yield return StartCoroutine(_caster.WaitForCurrentSequence());
		} else
		{
			// wait for anim to end
			while (anim.isPlaying == true) 
				yield return null;
		}
		
		// jump backward
		yield return StartCoroutine(_caster.movement.JumpToTimed(startPosition, false, true, 0.75f));
	}
	
	/// <summary>
	/// Subscribed to spinAttackGUI.Tapped; each tap restarts the tapped clip, flashes the caster
	/// and alternates the indicator's state.
	/// </summary>
	void HandleTapped()
	{
		_caster.animator.Play("sonicBall_tapped", true, true, false);
		_caster.FlashHit(0.05f);
		
		tapAnim = tapAnim.Equals("Idle1") ? "Idle2" : "Idle1";
		tapTapGUI.Play(tapAnim);
	}
	
	protected override void Reset ()
	{
		base.Reset();
		
		// return to pool
		ObjectPool.PoolObject2(spinAttackGUI.gameObject, false);
		spinAttackGUI = null;
		
		ObjectPool.PoolObject2(tapTapGUI.gameObject, false);
		tapTapGUI = null;
	}
}

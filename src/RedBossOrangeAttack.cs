/*
 * Throws one orange projectile per target, each with its own defensive timing window. Play runs
 * the boss's intro clip, then one loop clip per target, then the outro. Each loop starts a
 * LaunchProjectile coroutine, which waits for the throw frame, tweens to the target, opens the
 * block window near impact, hits, and may apply DefenseDown. The early and late tap overrides
 * report on the stored blockTarget. Reset returns the tap star taken in Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class RedBossOrangeAttack : ActionEffect
{
	public AudioClip attackSound;
	public float attackSoundDelay;
	
	private RedBossBC redBoss;
	private TapStar tapStar;
	private BattleCharacter blockTarget;
	public float damageModifier = 1f;
	public float defenseDownChance = 1f;
	public int numTurns = 3;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		redBoss = _caster as RedBossBC;
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap", false);
		blockTarget = null;
	}
	
	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		
		// This stays false so the boss does not fall back to its default clip between the intro,
		// loops and outro. The outro sets it back to true.
		redBoss.animator.returnToDefault = false;
		redBoss.animator.Play("attack_orange_intro", false, true, false);
		
		AEAnimationTk2d anim = redBoss.animator.currentAnim;
		while (anim.isPlaying)
		{
			yield return null;
		}
		
		int len = _targets.Count;
		for (int i = 0; i < len; i++)
		{	
			redBoss.animator.PlayFromFrame("attack_orange_loop", 0, true);
			// The coroutine runs on the battle controller and is not awaited, so Play moves on to
			// the next loop while this projectile is still in flight.
			_battleController.StartCoroutine(LaunchProjectile(_targets[i]));
			
			anim = redBoss.animator.currentAnim;
			while (anim.isPlaying)
			{
				yield return null;
			}
		}
		
		redBoss.animator.returnToDefault = true;
		redBoss.animator.Play("attack_orange_outro", false, true, false);
		
		anim = redBoss.animator.currentAnim;
		while (anim.isPlaying)
		{
			yield return null;
		}
	}
	
	private IEnumerator LaunchProjectile(BattleCharacter target)
	{
		ProjectileTarget projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target", false);
		projectileTarget.transform.position = target.transform.position;
		projectileTarget.Show();
		
		// Setup projectile
		AEAnimationTk2dNew projectile = ObjectPool.instance.GetObjectByComponent<AEAnimationTk2dNew>("RedBossOrangeProjectile", false);
		// Set start position
		projectile.transform.position = redBoss.transform.position + new Vector3(redBoss.direction.directionVector.x * 60f, 60f, 0f);
		
		// Flip projectile on West
		if (redBoss.direction.direction == Direction.West)
		{
			projectile.flipH = true;
		}
		
		projectile.gameObject.SetActive(true);
		projectile.GoToAndPlay(0);
		
		//********************************************************************
		// EARLY/LATE TAP SETUP
		// Calculate early/late tap times using the projectile
		// Start late/early taps when the actual throw happens
		//********************************************************************
		float timeToHit = 14 * projectile.frameDuration;
		// The two terms add up to actualDuration. For example, a frameDuration of 0.05 and an
		// actualDuration of 1.2 give 0.7 + 0.5 = 1.2. The star sound is therefore timed for impact
		// plus starAppearStartOffset.
		timeToHit += projectile.actualDuration - projectile.frameDuration * 14;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 0x80, GFAudioManager.SFX_GROUP);
		
		GFAudioManager.instance.PlayClip(this.attackSound, 1, false, this.attackSoundDelay, 0x80, GFAudioManager.SFX_GROUP);
		
		// Frame 14 is the throw. The flight tween below lasts for the rest of the clip
		// (actualDuration - currentTime), so the projectile lands as the clip ends.
		while (projectile.currentFrame < 14)
		{
			yield return null;
		}
		
		// Moving projectile
		Tweener projectileTween = HOTween.To(projectile.transform, projectile.actualDuration - projectile.currentTime, new TweenParms().Prop("position", target.transform.position).Ease(EaseType.Linear));
		
		// starting block bonus tap
		float blockStartTime = projectileTween.duration - ActionEffect.DEFENSE_TIME;
		// A frame can step past blockStartTime, so the overflow is subtracted to make the window
		// still end at impact. For example, a duration of 0.6 and a DEFENSE_TIME of 0.3 give a
		// start of 0.3, and reaching 0.32 leaves a 0.28 window.
		while (projectileTween.position < blockStartTime)
		{
			yield return null;
		}
		
		// Might have overflow, so calculate overflow
		float overflow = projectileTween.position - blockStartTime;
		
		// Paralyzed targets get no block window and no tap star.
		if (target.properties.isParalyzed == false)
		{
			blockTarget = target;
			
			//********************************************************************
			// BONUS TAP START (PLAYER IS HIT)
			//********************************************************************
			StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
			if (checkForBonusTap)
			{
				tapStar.Show(target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
		}
		
		yield return _battleController.StartCoroutine(projectileTween.WaitForCompletion());
		// The flip is cleared before pooling because the same projectile may be reused while
		// facing East.
		projectile.flipH = false;
		ObjectPool.PoolObject2(projectile.gameObject, false);

		HitTarget(_caster, target, damageModifier, true, true);
		projectileTarget.Hide();

		// Random.value never exceeds 1, so the default chance of 1 applies DefenseDown on every
		// unblocked hit.
		if (lastHitBlocked == false && Random.value <= defenseDownChance)
		{
			target.AddStatusEffect(typeof(DefenseDown), numTurns, string.Empty);
		}
		
		Transform projectileFX = ObjectPool.instance.GetObjectForType("OrangeTurtleProjectileFX", false, Vector3.zero, false).transform;
		projectileFX.position = target.center;
		projectileFX.rotation = Quaternion.Euler(0f, _caster.direction.direction == Direction.East ? 120f : 210f, -90f);
		projectileFX.gameObject.SetActive(true);
	}

	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap ();
		
		if (blockTarget != null && blockTarget.properties.canBlock)
		{
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage", false).
				Show(BattleMessageType.Negative, "TOO_EARLY", blockTarget.center);
		}
		
		// Clearing blockTarget stops any later early or late tap from showing another message.
		blockTarget = null;
	}
	
	protected override void LateBonusTap ()
	{
		base.LateBonusTap ();
		
		if (blockTarget != null && blockTarget.properties.canBlock)
		{
			ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage", false).
				Show(BattleMessageType.Negative, "TOO_LATE", blockTarget.center);
		}
		
		blockTarget = null;
	}

	protected override void Reset ()
	{
		base.Reset ();
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
	
}

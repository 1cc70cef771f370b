/*
 * Throws an electric projectile at the first target and may paralyze it. Init fetches a hidden
 * pooled projectile, a tap star and a target indicator. Play schedules the star sound, starts the
 * caster's "attackParalyze" clip and the projectile's own animation at an offset from the caster.
 * At caster frame 41 it tweens the projectile to the target's center over the projectile's
 * remaining frames. A defensive window covers the last DEFENSE_TIME of that flight. After the hit,
 * an unblocked target gets a Paralyze status, and Reset pools the projectile and the tap star.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

//*****************************************************************
// Class BlueBossParalyze:
// effect for Blue Boss's paralyzing attack
//*****************************************************************
public class BlueBossParalyze : ActionEffect
{
	public AudioClip attackSound;														// the attack sound to play
	public float attackSoundDelay;														// the delay for the attack sound
	public float damageModifier = 2f; 													// the damage modifier

	private BattleCharacter target;														// the target
	private AEAnimationTk2dNew projectile;												// the projectile to throw
	private TapStar tapStar;															// the tap star instance to display
	private ProjectileTarget projectileTarget;											// the target indicator

	//=================================================================
	// Function Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, Action action):
	// initialize the effect
	//=================================================================
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		target = _targets[0];
		projectile = ObjectPool.instance.GetObjectByComponent<AEAnimationTk2dNew>("BlueBossElectricProjectile");
		projectile.gameObject.SetActive(false);
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}

	//=================================================================
	// Function Play():
	// play the effect
	//=================================================================
	public override IEnumerator Play()
	{
		// Time to hit is 41 caster frames plus the projectile's frames after 41. This matches the
		// flight when both clips, started together below, reach frame 41 at the same time.
		float timeToHit = (41 * _caster.animator.GetClipByName("attackParalyze").anim.frameDuration);
		timeToHit += (projectile.frameDuration * (projectile.lastFrame - 41));

		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);

		projectileTarget.transform.position = target.transform.position;
		projectileTarget.Show();

		_caster.animator.Play("attackParalyze");
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay);
		// Spawns 43 units along the caster's facing and 54 units up.
		projectile.transform.position = _caster.transform.position + new Vector3(43f * _caster.direction.directionVector.x, 54f, 0);
		projectile.gameObject.SetActive(true);
		projectile.GoToAndPlay(0);

		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.currentFrame < 41)
		{
			yield return null;
		}

		// The flight takes the projectile's remaining frames, so it lands as the projectile's
		// animation ends.
		Tweener tween = HOTween.To(projectile.transform, projectile.frameDuration * (projectile.lastFrame - projectile.currentFrame), new TweenParms().Prop("position",
			target.center).Ease(EaseType.EaseInSine));
		// The window covers the final DEFENSE_TIME of the flight. A shorter flight makes this
		// negative, and the wait ends at once.
		float blockStartTime = tween.duration - DEFENSE_TIME;

		while (tween.position < blockStartTime)
		{
			yield return null;
		}

		float overflow = tween.position - blockStartTime;

		// The overshoot past blockStartTime is subtracted so the window still closes on the hit.
		StartBonusCheck(DEFENSE_TIME - overflow, true);

		if (checkForBonusTap)
		{
			tapStar.Show(target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}

		yield return StartCoroutine(tween.WaitForCompletion());

		HitTarget(_caster, target, damageModifier);

		projectileTarget.Hide();
		

		GFAudioManager.instance.PlayClip(hitSound, 1f, false, 0f);

		// Paralyze is added only when the hit was not blocked, with 2 passed to AddStatusEffect.
		if (!lastHitBlocked)
		{
			target.AddStatusEffect(typeof(Paralyze), 2);
		}

		// The projectile is only hidden here. Reset returns it to the pool later.
		projectile.gameObject.SetActive(false);
	}

	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap();
		// The TOO_EARLY message appears only for targets that can block.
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

	//=================================================================
	// Function Reset():
	// reset variables, do not use constructor since it is recycled
	//=================================================================
	protected override void Reset()
	{
		base.Reset();
		// Returns the projectile and the tap star to the pool and clears both references, because
		// this effect object is reused.
		ObjectPool.PoolObject2(projectile.gameObject, false);
		projectile = null;

		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}

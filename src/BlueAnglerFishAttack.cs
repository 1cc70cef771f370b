/*
 * Plays a single-target lunge attack. Init caches the first target, the caster's starting
 * position, a hidden pooled tap star and a pooled target indicator. Play schedules the star-appear
 * sound, runs the caster's "attack" clip to frame 36, then tweens the caster to just below the
 * target over nine frames. During the last DEFENSE_TIME of that tween it opens a defensive
 * bonus-tap window, then applies the hit and tweens the caster back to where it started. The early
 * and late tap overrides add a warning message for targets that can block, and Reset returns the
 * tap star to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

//*****************************************************************
// Class BlueAnglerFishAttack:
// Blue Angler Fish's attack
//*****************************************************************
public class BlueAnglerFishAttack : ActionEffect
{
	public AudioClip attackSound;															// sound to play when the fish is attacking
	public float attackSoundDelay;															// how long to wait before playing the attack sound
	public float damageModifier = 1f;														// the damage modifier

	private BattleCharacter target;															// the target
	private Vector3 startPosition;															// the start position of the fish
	private TapStar tapStar;																// the tap star to display
	private ProjectileTarget projectileTarget;												// the target indicator

	//=================================================================
	// Function Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, Action action):
	// initialize the effect
	//=================================================================
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		// Only the first target is used, so Init needs _targets to hold at least one character.
		target = _targets[0];
		// Saved here so that Play can tween the caster back to this point after the hit.
		startPosition = _caster.transform.position;
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
		// Kept inactive because it is only shown when checkForBonusTap is set once the window
		// opens.
		tapStar.gameObject.SetActive(false);
		projectileTarget = ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target");
	}

	//=================================================================
	// Function Play():
	// play the effect
	//=================================================================
	public override IEnumerator Play()
	{
		// Time from the start of the clip to the hit is 36 wind-up frames plus the 9 lunge frames.
		// For example, with 1/30 s frames the 45 frames give 1.5 s. The star sound is delayed by
		// this time plus starAppearStartOffset.
		float timeToHit = (36 * _caster.animator.GetClipByName("attack").anim.frameDuration);
		timeToHit += _caster.animator.GetClipByName("attack").anim.frameDuration * 9;

		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);

		projectileTarget.transform.position = target.transform.position;
		projectileTarget.Show();

		_caster.animator.Play("attack");
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		// Yields one frame at a time until frame 36, where the lunge begins.
		while (anim.currentFrame < 36)
		{
			yield return null;
		}

		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay);

		// The lunge lasts nine animation frames and ends 2 units below the target's position.
		Tweener tween = HOTween.To(_caster.transform, anim.frameDuration * 9, new TweenParms().Prop("position",
			target.transform.position + new Vector3(0, -2f, 0)).Ease(EaseType.EaseInSine));
		// The block window covers the final DEFENSE_TIME of the lunge. If the lunge is shorter
		// than that, this value is negative and the wait below ends at once.
		float blockStartTime = tween.duration - DEFENSE_TIME;

		while (tween.position < blockStartTime)
		{
			yield return null;
		}

		// Frames are discrete, so the tween usually passes blockStartTime. Subtracting the
		// overshoot keeps the window ending at the hit: with duration 0.3, DEFENSE_TIME 0.2 and
		// position 0.12, overflow is 0.02 and the window is 0.18 s.
		float overflow = tween.position - blockStartTime;

		StartBonusCheck(DEFENSE_TIME - overflow, true);

		if (checkForBonusTap)
		{
			tapStar.Show(target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}

		yield return StartCoroutine(tween.WaitForCompletion());

		// The hit is applied only once the lunge completes, which is when the bonus window closes.
		HitTarget(_caster, target, damageModifier);

		projectileTarget.Hide();

		// The return lasts for the frames left until frame 73, so it runs alongside the rest of
		// the attack clip.
		tween = HOTween.To(_caster.transform, anim.frameDuration * (73 - anim.currentFrame), new TweenParms().Prop("position",
			startPosition).Ease(EaseType.Linear));

		while (anim.isPlaying)
		{
			yield return null;
		}
	}

	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap();
		// The warning is shown only for targets whose properties allow blocking.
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
		// The tap star goes back to the pool and its reference is cleared, because this effect
		// object is reused.
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}

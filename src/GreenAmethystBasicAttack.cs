/*
 * Runs a two-strike melee attack with a defensive timing window. The caster jumps forward and
 * plays the first strike. In the window before each hit frame, tap stars are shown on the targets
 * and the base class checks for a bonus tap. The second strike plays only if the last hit was not
 * blocked. Afterwards the caster jumps back to the position and facing recorded in Init. Strike
 * sounds are played by a frame callback that is attached while each strike clip runs.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

public class GreenAmethystBasicAttack : ActionEffect
{
	public AudioClip attack1Sound;
	public AudioClip attack2Sound;

	public float damageModifier = 1f;
	public int hit1Frame = 20;
	public int hit2Frame = 14;

	/// <summary>
	/// Recorded in Init so the caster can return to it after the attack.
	/// </summary>
	private Vector3 originalPosition;
	private Direction originalDirection;
	private Shaker _cameraShaker;
	private ScreenFlasher _screenFlasher;
	private AudioClip animationSound;
	private int animationSoundFrame;
	/// <summary>
	/// Holds one tap star per target, in the same index order as _targets.
	/// </summary>
	private List<TapStar> tapStars;

	public override void Init (BattleCharacter caster, 
	                           List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init (caster, targets, battleController, action);
		
		originalPosition = _caster.transform.position;
		originalDirection = _caster.direction.direction;
		_cameraShaker = GameCamera.instance.screenShaker;
		_screenFlasher = GameCamera.instance.screenFlasher;
		tapStars = new List<TapStar> ();

		int len = _targets.Count;
		
		for (int i = 0; i < len; i++) {
			tapStars.Add(ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap", false));
			tapStars[i].gameObject.SetActive(false);
		}
	}
	
	public override IEnumerator Play ()
	{	
		_caster.animator.returnToDefault = false;

		// Timing to the first hit: the whole jump, then hit1Frame frames of attack1_p1. The
		// star-appear sound is scheduled for that moment plus the configured offset.
		float timeToHit = _caster.animator.GetClipByName ("jump").anim.duration;
		timeToHit += hit1Frame * _caster.animator.GetClipByName ("attack1_p1").anim.frameDuration;

		GFAudioManager.instance.PlayClip (GameSettings.instance.starAppearSound, 1, false, timeToHit + GameSettings.instance.starAppearStartOffset);

		// Timing to the second hit: the jump plus the whole first strike, then hit2Frame frames of
		// attack1_p2. This sound gets an id so it can be cancelled if the second strike is
		// skipped.
		timeToHit = _caster.animator.GetClipByName ("jump").anim.duration;
		timeToHit += _caster.animator.GetClipByName ("attack1_p1").anim.duration;
		timeToHit += hit2Frame * _caster.animator.GetClipByName ("attack1_p2").anim.frameDuration;
		
		GFAudioManager.instance.PlayClip (GameSettings.instance.starAppearSound, "starAppear", 1, false, 
		                               timeToHit + GameSettings.instance.starAppearStartOffset);

		yield return StartCoroutine (_caster.movement.JumpToTimed(_caster.direction.direction, 50f, true));
		
		animationSound = attack1Sound;
		// HandleOnEnterFrame plays animationSound when the clip enters this frame.
		animationSoundFrame = 18;

		_caster.animator.Play ("attack1_p1");

		AEAnimationTk2d anim = _caster.animator.currentAnim;
		
		anim.OnEnterFrame += HandleOnEnterFrame;
		
		float hitTime = hit1Frame * anim.frameDuration;
		// The defence window is the last DEFENSE_TIME before the hit frame.
		float blockStartTime = hitTime - DEFENSE_TIME;
		
		while(anim.currentTime < blockStartTime) {
			yield return null;
		}
		
		// The loop can overshoot the window start by up to a frame, so the window is shortened by
		// that amount to keep it ending at the hit. Example: with 1/30 s frames and hit1Frame 20,
		// the hit is at 0.667 s. If the loop exits 0.013 s late, the check runs for DEFENSE_TIME −
		// 0.013.
		float overflow = anim.currentTime - blockStartTime;
		
		StartBonusCheck(DEFENSE_TIME - overflow, true);
		
		// Stars are shown only if checkForBonusTap is set after StartBonusCheck.
		if(checkForBonusTap) {
			
			int len = _targets.Count;
			
			for (int i = 0; i < len; i++) {
				tapStars[i].Show(_targets[i], DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
		}
		
		while (anim.currentFrame < hit1Frame) {
			yield return null;
		}
	
		_cameraShaker.Shake (0.2f, new Vector3 (2, 2, 0));
		
		int count = _targets.Count;
		
		for (int i = 0; i < count; i++) {
			HitTarget (_caster, _targets [i], damageModifier, true, true);
		}
		
		while (anim.isPlaying) {
			yield return null;
		}
		
		// The handler is detached so it stops firing once this clip is over.
		anim.OnEnterFrame -= HandleOnEnterFrame;

		// A blocked first strike skips the second strike and cancels its scheduled star sound.
		if (!lastHitBlocked) {
			
			for (int i = 0; i < tapStars.Count; i++) {
				tapStars[i].gameObject.SetActive(false);
			}

			animationSound = attack2Sound;
			animationSoundFrame = 12;

			_caster.animator.Play ("attack1_p2");
			
			anim = _caster.animator.currentAnim;
			
			anim.OnEnterFrame += HandleOnEnterFrame;
			
			hitTime = hit2Frame * anim.frameDuration;
			blockStartTime = hitTime - DEFENSE_TIME;
			
			while(anim.currentTime < blockStartTime) {
				yield return null;
			}
			
			overflow = anim.currentTime - blockStartTime;
			
			StartBonusCheck(DEFENSE_TIME - overflow, true);
			
			if(checkForBonusTap) {
				
				int len = _targets.Count;
				
				for (int i = 0; i < len; i++) {
					tapStars[i].Show(_targets[i], DEFENSE_TIME - overflow, this, TapStarType.Defensive);
				}
			}
			
			while (anim.currentFrame < hit2Frame) {
				yield return null;
			}
			
			_cameraShaker.Shake (0.7f, new Vector3 (4, 4, 0));
			
			count = _targets.Count;
			
			for (int i = 0; i < count; i++) {
				HitTarget (_caster, _targets [i], damageModifier, true, true);
			}

			// A brief flash at 75% white marks the second strike.
			_screenFlasher.FlashScreen (0.05f, new Color (1, 1, 1, 0.75f), false);

			while (anim.isPlaying) {
				yield return null;
			}

			anim.OnEnterFrame -= HandleOnEnterFrame;
		} else {
			GFAudioManager.instance.StopById("starAppear");
		}
		
		yield return StartCoroutine (_caster.movement.JumpToTimed(originalPosition, false));
		
		_caster.direction.direction = originalDirection;
		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault ();
	}

	protected override void EarlyBonusTap ()
	{
		base.EarlyBonusTap ();

		// Tap feedback appears at the averaged position of all targets.
		BattleMessage message = ObjectPool.instance.GetObjectByComponent<BattleMessage> ("BattleMessage", false);
		message.Show (BattleMessageType.Negative, "TOO_EARLY", BattleHelper.GetAveragePosition (_targets));
	}

	protected override void LateBonusTap ()
	{
		base.LateBonusTap ();
		
		BattleMessage message = ObjectPool.instance.GetObjectByComponent<BattleMessage> ("BattleMessage", false);
		message.Show (BattleMessageType.Negative, "TOO_LATE", BattleHelper.GetAveragePosition (_targets));
	}

	void HandleOnEnterFrame (int frame)
	{
		if (frame.Equals (animationSoundFrame)) {
			GFAudioManager.instance.PlayClip (animationSound);
		}
	}

	protected override void Reset ()
	{
		base.Reset ();

		// Returns the stars to the pool and drops the list, so Init must run again before the next
		// Play.
		for (int i = 0, count = tapStars.Count; i < count; i++) {
			ObjectPool.PoolObject2(tapStars[i].gameObject);
		}

		tapStars.Clear();
		tapStars = null;
	}
}

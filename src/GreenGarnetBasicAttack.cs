/*
 * Runs a two-part melee combo. The caster jumps to its target and lands a punch at punchHitFrame
 * of attack1_p1; unless that hit was blocked, an uppercut follows at uppercutHitFrame of
 * attack1_uc. The caster then jumps back and restores its position and facing. Before any
 * movement, Play schedules two star sounds from clip lengths; the second carries an id so it can
 * be stopped when a block ends the combo. Each hit has a defensive tap window DEFENSE_TIME before
 * it, and a shared frame handler plays a per-clip sound at a set frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GreenGarnetBasicAttack : ActionEffect {
	public float damageModifier = 1f;
	public AudioClip punchChargeSound;
	public AudioClip punchHitSound;
	public AudioClip uppercutSound;
	public int punchHitFrame = 15;
	public int uppercutHitFrame = 17;
	
	private BattleCharacter target;
	private Vector3 originalPosition;
	private Direction originalDirection;

	private Shaker _cameraShaker;
	private ScreenFlasher _screenFlasher;
	private TapStar tapStar;
	/// <summary>
	/// This pair is set before each clip, so the shared handler plays the charge sound at frame 1
	/// of the punch and the uppercut sound at frame 4.
	/// </summary>
	private AudioClip animationSound;
	private int animationSoundFrame;
	
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		target = _targets[0];
		originalPosition = _caster.transform.position;
		originalDirection = _caster.direction.direction;
		
		_cameraShaker = GameCamera.instance.screenShaker;
		_screenFlasher = GameCamera.instance.screenFlasher;
		
		tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap");
		tapStar.gameObject.SetActive(false);
	}
	
	public override IEnumerator Play()
	{
		_caster.animator.returnToDefault = false;
		// The first star delay is the whole jump clip plus punchHitFrame frames of attack1_p1. It
		// stays in step only while JumpToTimed lasts as long as the jump clip.
		float timeToHit = _caster.animator.GetClipByName("jump").anim.duration;
			timeToHit += punchHitFrame * _caster.animator.GetClipByName("attack1_p1").anim.frameDuration;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);
		// The second delay is the jump clip, the full punch clip and uppercutHitFrame frames of
		// attack1_uc.
		timeToHit = _caster.animator.GetClipByName("jump").anim.duration;
			timeToHit += _caster.animator.GetClipByName("attack1_p1").anim.duration;
			timeToHit += uppercutHitFrame * _caster.animator.GetClipByName("attack1_uc").anim.frameDuration;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, "starAppear", 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);
		
		// The camera move runs on the battle controller and is not awaited, so the jump starts
		// alongside it.
		_battleController.StartCoroutine(_actionCamera.In());
		
		yield return StartCoroutine(_caster.movement.JumpToTimed(target.frontPosition, true, true));
		// hitSound is a base field, set before each HitTarget call to pick that hit's sound.
		hitSound = punchHitSound;
		animationSound = punchChargeSound;
		animationSoundFrame = 1;
		_caster.animator.Play("attack1_p1");
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		anim.OnEnterFrame += HandleOnEnterFrame;
		
		float hitTime = punchHitFrame * anim.frameDuration;
			float blockStartTime = hitTime - DEFENSE_TIME;
			while (anim.currentTime < blockStartTime)
				yield return null;
			
			// The overflow is the time already past the opening, subtracted so the window still
			// closes on the punch frame.
			float overflow = anim.currentTime - blockStartTime;
			StartBonusCheck(DEFENSE_TIME - overflow, true);
			if (checkForBonusTap) {
				tapStar.Show(target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
		
		while (anim.currentFrame < punchHitFrame)
			yield return null;
			
		_cameraShaker.Shake(.2f, new Vector3(1, 1, 0));
		this.HitTarget(_caster, target, damageModifier);
		
		while (anim.isPlaying)
			yield return null;
		
		anim.OnEnterFrame -= HandleOnEnterFrame;		
		
		// The uppercut plays only if the punch's HitTarget did not end in a block.
		if (!lastHitBlocked) {
			// This hides the star left from the punch window before the uppercut window may show
			// it again.
			tapStar.gameObject.SetActive(false);
			animationSound = uppercutSound;
			animationSoundFrame = 4;
			_caster.animator.Play("attack1_uc");
			anim = _caster.animator.currentAnim;
			anim.OnEnterFrame += HandleOnEnterFrame;
			
			hitTime = uppercutHitFrame * anim.frameDuration;
				blockStartTime = hitTime - DEFENSE_TIME;
				while (anim.currentTime < blockStartTime)
					yield return null;
				
				overflow = anim.currentTime - blockStartTime;
				StartBonusCheck(DEFENSE_TIME - overflow, true);
				if (checkForBonusTap) {
					tapStar.Show(target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
				}
			
			while (anim.currentFrame < uppercutHitFrame)
				yield return null;
		
			_cameraShaker.Shake(.4f, new Vector3(2, 2, 0));
			this.HitTarget(_caster, target, damageModifier);
			
			_screenFlasher.FlashScreen(0.05f, new Color(1f, 1f, 1f, 0.75f));
			
			while (anim.isPlaying)
				yield return null;
			
			anim.OnEnterFrame -= HandleOnEnterFrame;
		}
		else {
			// With no uppercut, the second star sound scheduled under starAppear is stopped.
			GFAudioManager.instance.StopById("starAppear");
		}
		
		_battleController.StartCoroutine(_actionCamera.Out());
		
		yield return StartCoroutine(_caster.movement.JumpToTimed(originalPosition, false, false));
		_caster.direction.direction = originalDirection;
		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault();
	}
	
	protected override void EarlyBonusTap ()
	{
		base.EarlyBonusTap ();
			// The too-early message appears only for targets that can block.
			if (target.properties.canBlock) ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", target.center);
	}
	
	protected override void LateBonusTap ()
	{
		base.LateBonusTap ();
			if (target.properties.canBlock) ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", target.center);
	}
	
	private void HandleOnEnterFrame(int frame)
	{
		if (frame == animationSoundFrame) {
			GFAudioManager.instance.PlayClip(animationSound);
		}
	}
	
	protected override void Reset()
	{
		base.Reset();
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}

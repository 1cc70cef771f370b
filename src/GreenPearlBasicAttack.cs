/*
 * Runs a two-hit melee combo. The caster jumps to its target and hits at hit1Frame of attack1_p1;
 * unless that hit was blocked, it hits again at hit2Frame of attack1_p2. It then jumps back and
 * restores its facing. Each hit sets hitSound first and opens a defensive tap window DEFENSE_TIME
 * before it. Two star sounds are scheduled up front from clip lengths, and the second, tagged
 * starAppear, is stopped if the first hit is blocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GreenPearlBasicAttack : ActionEffect {
	public float damageModifier = 1f;
	public AudioClip hit1Sound;
	public AudioClip hit2Sound;
	public int hit1Frame = 20;
	public int hit2Frame = 13;
	
	private BattleCharacter target;
	private Vector3 originalPosition;
	private Direction originalDirection;

	private Shaker _cameraShaker;
	private ScreenFlasher _screenFlasher;
	private TapStar tapStar;
	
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
		// The first star waits for the whole jump clip plus hit1Frame frames of attack1_p1. With
		// 20 frames at 1/30 s, that is the jump plus about 0.67 s.
		float timeToHit = _caster.animator.GetClipByName("jump").anim.duration;
			timeToHit += hit1Frame * _caster.animator.GetClipByName("attack1_p1").anim.frameDuration;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);
		// The second star waits for the jump, the entire first clip, and hit2Frame frames of
		// attack1_p2.
		timeToHit = _caster.animator.GetClipByName("jump").anim.duration;
			timeToHit += _caster.animator.GetClipByName("attack1_p1").anim.duration;
			timeToHit += hit2Frame * _caster.animator.GetClipByName("attack1_p2").anim.frameDuration;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, "starAppear", 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);
		
		_battleController.StartCoroutine(_actionCamera.In());
		yield return StartCoroutine(_caster.movement.JumpToTimed(target.frontPosition, true, true));
		// The base hit uses hitSound, so it is set before each HitTarget call.
		hitSound = hit1Sound;
		_caster.animator.Play("attack1_p1");
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		
		float hitTime = hit1Frame * anim.frameDuration;
			float blockStartTime = hitTime - DEFENSE_TIME;
			while (anim.currentTime < blockStartTime)
				yield return null;
			
			// The overflow corrects for a late frame, so the window ends on hit1Frame.
			float overflow = anim.currentTime - blockStartTime;
			StartBonusCheck(DEFENSE_TIME - overflow, true);
			if (checkForBonusTap) {
				tapStar.Show(target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
		
		while (anim.currentFrame < hit1Frame)
			yield return null;
			
		// Both hits shake at intensity 4; the second shakes twice as long.
		_cameraShaker.Shake(.2f, new Vector3(4, 4, 0));
		this.HitTarget(_caster, target, damageModifier);
		
		while (anim.isPlaying)
			yield return null;
			
		
		// A blocked first hit skips the second clip altogether.
		if (!lastHitBlocked) {
			tapStar.gameObject.SetActive(false);
			hitSound = hit2Sound;
			_caster.animator.Play("attack1_p2");
			anim = _caster.animator.currentAnim;
			
			hitTime = hit2Frame * anim.frameDuration;
				blockStartTime = hitTime - DEFENSE_TIME;
				while (anim.currentTime < blockStartTime)
					yield return null;
				
				overflow = anim.currentTime - blockStartTime;
				StartBonusCheck(DEFENSE_TIME - overflow, true);
				if (checkForBonusTap) {
					tapStar.Show(target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
				}
			
			while (anim.currentFrame < hit2Frame)
				yield return null;
		
			_cameraShaker.Shake(.4f, new Vector3(4, 4, 0));
			this.HitTarget(_caster, target, damageModifier);
			
			// Only the second hit flashes the screen.
			_screenFlasher.FlashScreen(0.05f, new Color(1f, 1f, 1f, 0.75f));
			
			while (anim.isPlaying)
				yield return null;
		}
		else {
			GFAudioManager.instance.StopById("starAppear");
		}
		
		// The camera move back runs on the battle controller without waiting, while the jump home
		// is awaited.
		_battleController.StartCoroutine(_actionCamera.Out());
		
		yield return StartCoroutine(_caster.movement.JumpToTimed(originalPosition, false, false));
		_caster.direction.direction = originalDirection;
		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault();
	}
	
	protected override void EarlyBonusTap ()
	{
		base.EarlyBonusTap ();
			if (target.properties.canBlock) ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", target.center);
	}
	
	protected override void LateBonusTap ()
	{
		base.LateBonusTap ();
			if (target.properties.canBlock) ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", target.center);
	}
	
	protected override void Reset()
	{
		base.Reset();
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}

/*
 * Plays the beetle's stomp: the caster runs to a point in front of its target, plays the
 * stompAttack clip, and lands one hit when that clip enters hitFrame, then runs back and restores
 * its facing. Init captures the target, start position and facing, and takes a tap star from the
 * pool. Play uses them, and Reset returns the star. A defensive tap window opens DEFENSE_TIME
 * before the hit frame, and the two overrides handle early or late taps. The hit itself comes from
 * the frame-event handler, not from Play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GreenBeetleStompAttack : ActionEffect {
	public float damageModifier = 1f;
	public AudioClip attackSound;
	public int hitFrame = 35;
	public Vector3 shakeIntensity = new Vector3(2, 2, 0);
	/// <summary>
	/// The x part is applied against the target's facing: with directionVector.x of 1 and an x of
	/// 10, the run target moves 10 units toward negative x.
	/// </summary>
	public Vector3 positionOffset = Vector3.zero;

	private Shaker shaker;
	private BattleCharacter _target;
	private Vector3 _startPosition;
	private Direction _startDirection;
	
	protected TapStar tapStar;
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		shaker = GameCamera.instance.screenShaker;
		
		_target = targets[0];
		// Play returns the caster to this position and facing after the stomp.
		_startPosition = _caster.transform.position;
		_startDirection = _caster.direction.direction;
		
		tapStar = (TapStar)ObjectPool.instance.GetObjectForType("Gui_Star_Tap", false, Vector3.zero, false).GetComponent(typeof(TapStar));
	}
	
	public override IEnumerator Play()
	{
		_caster.animator.returnToDefault = false;
		// The delay is the run time plus hitFrame frames of stompAttack, so the star sound lands
		// with the hit. The destination here must match the RunTo call below, or the sound drifts
		// off the hit.
		float timeToHit = _caster.movement.GetRunTimeToPosition(_target.frontPosition + new Vector3(-_target.direction.directionVector.x * positionOffset.x, positionOffset.y, 0));
			timeToHit += hitFrame * _caster.animator.GetClipByName("stompAttack").anim.frameDuration;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset);
		
		yield return StartCoroutine(_caster.movement.RunTo(_target.frontPosition + new Vector3(-_target.direction.directionVector.x * positionOffset.x, positionOffset.y, 0)));
		GFAudioManager.instance.PlayClip(attackSound);
		_caster.animator.Play("stompAttack");
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		// The handler is attached only while this clip plays and is removed once it ends, so it
		// can fire the hit only during this stomp.
		anim.OnEnterFrame += OnEnterFrame;
		
		float hitTime = hitFrame * anim.frameDuration;
			// The window opens DEFENSE_TIME before the hit. For example, 35 frames at 1/30 s gives
			// a hitTime of about 1.167 s, and a DEFENSE_TIME of 0.3 would open the window at about
			// 0.867 s.
			float blockStartTime = hitTime - DEFENSE_TIME;
			while (anim.currentTime < blockStartTime)
				yield return null;
			
			// The loop checks once per frame, so currentTime may already be past the opening.
			// Subtracting the overflow keeps the window ending at the hit time.
			float overflow = anim.currentTime - blockStartTime;
			StartBonusCheck(DEFENSE_TIME - overflow, true);
			// The star is shown only when the bonus check left checkForBonusTap on.
			if (checkForBonusTap) {
				tapStar.Show(_target, DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
		
		while (anim.isPlaying)
			yield return null;
			
		anim.OnEnterFrame -= OnEnterFrame;
		
		yield return StartCoroutine(_caster.movement.RunTo(_startPosition));
		_caster.direction.direction = _startDirection;
		// returnToDefault was cleared at the start of Play and is restored here before the default
		// clip plays.
		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault();
	}
	
	protected override void EarlyBonusTap ()
	{
		base.EarlyBonusTap ();
			// The too-early message appears only for targets that can block.
			if (_target.properties.canBlock) ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_EARLY", _target.center);
	}
	
	protected override void LateBonusTap ()
	{
		base.LateBonusTap ();
			if (_target.properties.canBlock) ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage").Show(BattleMessageType.Negative, "TOO_LATE", _target.center);
	}
	
	private void OnEnterFrame(int frame)
	{
		// This runs once per stomp, on the entry into hitFrame: a half-second shake at
		// shakeIntensity, then the damage.
		if (frame == hitFrame) {
			shaker.Shake(.5f, shakeIntensity);
			this.HitTarget(_caster, _target, damageModifier);
		}
	}
	
	protected override void Reset()
	{
		// Outside play mode Reset returns early, leaving the pool and tapStar untouched.
		if (!Application.isPlaying) return;
		
		base.Reset();
		// Pools the star first and then drops the reference to it.
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}

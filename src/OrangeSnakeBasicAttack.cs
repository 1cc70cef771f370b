/*
 * Runs the caster to the front of a single target and plays its attack animation. Every entry in
 * hitFrames is one hit, and each hit gets a timed defensive tap-star window that closes on that
 * hit's frame. When the last hit was not blocked, a poisonChance roll may add Poison. The caster
 * then runs back to its saved position and facing. The tap star is taken from the pool in Init and
 * returned to it in Reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OrangeSnakeBasicAttack : ActionEffect
{
	public float damageModifier = 1f;
	public float poisonChance = 0.5f;
	public int numTurns = 3;

	public AudioClip attackSound;

	/// <summary>
	/// Frame numbers in the attack clip, one per hit, taken in list order, so they should be
	/// ascending.
	/// </summary>
	public List<int> hitFrames;

	private BattleCharacter _target;
	private Vector3 _startPosition;
	private Direction _startDirection;

	protected TapStar tapStar;

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_target = _targets[0];
		// Saved before any movement so the final RunTo can restore both position and facing.
		_startPosition = _caster.transform.position;
		_startDirection = _caster.direction.direction;

		// prep tap star
		tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap").GetComponent<TapStar>();
	}

	public override IEnumerator Play()
	{
		// Keeps the animator from falling back to its default clip between the run, the attack and
		// the return.
		_caster.animator.returnToDefault = false;

		// show tap stars for all the upcoming hits
		int len = hitFrames.Count;
		for (int a = 0; a < len; a++)
		{
			// Star sounds are queued ahead as delays from now: run time plus hit frame times frame
			// length. For example, a 0.5s run and hit frame 10 at 0.04s per frame give 0.9s, plus
			// the offset.
			float time = _caster.movement.GetRunTimeToPosition(_target.frontPosition);
			time += hitFrames[a] * _caster.animator.GetClipByName("attack").anim.frameDuration;
			GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, time + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
		}
		
		yield return StartCoroutine(_caster.movement.RunTo(_target.frontPosition));
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		_caster.animator.Play("attack");
		
		AEAnimationTk2d anim = _caster.animator.currentAnim;

		int hitFrameIndex = 0;
		while (hitFrameIndex < hitFrames.Count)
		{
			int hitFrame = hitFrames[hitFrameIndex];
			
			float hitTime = hitFrame * anim.frameDuration;
			// The block window opens DEFENSE_TIME before the hit frame's time.
			float blockStartTime = hitTime - ActionEffect.DEFENSE_TIME;
			
			while (anim.currentTime < blockStartTime)
			{
				yield return null;
			}
			
			// if needed, hide what was previously shown
			tapStar.gameObject.SetActive(false);
			
			// If a frame step overshot blockStartTime, the window is shortened by the overshoot so
			// that it still ends at the hit time.
			float overflow = anim.currentTime - blockStartTime;
			StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
			
			// The star is shown only when StartBonusCheck left the bonus check active.
			if (checkForBonusTap)
			{
				tapStar.Show(_target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
			}
			
			while (anim.currentFrame < hitFrame)
			{
				yield return null;
			}

			HitTarget(_caster, _target, damageModifier, true, true);
			
			hitFrameIndex++;
		}
		
		// lastHitBlocked reflects only the final hit, so blocking earlier hits does not prevent
		// poison.
		if (!lastHitBlocked && Random.value <= poisonChance)
		{
			_target.AddStatusEffect(typeof(Poison), numTurns);
		}
		
		while(anim.isPlaying)
		{
			yield return null;
		}
		
		yield return StartCoroutine(_caster.movement.RunTo(_startPosition, _startDirection));
		
		_caster.animator.returnToDefault = true;
		_caster.animator.PlayDefault();
	}

	protected override void EarlyBonusTap()
	{
		base.EarlyBonusTap();
		
		// The early and late messages appear only for targets that can block.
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
		
		// Returns the pooled tap star taken in Init; Reset must run after Init or tapStar is null.
		ObjectPool.PoolObject2(tapStar.gameObject, false);
		tapStar = null;
	}
}

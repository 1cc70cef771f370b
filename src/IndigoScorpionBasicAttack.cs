/*
 * A melee attack that runs the caster to the target's front, plays attack, deals damage on
 * hitFrame, then runs back and restores the starting facing. Init records the start position and
 * direction before anything moves. Damage comes from an OnEnterFrame handler attached to the clip,
 * while Play opens the defensive tap window by watching the clip's time.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class IndigoScorpionBasicAttack : ActionEffect
{
	public AudioClip attackSound;

	public float damageModifier = 1f;

	public int hitFrame;

	private BattleCharacter _target;

	private Vector3 _startPosition;

	private Direction _startDirection;

	private AfterEffectAnimation anim;

	protected TapStar tapStar;

	public IndigoScorpionBasicAttack()
		: base()
	{
	}

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		_target = _targets[0];
		_startPosition = _caster.transform.position;
		_startDirection = _caster.direction.direction;
		tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap").GetComponent<TapStar>();
	}

	public override IEnumerator Play()
	{
		// Off for the whole sequence and turned back on at the end, where the default clip is also
		// played explicitly.
		_caster.animator.returnToDefault = false;
		// The star sound is timed to the hit: the run time to the target plus hitFrame frames of
		// the attack clip.
		float timeToHit = _caster.movement.GetRunTimeToPosition(_target.frontPosition);
		timeToHit += _caster.animator.GetClipByName("attack").anim.frameDuration * hitFrame;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
		yield return _battleController.StartCoroutine(_caster.movement.RunTo(_target.frontPosition));
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		_caster.animator.Play("attack", false, true, false);
		anim = _caster.animator.currentClip.anim;
		anim.OnEnterFrame += OnEnterFrame;
		float hitTime = hitFrame * anim.frameDuration;
		// The window is timed on clip time. It opens DEFENSE_TIME before hitFrame and is shortened
		// by any frame overshoot, so it still ends at the hit.
		float blockStartTime = hitTime - ActionEffect.DEFENSE_TIME;
		while (anim.currentTime < blockStartTime)
		{
			yield return null;
		}
		float overflow = anim.currentTime - blockStartTime;
		StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
		if (checkForBonusTap)
		{
			tapStar.Show(_target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
		}
		while (anim.isPlaying)
		{
			yield return null;
		}
		// Detached once the clip ends so that later plays of the same clip do not call this
		// effect's handler again.
		anim.OnEnterFrame -= OnEnterFrame;
		yield return _battleController.StartCoroutine(_caster.movement.RunTo(_startPosition));
		_caster.direction.direction = _startDirection;
		_caster.animator.returnToDefault = true;
		_caster.animator.Play(_caster.animator.defaultClip.name, false, true, false);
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

	protected virtual void OnEnterFrame(int frame)
	{
		// Damage lands only when the clip enters hitFrame itself.
		if (frame == hitFrame)
		{
			HitTarget(_caster, _target, damageModifier, true);
		}
	}

	protected override void Reset()
	{
		base.Reset();
		ObjectPool.PoolObject2(tapStar.gameObject);
		tapStar = null;
	}
}

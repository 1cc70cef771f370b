/*
 * Drives a buried caster's attack. It runs underground to 5 units below the target and plays the
 * attack, which deals damage when the animation enters hitFrame. It then runs back to where it
 * started, faces its old direction and plays its pop-up. A defensive tap window is timed to close
 * at the hit frame; how it opens depends on whether the hit comes sooner than DEFENSE_TIME after
 * the attack starts. Init must run first to set the caster as BuriedBC, the target and the pooled
 * tap star.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class IndigoMoleAttack : ActionEffect
{
	public int hitFrame;
	public AudioClip attackSound;
	public float damageModifier = 1f;
	private BuriedBC _buriedBC;
	private BattleCharacter _target;
	private Vector3 _originalPosition;
	private Direction _originalDirection;
	protected TapStar tapStar;
	
	public override void Init(BattleCharacter caster, System.Collections.Generic.List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		_buriedBC = _caster as BuriedBC;
		_target = targets[0];
		
		tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap", false).GetComponent<TapStar>();
	}
	
	public override IEnumerator Play()
	{
		// The predicted hit time is the run time plus hitFrame frames of the attack clip; it is
		// used to delay the star sound.
		float timeToHit = _caster.movement.GetRunTimeToPosition(_target.transform.position + new Vector3(0f, -5, 0f));
		timeToHit += hitFrame * _buriedBC.animator.GetClipByName("attack").anim.frameDuration;
		GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);		
		
		// The start position and facing are saved before the run so the return trip can restore
		// both.
		_originalPosition = _buriedBC.transform.position;
		_originalDirection = _buriedBC.direction.direction;
		yield return StartCoroutine(_buriedBC.movement.RunTo(_target.transform.position + new Vector3(0f, -5, 0f)));
		
		float hitTime = hitFrame * _buriedBC.animator.GetClipByName("attack").anim.frameDuration;
		// Short windup: the window opens at once for the full DEFENSE_TIME and the attack starts
		// DEFENSE_TIME minus hitTime later; e.g. 0.5 s and 0.2 s wait 0.3 s, so the hit lands as
		// the window ends.
		if (hitTime <= DEFENSE_TIME)
		{
			StartBonusCheck(DEFENSE_TIME, true);
			if (checkForBonusTap)
			{
				tapStar.Show(_target, DEFENSE_TIME, this,	TapStarType.Defensive);
			}
			
			yield return new WaitForSeconds(DEFENSE_TIME - hitTime);
			
			GFAudioManager.instance.PlayClip(attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
			_buriedBC.animator.Play("attack");
			
			AEAnimationTk2d anim = _buriedBC.animator.currentAnim;			
			anim.OnEnterFrame += HandleEnterFrame;
			
			while (anim.isPlaying) yield return null;
			anim.OnEnterFrame -= HandleEnterFrame;
		}
		else
		{
			GFAudioManager.instance.PlayClip(attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
			_buriedBC.animator.Play("attack");
			
			AEAnimationTk2d anim = _buriedBC.animator.currentAnim;			
			anim.OnEnterFrame += HandleEnterFrame;
			
			// Long windup: the attack plays at once and the window opens DEFENSE_TIME before the
			// hit frame, trimmed by any overshoot.
			float blockStartTime = hitTime - DEFENSE_TIME;
			while (anim.currentTime < blockStartTime) yield return null;

			float overflow = anim.currentTime - blockStartTime;
			StartBonusCheck(DEFENSE_TIME - overflow, true);
			if (checkForBonusTap)
			{
				tapStar.Show(_target, DEFENSE_TIME - overflow, this,	TapStarType.Defensive);
			}
			
			while (anim.isPlaying) yield return null;
			anim.OnEnterFrame -= HandleEnterFrame;
		}
		
		yield return StartCoroutine(_buriedBC.movement.RunTo(_originalPosition, _originalDirection));
		_buriedBC.PlayPopup();
		
		yield return StartCoroutine(_buriedBC.WaitForCurrentSequence());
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
	
	/// <summary>
	/// Damage comes from this frame event, not from Play, and only while Play keeps it subscribed
	/// during the attack clip.
	/// </summary>
	private void HandleEnterFrame(int frame)
	{
		if (frame.Equals(hitFrame))
		{
			HitTarget(_caster, _target, damageModifier);
		}
	}

	protected override void Reset()
	{
		base.Reset();

		ObjectPool.PoolObject2(tapStar.gameObject);
		tapStar = null;
	}
}

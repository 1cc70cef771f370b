using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Transforms the caster, runs the bell mini-game and plays one of three attacks by the number of
/// bells hit. The caster then turns back and jumps home. Only the first target is ever hit.
/// </summary>
public class AmethystPurplePuma : ActionEffect
{
	public int startRoarFrame;												// on this anim frame, before jumping, start screen shaking
	public List<int> attack1HitFrames,										// list of anim frames for attack1 state on which to damage
					 attack2HitFrames,										// list of anim frames for attack2 state on which to damage
					 attack3HitFrames;										// list of anim frames for attack3 state on which to damage
	public List<AudioClip> transformSounds;
	public AudioClip attackSound;
	public AudioClip detransformSound;
	
	public float damageMultiplier = 1.0f;									// attack power will be multiplied by this
	public float attackDownChance = 1.0f;									// chance for hit to inflict Attack Down status effect
	public float jumpBackTimeScale = 0.75f;									// scale idle transform anim by this number when playing on the jump back
	public int startJumpFrame = 25;											// on this frame in the attack anim, jump to target
	public int endJumpFrame = 38;											// on this anim frame, position should be exactly target.frontPosition
	
	Shaker screenShaker;
	int _upgradeLevel;
	
	BattleCharacter target;
	Vector3 startPosition;
	AmethystPurplePumaGUI purplePumaGUI;
	AEClipTemplate prevDefaultClip;
	List<int> curHitFrames;
	int lastHitFrame;
	bool isInterrupted;
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		
		screenShaker = GameCamera.instance.screenShaker;
		// _targets must hold at least one entry; any others are ignored.
		target = _targets[0];
		startPosition = _caster.transform.position;
		
		purplePumaGUI = ObjectPool.instance.GetObjectByComponent<AmethystPurplePumaGUI>("AmethystPurplePumaGUI", false);
		
		_upgradeLevel = _caster.GetAbilityUpgradeLevel(_action);
		isInterrupted = false;
	}
	
	public override IEnumerator Play()
	{
		// start playing sound/animation
		StartCoroutine(base.Play());
		
		// fade in
		((AEAnimationControllerTk2dNew)_caster.animator).tintColor = new Color(1f,1f,1f,0f);
		Holoville.HOTween.Tweener tween = Holoville.HOTween.HOTween.To(_caster.animator, 0.2f, new Holoville.HOTween.TweenParms().Prop("tintColor", Color.white));
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// set idleAnim as defaultClip
		prevDefaultClip = _caster.animator.defaultClip;
		_caster.animator.defaultClip = _caster.animator.GetClipByName("purplePuma_idle");
		
		// do transformation
		_caster.animator.Play("purplePuma_transform", false, true, false);
		if (transformSounds.Count > 0)
			GFAudioManager.instance.PlayClip(transformSounds[Random.Range(0, transformSounds.Count)], 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.isPlaying == true) 
			yield return null;
		
		
		// fade out
		tween = Holoville.HOTween.HOTween.To(_caster.animator, 0.2f, new Holoville.HOTween.TweenParms().Prop("tintColor", new Color(1f,1f,1f,0f)));
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// do Bell Hit GUI
		purplePumaGUI.transform.parent = GUICamera.instance.anchorLowerCenter;
		purplePumaGUI.transform.localPosition = new Vector3(0f, 100f, 0f);
		purplePumaGUI.Show();
		yield return new WaitForSeconds(0.25f);
		yield return StartCoroutine(purplePumaGUI.PlayBellRounds());
		
		// play attack animation
		string attackAnim = null;
		// Any count other than 1 to 3 (for example zero bells) leaves attackAnim null. The attack
		// is then skipped, no damage is dealt and curHitFrames stays null.
		switch (purplePumaGUI.numBellsHit)
		{
		case 1:
			attackAnim = "purplePuma_attack1";
			curHitFrames = attack1HitFrames;
			break;
		case 2:
			attackAnim = "purplePuma_attack2";
			curHitFrames = attack2HitFrames;
			break;
		case 3:
			attackAnim = "purplePuma_attack3";
			curHitFrames = attack3HitFrames;
			break;
		}
		if (attackAnim != null)
		{
			// The last entry counts as the final hit, so each hit-frame list must be non-empty and
			// end with its finishing frame.
			lastHitFrame = curHitFrames[curHitFrames.Count - 1];
			
			_caster.animator.Play(attackAnim, false, true, false);
			anim = _caster.animator.currentAnim;
			// Subscribe before any frame plays so that no hit frame is missed. The handler is
			// removed once the anim ends or is interrupted.
			anim.OnEnterFrame += HandleOnEnterFrame;
			GFAudioManager.instance.PlayClip(attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
			
			// shake screen at specified interval
			while (anim.currentFrame < startRoarFrame)
				yield return null;
			screenShaker.StartShaking(new Vector3(3f, 3f, 0f), false);
			
			while (anim.currentFrame < startJumpFrame)
				yield return null;
			screenShaker.StopShake();
			
			// jump forward
			tween = Holoville.HOTween.HOTween.To(_caster.transform, (endJumpFrame - startJumpFrame) * anim.frameDuration, new Holoville.HOTween.TweenParms().Prop("position", target.frontPosition).Ease(Holoville.HOTween.EaseType.Linear));
			yield return StartCoroutine(tween.WaitForCompletion());
			
			// wait for anim to complete
			anim = _caster.animator.currentAnim;
			// isInterrupted is set by HandleOnEnterFrame when the target reflects damage, cutting
			// the attack short.
			while (anim.isPlaying == true && !isInterrupted)
				yield return null;
			// stop listening for hit frames
			anim.OnEnterFrame -= HandleOnEnterFrame;
			
			if (target.stats.isDead == true)
				target.MarkAsDead();
		}
		
		if (isInterrupted == true)
		{
			_caster.animator.defaultClip = prevDefaultClip;
			_caster.PlayHit();
			yield return StartCoroutine(_caster.WaitForCurrentSequence());
		} else
		{
			// fade in
			((AEAnimationControllerTk2dNew)_caster.animator).tintColor = new Color(1f,1f,1f,0f);
			tween = Holoville.HOTween.HOTween.To(_caster.animator, 0.2f, new Holoville.HOTween.TweenParms().Prop("tintColor", Color.white));
			yield return StartCoroutine(tween.WaitForCompletion());
			
			// back and forth: do transformation
			_caster.animator.defaultClip = prevDefaultClip;
			AEClipTemplate transformClip = _caster.animator.GetClipByName("purplePuma_transform");
			// The transform clip is played backwards from its last frame to undo the
			// transformation. PlayBackwards is cleared again below, because the clip is fetched by
			// name and used forward at the next transform.
			transformClip.anim.PlayBackwards = true;
			_caster.animator.PlayFromFrame(transformClip.name, transformClip.anim.lastFrame, true);
			
			GFAudioManager.instance.PlayClip(detransformSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
			anim = _caster.animator.currentAnim;
			while (anim.isPlaying == true) 
				yield return null;
			
			// fade out
			tween = Holoville.HOTween.HOTween.To(_caster.animator, 0.2f, new Holoville.HOTween.TweenParms().Prop("tintColor", new Color(1f,1f,1f,0f)));
			yield return StartCoroutine(tween.WaitForCompletion());
			
			transformClip.anim.PlayBackwards = false;
		}
		
		// then transition back
		yield return StartCoroutine(_caster.movement.JumpToTimed(startPosition, false, false, jumpBackTimeScale));
	}
	
	void HandleOnEnterFrame (int frame)
	{
		// Frames not listed as hit frames deal no damage.
		if (curHitFrames.Contains(frame) == true)
		{
			// hit them for damage
			HitTarget(_caster, target, damageMultiplier + _caster.GetAbilityDamageBonus(_action));
			
			// A reflecting target stops the rest of this hit: no shield break, status effect or
			// shake.
			if (target.GetComponent<ReflectDamage>() != null)
			{
				isInterrupted = true;
				return;
			}
			
			// With an upgrade, the shield also breaks on the first hit frame, not only the last.
			if (frame == curHitFrames[0] &&  _upgradeLevel >= 1 && target is ShieldedBC && ((ShieldedBC)target).isShielded == true)
				((ShieldedBC)target).PlayShieldBreak();
			
			if (frame == lastHitFrame)
			{
				screenShaker.Shake(0.5f, new Vector3(6f, 6f, 0f), true, 1f);
				
				// Random.value lies in 0..1, so the default chance of 1.0 always applies Attack
				// Down, here for 3.
				if (Random.value <= attackDownChance)
					target.AddStatusEffect(typeof(AttackDown), 3, string.Empty);
				
				if (_upgradeLevel >= 1 && target is ShieldedBC && ((ShieldedBC)target).isShielded == true)
					((ShieldedBC)target).PlayShieldBreak();
			} else
			{
				screenShaker.Shake(0.5f, new Vector3(2f, 2f, 0f), true, 1f);
			}
		}
	}
	
	/// <summary>
	/// Returns the pooled GUI. curHitFrames is cleared so that a stale list is not reused on the
	/// next Init.
	/// </summary>
	protected override void Reset ()
	{
		base.Reset();
		
		// return to pool
		ObjectPool.PoolObject2(purplePumaGUI.gameObject, false);
		purplePumaGUI = null;
		
		curHitFrames = null;
	}
}

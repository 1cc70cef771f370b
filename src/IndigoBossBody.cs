/*
 * Boss body that drives three tail gems and tracks minions. Its hit, intro, idle, death and birth
 * sequences play a clip on the body and on the tails, then wait on the body clip. Minions take the
 * first free transform in minionPositions and release it when their Death event fires. On death
 * the body and living tails are marked and tinted over the death clip, then the body resets and
 * its parent object goes back to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Glow;

public class IndigoBossBody : BattleCharacter
{
	public IndigoBossTailGem tail1;
	public IndigoBossTailGem tail2;
	public IndigoBossTailGem tail3;

	public List<Transform> minionPositions;
	public int maxMinions = 2;

	private List<BattleCharacter> _minions = new List<BattleCharacter>();
	/// <summary>
	/// Maps each occupied spawn transform to the minion standing there; a transform missing from
	/// the keys is free.
	/// </summary>
	private Dictionary<Transform, BattleCharacter> _occupiedMinionPositions = new Dictionary<Transform, BattleCharacter>();

	protected override IEnumerator PlayHitSequence()
	{
		animator.Play("hit", true);

		// Tails play a different clip name from the body, and dead tails are skipped.
		PlayPartsAnimations("hit_main");

		if(effects.hitParticlePrefab != null)
		{
			// The particle spawns at the centre of the animator's 2D collider bounds and is turned
			// 270 degrees about Y when facing East, 90 otherwise.
			GameObject particleObj = ObjectPool.instance.GetObjectForType(effects.hitParticlePrefab.name, false, animator.GetComponent<Collider2D>().bounds.center, true);

			if (direction.direction == Direction.East)
			{
				particleObj.transform.localRotation = Quaternion.Euler(0.0f, 270.0f, 0.0f);
			}
			else
			{
				particleObj.transform.localRotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
			}
		}

		AEAnimationTk2d anim = animator.currentAnim;

		while(anim.isPlaying)
		{
			yield return null;
		}

		StopCurrentSequence(true);
	}

	public void PlayIntro()
	{
		if(ignoreSequences)
			return;
		
		StopCurrentSequence(true);
		curSequence = PlayIntroSequence();
		
		BattleController.instance.StartCoroutine(curSequence);
	}

	protected IEnumerator PlayIntroSequence()
	{
		animator.Play("intro");

		PlayPartsAnimations("intro");

		AEAnimationTk2d anim = animator.currentAnim;

		while(anim.isPlaying)
		{
			yield return null;
		}

		StopCurrentSequence(true);
	}

	protected override IEnumerator PlayIdleSequence(bool forcePlay = true)
	{
		// Unlike PlayPartsAnimations, this also sets dead tails back to their default clips.
		animator.PlayDefault(forcePlay);

		tail1.tailAnimator.PlayDefault(forcePlay);
		tail1.animator.PlayDefault(forcePlay);

		tail2.tailAnimator.PlayDefault(forcePlay);
		tail2.animator.PlayDefault(forcePlay);

		tail3.tailAnimator.PlayDefault(forcePlay);
		tail3.animator.PlayDefault(forcePlay);

		StopCurrentSequence(true);

		yield break;
	}

	protected override IEnumerator PlayDeathSequence()
	{
		animator.returnToDefault = false;
		animator.Play("death", false);

		PlayPartsAnimations("death_main");

		if(sounds.deathSounds.Count > 0)
			GFAudioManager.instance.PlayClip(sounds.deathSounds[UnityEngine.Random.Range(0, sounds.deathSounds.Count)]);

		AEAnimationTk2d anim = animator.currentAnim;

		//stop previous tinting

		if(hurtTween != null)
		{
			hurtTween.Kill();
			hurtTween = null;
		}

		// Pending tint tweens are killed from the last entry back, emptying _tintTweens before the
		// death tint is set.
		if(_curTintTween != null)
		{
			while(_tintTweens.Count > 0)
			{
				_tintTweens[_tintTweens.Count - 1].tween.Kill();
				_tintTweens.RemoveAt(_tintTweens.Count - 1);
			}
			_curTintTween = null;
		}

		//tint out body
		(animator as AEAnimationControllerTk2dNew).tintColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		// tintColor goes from white at zero alpha to opaque white over exactly the death clip's
		// duration, so the fade ends with the clip.
		HOTween.To(animator as AEAnimationControllerTk2dNew, anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));

		// Each living tail is marked dead and given the same tint tween on both of its animators;
		// tails already dead are left alone.
		if(!tail1.stats.isDead)
		{
			tail1.MarkAsDead();
			(tail1.animator as AEAnimationControllerTk2dNew).tintColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			(tail1.tailAnimator as AEAnimationControllerTk2dNew).tintColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			HOTween.To(tail1.animator as AEAnimationControllerTk2dNew, anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));
			HOTween.To(tail1.tailAnimator as AEAnimationControllerTk2dNew, anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));
		}

		if(!tail2.stats.isDead)
		{
			tail2.MarkAsDead();
			(tail2.animator as AEAnimationControllerTk2dNew).tintColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			(tail2.tailAnimator as AEAnimationControllerTk2dNew).tintColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			HOTween.To(tail2.animator as AEAnimationControllerTk2dNew, anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));
			HOTween.To(tail2.tailAnimator as AEAnimationControllerTk2dNew, anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));
		}

		if(!tail3.stats.isDead)
		{
			tail3.MarkAsDead();
			(tail3.animator as AEAnimationControllerTk2dNew).tintColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			(tail3.tailAnimator as AEAnimationControllerTk2dNew).tintColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			HOTween.To(tail3.animator as AEAnimationControllerTk2dNew, anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));
			HOTween.To(tail3.tailAnimator as AEAnimationControllerTk2dNew, anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));
		}

		while(anim.isPlaying)
		{
			yield return null;
		}

		// After the clip, Reset resets and reactivates the tails and empties the minion list, then
		// the parent object is returned to the pool rather than only this body.
		Reset();
		ObjectPool.PoolObject2(transform.parent.gameObject, false);

		StopCurrentSequence(true);
	}

	public void PlayBirthBaby()
	{
		if(ignoreSequences)
			return;
		
		StopCurrentSequence(true);
		curSequence = PlayBirthBabySequence();

		BattleController.instance.StartCoroutine(curSequence);
	}

	protected IEnumerator PlayBirthBabySequence()
	{
		animator.Play("birthBaby");
		
		// Each tail runs its own birth sequence; the body waits only on its own clip.
		tail1.PlayBirthBaby();
		tail2.PlayBirthBaby();
		tail3.PlayBirthBaby();

		AEAnimationTk2d anim = animator.currentAnim;

		while(anim.isPlaying)
		{
			yield return null;
		}

		StopCurrentSequence(true);
	}

	protected override void UpdateIdleState()
	{
		base.UpdateIdleState();

		// Tails are forced to refresh whenever the body refreshes its idle state.
		tail1.ForceUpdateIdleState();
		tail2.ForceUpdateIdleState();
		tail3.ForceUpdateIdleState();
	}

	public void AddMinion(BattleCharacter minion)
	{
		// This Death subscription is removed again in HandleMinionDeath.
		minion.Death += HandleMinionDeath;
		_minions.Add(minion);

		// Positions are tried in list order: with slots A and B and A taken, the minion gets B. If
		// every slot is taken the minion is still listed but has no position, and
		// GetMinionPosition returns null for it.
		for(int i = 0, count = minionPositions.Count; i < count; i++)
		{
			if(!_occupiedMinionPositions.ContainsKey(minionPositions[i]))
			{
				_occupiedMinionPositions.Add(minionPositions[i], minion);
				break;
			}
		}
	}

	public Transform GetMinionPosition(BattleCharacter minion)
	{
		// Linear search over the occupied slots; returns null for a minion without a slot.
		foreach(Transform key in _occupiedMinionPositions.Keys)
		{
			if(_occupiedMinionPositions[key] == minion)
			{
				return key;
			}
		}

		return null;
	}

	private void HandleMinionDeath(BattleCharacter obj)
	{
		obj.Death -= HandleMinionDeath;

		_minions.Remove(obj);

		foreach(Transform key in _occupiedMinionPositions.Keys)
		{
			if(_occupiedMinionPositions[key] == obj)
			{
				// Breaking straight after Remove matters: enumerating Keys further after changing
				// the dictionary would throw InvalidOperationException.
				_occupiedMinionPositions.Remove(key);
				break;
			}
		}
	}

	public override void Reset ()
	{
		base.Reset();

		tail1.Reset();
		tail2.Reset();
		tail3.Reset();

		tail1.gameObject.SetActive(true);
		tail2.gameObject.SetActive(true);
		tail3.gameObject.SetActive(true);

		_minions.Clear();
	}

	private void PlayPartsAnimations(string clipName)
	{
		if(!tail1.stats.isDead)
		{
			tail1.tailAnimator.Play(clipName, true);
			tail1.animator.Play(clipName, true);
		}

		if(!tail2.stats.isDead)
		{
			tail2.tailAnimator.Play(clipName, true);
			tail2.animator.Play(clipName, true);
		}

		if(!tail3.stats.isDead)
		{
			tail3.tailAnimator.Play(clipName, true);
			tail3.animator.Play(clipName, true);
		}
	}

	public int minionCount
	{
		get
		{
			return _minions.Count;
		}
	}

	public List<BattleCharacter> minions
	{
		get
		{
			return _minions;
		}
	}

	/// <summary>
	/// Counts the tails not marked dead, from 0 to 3.
	/// </summary>
	public int tailCount
	{
		get
		{
			int alive = 0;
			if(!tail1.stats.isDead)
			{
				alive++;
			}

			if(!tail2.stats.isDead)
			{
				alive++;
			}

			if(!tail3.stats.isDead)
			{
				alive++;
			}

			return alive;
		}
	}
}

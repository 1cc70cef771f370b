/*
 * Battle character for a gem whose death and revive are staged visually. Death hides the sprites,
 * disables the animator and places a pooled GemDeath object at the character. Revive returns that
 * object to the pool, re-enables the sprites, plays the revive clip and fades a white tint out.
 * The Revive event fires as reviving starts, ReviveComplete after FinishRevive restores the idle
 * state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Glow;

public class GemBC : BattleCharacter
{
	public Character character;
	private GemDeath _gemDeath;

	public List<AudioClip> reviveSounds;
	public List<AudioClip> insufficientHarmonySounds;
	public List<AudioClip> alexandriteSuccessSounds;
	public List<AudioClip> alexandriteFailSounds;
	public List<string> givenItemSounds;

	public event Action<GemBC> Revive;
	public event Action<GemBC> ReviveComplete;

	protected Tweener reviveTween;

	protected override void Awake()
	{		
		base.Awake();

		// Only the red and alpha channels of the inherited hurt tint are changed.
		hurtTintColor.r = 1.0f;
		hurtTintColor.a = 0.4f;
	}

	protected override IEnumerator PlayDeathSequence()
	{
		_gemDeath = ObjectPool.instance.GetObjectByComponent<GemDeath>("Gem_Death", false);
		_gemDeath.gemCharacter = this;

		_gemDeath.transform.position = transform.position;
		_gemDeath.gameObject.SetActive(true);

		(animator as AEAnimationControllerTk2dNew).spritesHolder.gameObject.SetActive(false);
		animator.enabled = false;

		// Random.Range with ints excludes the upper bound, so with three clips the index is 0, 1
		// or 2; an empty list plays nothing.
		if(sounds.deathSounds.Count > 0)
			GFAudioManager.instance.PlayClip(sounds.deathSounds[UnityEngine.Random.Range(0, sounds.deathSounds.Count)]);

		yield return new WaitForSeconds(1.0f);

		StopCurrentSequence(true);
	}

	protected override void FinishDeath()
	{
		if(deathTween != null)
		{
			deathTween.Kill();
			deathTween = null;
		}

		if(hurtTween != null)
		{
			hurtTween.Kill();
			hurtTween = null;
			(animator as AEAnimationControllerTk2dNew).UseOriginalMaterial();
		}

		if(_curTintTween != null)
		{
			// Tint tweens are killed from the end of the list, so each RemoveAt drops the last
			// entry.
			while(_tintTweens.Count > 0)
			{
				_tintTweens[_tintTweens.Count - 1].tween.Kill();
				_tintTweens.RemoveAt(_tintTweens.Count - 1);
			}
			_curTintTween = null;

			(animator as AEAnimationControllerTk2dNew).UseOriginalMaterial();
		}
		
		OnDeathComplete();
	}

	public void PlayRevive()
	{
		if(ignoreSequences)
			return;
		
		StopCurrentSequence();
		curSequence = PlayReviveSequence();
		finishSequence = FinishRevive;
		BattleController.instance.StartCoroutine(curSequence);
	}

	protected IEnumerator PlayReviveSequence()
	{
		if(Revive != null)
			Revive(this);

		// The death object is pooled here and again in FinishRevive; nulling it after the first
		// return keeps the second from pooling it twice.
		if(_gemDeath != null)
		{
			_gemDeath.gemCharacter = null;
			ObjectPool.PoolObject2(_gemDeath.gameObject, false);
			_gemDeath = null;
		}

		animator.enabled = true;
		(animator as AEAnimationControllerTk2dNew).spritesHolder.gameObject.SetActive(true);

		animator.Play("revive");

		if(reviveSounds.Count > 0)
			GFAudioManager.instance.PlayClip(reviveSounds[UnityEngine.Random.Range(0, reviveSounds.Count)]);

		(animator as AEAnimationControllerTk2dNew).tintColor = Color.white;
		yield return new WaitForSeconds(1.25f);

		// After the 1.25 second hold, the tint fades from white to zero alpha over 0.5 seconds.
		reviveTween = HOTween.To(animator, 0.5f, new TweenParms().Prop("tintColor", new Color(1.0f, 1.0f, 1.0f, 0.0f)).Ease(EaseType.EaseInSine));

		AEAnimationTk2d anim = animator.currentAnim;

		// The sequence ends only once both the tint tween and the revive clip are done.
		while(!reviveTween.isComplete || anim.isPlaying)
		{
			yield return null;
		}

		reviveTween = null;

		StopCurrentSequence();
	}

	protected void FinishRevive()
	{
		if(reviveTween != null)
		{
			reviveTween.Kill();
			reviveTween = null;
		}

		if(_gemDeath != null)
		{
			_gemDeath.gemCharacter = null;
			ObjectPool.PoolObject2(_gemDeath.gameObject, false);
			_gemDeath = null;
		}

		(animator as AEAnimationControllerTk2dNew).UseOriginalMaterial();
		UpdateIdleState();
		animator.PlayDefault();

		if(ReviveComplete != null)
			ReviveComplete(this);
	}

	/// <summary>
	/// Clears every ReviveComplete subscriber at once.
	/// </summary>
	public void RemoveReviveCompleteListeners()
	{
		ReviveComplete = null;
	}
}

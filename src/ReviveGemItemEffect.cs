/*
 * Revives a fallen gem: the item flies to it, waits for the gem's revive animation through its
 * ReviveComplete event, restores its fallen and targetable flags, heals it, then plays the healed
 * animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class ReviveGemItemEffect :ItemActionEffect
{
	public bool isPercent = false;
	public int healAmount = -1;
	
	private BattleCharacter _target;
	private bool _isRevived;
	
	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		// Only the first target is revived, so the list must not be empty.
		_target = targets[0];
	}
	
	public override IEnumerator Play()
	{
		yield return StartCoroutine(base.Play());
		
		yield return StartCoroutine(PlayInBattle());
		
		yield return StartCoroutine(CloseBackpack());
	}
	
	private IEnumerator PlayInBattle()
	{
		Tweener tween = HOTween.To(itemSprite.transform, 0.5f,
			new TweenParms()
			.Prop("position", _target.center)
			.Ease(EaseType.EaseInSine) 
		);

		yield return StartCoroutine(tween.WaitForCompletion());

		itemSprite.gameObject.SetActive(false);

		_isRevived = false;

		GemBC gem = _target as GemBC;
		// Subscribed before PlayRevive so a completion raised at once is not missed; the handler
		// unsubscribes itself.
		gem.ReviveComplete += HandleReviveComplete;
		gem.PlayRevive();

		while(!_isRevived)
		{
			yield return null;
		}

		_target.properties.isFallen = false;
		_target.properties.isTargetable = true;

		// -1 heals to full; as a percent, healAmount 25 on 80 max HP gives floor(20.0) = 20.
		if(healAmount == -1)
		{
			_target.Heal(_target.stats.calculatedHitPoints - _target.stats.hitPoints);
		}
		else
		{
			if(isPercent)
			{
				_target.Heal(Mathf.FloorToInt(_target.stats.calculatedHitPoints * (healAmount / 100.0f)));
			}
			else
			{
				_target.Heal(healAmount);
			}
		}

		_target.animator.Play("healed", false, true, false);
		AEAnimationTk2d anim = _target.animator.currentAnim;
		while(anim.isPlaying)
		{
			yield return null;
		}
	}
	
	protected void HandleReviveComplete(GemBC gem)
	{
		gem.ReviveComplete -= HandleReviveComplete;
		_isRevived = true;
	}
}

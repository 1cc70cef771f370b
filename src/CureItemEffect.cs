using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

/// <summary>
/// Class modelling the action effect used by the CureItem.
/// </summary>
public class CureItemEffect : ItemActionEffect
{
	// The target of the item.
	private BattleCharacter _target;
	
	/// <summary>
	/// Initializes the action effect.
	/// </summary>
	/// <param name="caster">Caster.</param>
	/// <param name="targets">Target.</param>
	/// <param name="battleController">Battle controller reference.</param>
	/// <param name="action">Parent action.</param>
	public override void Init (BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init (caster, targets, battleController, action);
		
		// The sprite and sound target only the first target, but the cure below covers every
		// target.
		_target = targets [0];
	}

	/// <summary>
	/// Plays the item effect
	/// </summary>
	public override IEnumerator Play ()
	{
		yield return StartCoroutine (base.Play ());
		
		if (_battleController == null) 
        {
			yield return StartCoroutine (PlayOutOfBattle ());
		} 
        else 
        {
			yield return StartCoroutine (PlayInBattle ());
		}
		
		yield return StartCoroutine (CloseBackpack ());
	}

	/// <summary>
	/// Plays the in battle behaviour.
	/// </summary>
	private IEnumerator PlayInBattle()
	{
		// Move itemSprite to target
		Tweener tween = HOTween.To (itemSprite.transform, 0.5f, new TweenParms ().Prop ("position", _target.center).Ease (EaseType.EaseInSine));
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// Destroy itemSprite
		itemSprite.gameObject.SetActive (false);
		
		// Play sound
		List<string> sounds = (_target as GemBC).givenItemSounds;
		GFAudioManager.instance.PlayClipFromResources ("Audio/SFX/" + sounds [Random.Range (0, sounds.Count)], GFAudioManager.SFX_GROUP, string.Empty);
		
		// Cure damage effect on target
		float waitTime = 0f;
		// Waits for the longest "healed" animation among all targets, e.g. durations 0.4 and 0.7
		// wait 0.7 seconds.
		int len = _targets.Count;
		for (int i = 0; i < len; i++)
		{
			// Removes every debuff; other status effect types stay.
			_targets[i].RemoveStatusEffectsByType(StatusEffectType.Debuff);
			_targets[i].animator.Play("healed");
			if(_targets[i].animator.currentAnim.actualDuration > waitTime)
			{
				waitTime = _targets[i].animator.currentAnim.actualDuration;
			}
		}
		yield return new WaitForSeconds(waitTime);
	}
	
	/// <summary>
	/// Plays the out of battle behaviour.
	/// </summary>
	private IEnumerator PlayOutOfBattle ()
	{
		yield break;
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

/// <summary>
/// Class modelling the action effect used by the HealPotion.
/// </summary>
public class HealPotionEffect : ItemActionEffect
{
	// Amount to heal the target.
	public int healAmount = -1;

	// Heal amount is a percent
	public bool isPercent = false;
	
	// The target of the item.
	private BattleCharacter _target;
	
	// Prefab for GemHealthTap that is rendered out of battle
	public GameObject gemGUIPrefab;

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
	private IEnumerator PlayInBattle ()
	{
		// Move itemSprite to target
		Tweener tween = HOTween.To (itemSprite.transform, 0.5f, new TweenParms ().Prop ("position", _target.center).Ease (EaseType.EaseOutSine));
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// Destroy itemSprite
		itemSprite.gameObject.SetActive (false);
		
		// Play sound
		List<string> sounds = (_target as GemBC).givenItemSounds;
		GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + sounds [Random.Range (0, sounds.Count)], GFAudioManager.SFX_GROUP, string.Empty);
		
		// Heal target
		if (_target.stats.hitPoints < _target.stats.calculatedHitPoints)
		{
			// healAmount -1 means heal to full, e.g. 40 of 100 HP heals 60.
			if (healAmount == -1) {
				_target.Heal (_target.stats.calculatedHitPoints - _target.stats.hitPoints);
			} else if (isPercent) {
				// Percent of maximum HP, rounded down, e.g. 25 percent of 130 HP heals 32.
				_target.Heal(Mathf.FloorToInt (_target.stats.calculatedHitPoints * ((float)healAmount/100)));
			} else {
				// A flat amount; any value other than -1 is passed as it is.
				_target.Heal(healAmount);
			}
			_target.PlayHeal ();
		}
		
		// Wait for heal vo
		yield return new WaitForSeconds (.5f);
	}
	
	/// <summary>
	/// Plays the out of battle behaviour.
	/// </summary>
	private IEnumerator PlayOutOfBattle ()
	{
		// Move itemSprite to target
		Tweener tween = HOTween.To (itemSprite.transform, 0.5f, new TweenParms ().Prop ("position", _target.center).Ease (EaseType.EaseInSine));
		
		// Show gemHealthTap
		_target.GetComponent<PlayerCharacter>().gemHealthTap.Show ();
		
		// Wait for tween to finish
		yield return StartCoroutine(tween.WaitForCompletion());
		
		// Destroy itemSprite
		itemSprite.gameObject.SetActive (false);
		
		// Play sound
		List<string> sounds = (_target as GemBC).givenItemSounds;
		GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + sounds [Random.Range (0, sounds.Count)], GFAudioManager.SFX_GROUP, string.Empty);
		
		// Heal target
		if (healAmount == -1) {
			// Out of battle there is no check for full health, so the heal and its animation
			// always play.
			_target.Heal (_target.stats.calculatedHitPoints - _target.stats.hitPoints);
		} else if (isPercent) {
			_target.Heal(Mathf.FloorToInt (_target.stats.calculatedHitPoints * ((float)healAmount/100)));
		} else {
			_target.Heal(healAmount);
		}
		_target.PlayHeal ();
		
		// Wait
		yield return new WaitForSeconds (1.5f);
		
		// Hide gemHealthTap
		_target.GetComponent<PlayerCharacter>().gemHealthTap.Hide ();
		
		// Wait
		yield return new WaitForSeconds (0.25f);
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

/// <summary>
/// Class modelling the action effect used by the AddStatusEffectItem.
/// </summary>
public class AddStatusEffectItemEffect : ItemActionEffect
{
	// The target of the item.
	private BattleCharacter _target;
    /// <summary>
    /// Must be a type name that System.Type.GetType can resolve, otherwise AddStatusEffect receives
    /// null.
    /// </summary>
    public string statusEffectType = string.Empty;
    public int numTurns = -1;
    public string iconSpriteName = string.Empty;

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
		
		// Only the first target gets the status effect; an empty targets list throws here.
		_target = targets [0];
	}

	/// <summary>
	/// Plays the item effect
	/// </summary>
	public override IEnumerator Play ()
	{
		yield return StartCoroutine (base.Play ());
		
		// A null battle controller means the item is used out of battle, where this effect does
		// nothing.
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
		// The target must be a GemBC with at least one sound; otherwise the cast yields null or
		// Random.Range returns 0 on an empty list and the index throws.
		GFAudioManager.instance.PlayClipFromResources ("Audio/SFX/" + sounds [Random.Range (0, sounds.Count)], GFAudioManager.SFX_GROUP, string.Empty);

        // Applied after the sprite reaches the target and the sound starts, so the effect lands
        // visually on arrival.
        _target.AddStatusEffect(System.Type.GetType(statusEffectType), numTurns, iconSpriteName);
	}
	
	/// <summary>
	/// Plays the out of battle behaviour.
	/// </summary>
	private IEnumerator PlayOutOfBattle ()
	{
		yield break;
	}
}

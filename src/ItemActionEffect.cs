using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

/// <summary>
/// Base Class for Item Action Effects.
/// </summary>
public class ItemActionEffect : ActionEffect
{
    // The item the action itself wants to use
	protected Item _item;
	
	// itemSprite that is visible during animation
	protected tk2dSprite itemSprite;
	
	// Use default select sound
	public AudioClip itemSelectSound;
	/// <summary>
	/// Shared by all item effects. A random entry is played on every use.
	/// </summary>
	protected static List<string> itemSelectSounds = new List<string>(new string[]{"sfx_gui_backpack_selectitem1", 
                                                                                    "sfx_gui_backpack_selectitem2", 
                                                                                    "sfx_gui_backpack_selectitem3", 
                                                                                    "sfx_gui_backpack_selectitem4", 
                                                                                    "sfx_gui_backpack_selectitem5"});

	/// <summary>
	/// Initializes the item with the action's information.
	/// </summary>
	/// <param name="caster">Caster.</param>
	/// <param name="target">Target.</param>
	/// <param name="battleController">Battle controller reference.</param>
	/// <param name="action">Action the item is using.</param>
	public override void Init (BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init (caster, targets, battleController, action);
		
		// Null if the action is not a Consumable, in which case Play throws when it reads the
		// sprite name.
		_item = _action as Consumable;
	}

	/// <summary>
    /// Plays the item effect.
	/// Plays the select sound and the item select animation, showing the item in hand
	/// </summary>
	public override IEnumerator Play ()
	{
		if (itemSelectSounds.Count > 0)
		{
			GFAudioManager.instance.PlayClipFromResources ("Audio/SFX/" + itemSelectSounds [ Random.Range (0, itemSelectSounds.Count) ], GFAudioManager.SFX_GROUP, string.Empty);
		}
        
		// Play pull out animation, and wait till we should be holding the item
		_caster.animator.returnToDefault = false;
		_caster.animator.Play("cbbp_itemSelect");
		AfterEffectAnimation anim = _caster.animator.currentAnim;
		// The item appears at frame 6, when the hand is in place; if the clip stops before that
		// frame, this loop never ends.
		while (anim.currentFrame < 6)
		{
			yield return null;
		}
		
		// Show and move item to hand
		itemSprite = ObjectPool.instance.GetObjectForType("GameSpriteSprite").GetComponent<tk2dSprite>();
		itemSprite.GetComponent<Renderer>().sortingLayerName = "UI";
		itemSprite.SetSprite(_item.spriteName);
		itemSprite.scale = new Vector3(0.75f, 0.75f, 1);
		
		// Hand position relative to the caster; x is mirrored when zIndexFactor is negative so the
		// item stays in front of the caster.
		Vector3 offset = new Vector3(20f, 47f, 0f);
		offset.x *= _caster.animator.zIndexFactor < 0f ? -1 : 1;
		itemSprite.transform.position = _caster.transform.position + offset;
		itemSprite.gameObject.SetActive(true);
		
		// Wait till animations finish
		while (anim.isPlaying)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// When action is finished clean up
	/// </summary>
	protected IEnumerator CloseBackpack()
	{
		// Every subclass calls this after its own effect, and it assumes Play already set
		// itemSprite.
		itemSprite.gameObject.SetActive (false);
		_caster.animator.returnToDefault = true;
		_caster.animator.Play("cbbp_outro");
		// Reads currentClip.anim, whereas Play reads currentAnim; both must refer to the clip just
		// started.
		AfterEffectAnimation anim = _caster.animator.currentClip.anim;
		while(anim.isPlaying)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Allows specific action effects to clean up when the action is done.
	/// </summary>
	public override void Done()
	{
		// Resets the pooled sprite's scale and reactivates it before returning it, because the
		// effect scaled it and hid it.
		if (itemSprite != null) 
		{
			itemSprite.scale = Vector3.one;
			itemSprite.gameObject.SetActive(true);
			ObjectPool.PoolObject2(itemSprite.gameObject);
		}
		base.Done();
	}
}

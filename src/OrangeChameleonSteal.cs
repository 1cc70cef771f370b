/*
 * A chameleon steal. The tongue reaches for the party leader, regardless of the targets list, and
 * pulls back a random stealable consumable. Play toggles stealth around it: a stealthed caster
 * unstealths first, while an unstealthed one steals and then stealths. Steal picks the item before
 * animating, shows it on the tongue tip during a 0.4 s pause, and moves it from the active
 * inventory to the thief only after the tongue retracts. With nothing stealable, the tongue still
 * goes out and returns empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

public class OrangeChameleonSteal : ActionEffect
{
	public AudioClip attackSound;

	public float attackSoundDelay;

	private ThiefBC thiefBC;

	private ChameleonTongue tongue;

	private tk2dSprite itemSprite;

	public OrangeChameleonSteal()
		: base()
	{
	}

	public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
	{
		base.Init(caster, targets, battleController, action);
		thiefBC = _caster as ThiefBC;
		tongue = ObjectPool.instance.GetObjectByComponent<ChameleonTongue>("OrangeChameleonTongue");
		tongue.gameObject.SetActive(false);
		itemSprite = ObjectPool.instance.GetObjectByComponent<tk2dSprite>("GameSpriteSprite");
		itemSprite.GetComponent<Renderer>().sortingLayerName = "Character";
		itemSprite.gameObject.SetActive(false);
	}

	public override IEnumerator Play()
	{
		StartCoroutine(base.Play());
		if (thiefBC.properties.isStealthed)
		{
			thiefBC.PlayStealthDeactivate();
			yield return StartCoroutine(thiefBC.WaitForCurrentSequence());
			yield return StartCoroutine(Steal());
		}
		else
		{
			yield return StartCoroutine(Steal());
			thiefBC.PlayStealthActivate();
			yield return StartCoroutine(thiefBC.WaitForCurrentSequence());
		}
	}

	private IEnumerator Steal()
	{
		PlayerCharacter steven = GameController.instance.leader;
		Item item = GetRandomConsumable();
		_caster.animator.Play("attack", false, true, false);
		AEAnimationTk2d anim = _caster.animator.currentAnim;
		while (anim.currentFrame < 32)
		{
			yield return null;
		}
		Vector3 stevenCenter = steven.battleChar.center;
		// Same placement as the attack tongue, but neither the offsets nor the tongue are scaled
		// by the caster's scale.
		tongue.transform.position = _caster.transform.position + new Vector3(_caster.direction.directionVector.x * 21f, 15f, -5f);
		tongue.tongue.SortingOrder = _caster.animator.sortingOrder;
		tongue.tip.SortingOrder = _caster.animator.sortingOrder;
		float angle = Mathf.Atan2(stevenCenter.y - tongue.transform.position.y, stevenCenter.x - tongue.transform.position.x) * Mathf.Rad2Deg;
		float distance = Vector2.Distance(new Vector2(tongue.transform.position.x, tongue.transform.position.y), new Vector2(stevenCenter.x, stevenCenter.y));
		tongue.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		tongue.gameObject.SetActive(true);
		Tweener tween = HOTween.To(tongue, 4f * anim.frameDuration, new TweenParms().Prop("length", distance).Ease(EaseType.Linear));
		GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
		yield return StartCoroutine(tween.WaitForCompletion());
		// The caster's clip is held while the tongue rests on the leader, then resumed for the
		// retraction.
		_caster.animator.Pause();
		if (item != null)
		{
			itemSprite.SortingOrder = _caster.animator.sortingOrder;
			itemSprite.SetSprite(item.spriteName);
			// Parented to the tongue tip so the item rides back as the tongue shortens.
			itemSprite.transform.parent = tongue.tip.transform;
			itemSprite.transform.localPosition = new Vector3(0f, 0f, -10f);
			itemSprite.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(0.4f);
		_caster.animator.Resume();
		tween = HOTween.To(tongue, 8f * anim.frameDuration, new TweenParms().Prop("length", 16f).Ease(EaseType.Linear));
		yield return StartCoroutine(tween.WaitForCompletion());
		tongue.gameObject.SetActive(false);
		if (item != null)
		{
			// The inventory changes only after the tongue is hidden.
			PlayerGameState.instance.activeInventory.RemoveItem(item, true);
			thiefBC.AddItem(item);
		}
	}

	private Item GetRandomConsumable()
	{
		// Random.Range with ints excludes the upper bound, so index runs from 0 to Count-1.
		// Returns null when nothing can be stolen.
		List<Item> stealable = PlayerGameState.instance.activeInventory.consumables.FindAll((Item obj) => (obj as Consumable).canBeStolen);
		if (stealable.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, stealable.Count);
			return stealable[index];
		}
		return null;
	}

	protected override void Reset()
	{
		base.Reset();
		ObjectPool.PoolObject2(itemSprite.gameObject);
		itemSprite = null;
		ObjectPool.PoolObject2(tongue.gameObject);
		tongue = null;
	}
}

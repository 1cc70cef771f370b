/*
 * Walks the party leader to the event's spot, marks the event complete, and adds the item to the
 * inventory before any animation plays. It then runs one of three pickup sequences, chosen by
 * whether the item is a Key, a Badge or anything else. Each sequence plays the leader's
 * itemCollect clips and shows a pooled TreasureChestItem 56 units above the character, then
 * returns it to the pool. Keys fade out with a particle effect, while badges fly to the pause
 * button, shrink, and start the badge tutorial if it hasn't been seen. Start must have cached the
 * leader before Enter runs, and ignoreSequences stays on for the whole pickup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class CollectItemEvent : RoomEvent
{
	public Item item;
	public AudioClip collectSound;
	public AudioClip putAwaySound;

	public int itemCount = 1;
	public Vector3 characterOffset = Vector3.zero;

	/// <summary>
	/// Cast with as, so it is null when the leader's battle character is not a StevenBC.
	/// </summary>
	StevenBC stevenBC;
	
	// Use this for initialization
	void Start () {
		stevenBC = GameController.instance.leader.battleChar as StevenBC;
	}
	
	public override IEnumerator Enter()
	{
		// Any running move or sequence is cancelled before the scripted walk.
		stevenBC.movement.CancelRunTo();
		stevenBC.StopCurrentSequence(true);
		stevenBC.ignoreSequences = true;

		yield return StartCoroutine(stevenBC.movement.RunTo(transform.position + characterOffset));
		
		// Switched off so the pickup poses aren't interrupted; each sequence turns it back on when
		// it ends.
		stevenBC.animator.returnToDefault = false;

		// Completion and inventory are recorded before the animation starts, so they don't depend
		// on the sequence finishing.
		PlayerGameState.instance.CompleteRoomEvent(guid, true);
		// Key is tested first, then Badge; every other type, including null, takes the else
		// branch.
		if(item is Key) {
			PlayerGameState.instance.activeInventory.AddKey((item as Key).type,itemCount);
			yield return StartCoroutine(CollectKey(item as Key,itemCount));
		} else if(item is Badge) {
			PlayerGameState.instance.activeInventory.AddItem(item,itemCount);
			yield return StartCoroutine(CollectBadge(item as Badge,itemCount));
		} else {
			PlayerGameState.instance.activeInventory.AddItem(item,itemCount);
			yield return StartCoroutine(CollectItem(item,itemCount));
		}

		stevenBC.ignoreSequences = false;
	}

	private IEnumerator CollectItem(Item item, int count)
	{
		// A null item reaches here through the else branch in Enter, after AddItem has already
		// been called with it.
		if(item == null) {
			Debug.LogError("Item was not set for this CollectItemEvent");
			yield break;
		}

		stevenBC.animator.Play("itemCollect_intro",false);
		
		AEAnimationTk2d anim = stevenBC.animator.currentAnim;

		// The item appears once the intro reaches frame 2.
		while(anim.currentFrame < 2) {
			yield return null;
		}
		
		TreasureChestItem chestItem = ObjectPool.instance.GetObjectByComponent<TreasureChestItem>("TreasureChest_Item", false);
		chestItem.transform.position = stevenBC.transform.position + new Vector3(0,56,0);
		chestItem.SetItem(item,count,true);
		chestItem.gameObject.SetActive(true);
		
		GFAudioManager.instance.PlayClip(collectSound,1,false,0,128,GFAudioManager.SFX_GROUP);
		
		// The current clip is read again after the item is shown, and the code waits for that clip
		// to end.
		anim = stevenBC.animator.currentAnim;
		
		while(anim.isPlaying) {
			yield return null;
		}
	
		stevenBC.animator.Play("itemCollect_hold", false);
		yield return new WaitForSeconds(1.25f);
		
		chestItem.gameObject.SetActive(false);
		
		stevenBC.animator.Play("itemCollect_outro", false);
		// Default returning is restored together with the outro clip.
		stevenBC.animator.returnToDefault = true;
		GFAudioManager.instance.PlayClip(putAwaySound,1,false,0,128,GFAudioManager.SFX_GROUP);
		
		anim = stevenBC.animator.currentAnim;
	
		while(anim.isPlaying) {
			yield return null;
		}
		
		yield return new WaitForSeconds(0.4f);
		// After a further 0.4 s the hidden item goes back to the pool.
		ObjectPool.PoolObject(chestItem.gameObject);
	}

	private IEnumerator CollectKey(Key item, int count) {
		stevenBC.animator.Play("itemCollect_intro",false);
		
		AEAnimationTk2d anim = stevenBC.animator.currentAnim;
		
		while(anim.currentFrame < 2) {
			yield return null;
		}
		
		TreasureChestItem chestItem = ObjectPool.instance.GetObjectByComponent<TreasureChestItem>("TreasureChest_Item", false);
		chestItem.transform.position = stevenBC.transform.position + new Vector3(0,56,0);
		chestItem.SetItem(item,count,true);
		chestItem.gameObject.SetActive(true);
		GFAudioManager.instance.PlayClip(collectSound,1,false,0,128,GFAudioManager.SFX_GROUP);
		
		anim = stevenBC.animator.currentAnim;
		
		while(anim.isPlaying) {
			yield return null;
		}

		stevenBC.animator.Play("itemCollect_hold", false);
		yield return new WaitForSeconds(1);

		
		// The sprite's Animator is stopped before the 0.75 s fade to transparent; both are reset
		// before the object is pooled.
		chestItem.itemSprite.GetComponent<Animator>().enabled = false;
		// The particle prefab name is built from the key's type.
		ObjectPool.instance.GetObjectForType("KeyParticle_" + item.type.ToString(),false,chestItem.transform.position);
		HOTween.To(chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>(),0.75f,new TweenParms().Prop("color",new Color(1,1,1,0)).Ease(EaseType.Linear));
		
		yield return new WaitForSeconds(0.75f);
		
		// The pickup is reversed by playing the intro backwards from its last frame, down to frame
		// 2.
		AEClipTemplate clip = stevenBC.animator.GetClipByName("itemCollect_intro");
		clip.anim.PlayBackwards = true;
		stevenBC.animator.PlayFromFrame(clip.name, clip.anim.lastFrame);

		while(clip.anim.currentFrame > 2) {
			yield return null;
		}		

		stevenBC.animator.returnToDefault = true;
		stevenBC.animator.PlayDefault();		
		// PlayBackwards is reset so later plays of the shared clip run forward.
		clip.anim.PlayBackwards = false;
		
		chestItem.itemSprite.GetComponent<Animator>().enabled = true;
		chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>().color = Color.white;
		ObjectPool.PoolObject(chestItem.gameObject);
	}

	private IEnumerator CollectBadge(Badge item, int count)
	{
		stevenBC.animator.Play("itemCollect_intro",false);
		
		AEAnimationTk2d anim = stevenBC.animator.currentAnim;
		
		while(anim.currentFrame < 2) {
			yield return null;
		}
		
		TreasureChestItem chestItem = ObjectPool.instance.GetObjectByComponent<TreasureChestItem>("TreasureChest_Item", false);
		chestItem.transform.position = stevenBC.transform.position + new Vector3(0,56,0);
		chestItem.SetItem(item,count,true);
		chestItem.gameObject.SetActive(true);
		GFAudioManager.instance.PlayClip(collectSound,1,false,0,128,GFAudioManager.SFX_GROUP);
		
		anim = stevenBC.animator.currentAnim;
		
		while(anim.isPlaying) {
			yield return null;
		}

		stevenBC.animator.Play("itemCollect_hold", false);
		yield return new WaitForSeconds(1);

		
		chestItem.itemSprite.GetComponent<Animator>().enabled = false;

		// Moves the item onto the GUI layer and UI sorting layer, one order above the pause button
		// sprite, so it draws over that button as it flies.
		chestItem.gameObject.SetLayerRecursively(LayerMask.NameToLayer("GUI"));
		chestItem.itemSprite.GetComponent<Renderer>().sortingLayerName = "UI";
		chestItem.itemSprite.SortingOrder = GUICamera.instance.pauseButton.buttonSprite.SortingOrder + 1;

		// It flies to the pause button's position for 0.75 s with an ease-in cubic curve, then
		// shrinks to zero scale over 0.3 s.
		Tweener tween = HOTween.To(chestItem.transform,0.75f,new TweenParms().Prop("position",GUICamera.instance.pauseButton.transform.position).Ease(EaseType.EaseInCubic));
		yield return StartCoroutine(tween.WaitForCompletion());

		tween = HOTween.To(chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>(),0.3f,new TweenParms().Prop("scale",new Vector3(0,0,1)).Ease(EaseType.EaseInBack));
		yield return StartCoroutine(tween.WaitForCompletion());

		// Layer, sorting and the 0.65 scale are restored because this pooled object is reused by
		// later pickups.
		chestItem.gameObject.SetLayerRecursively(LayerMask.NameToLayer("Default"));
		chestItem.itemSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		chestItem.itemSprite.SortingOrder = 0;
		chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>().scale = new Vector3(0.65f,0.65f,1);		
		chestItem.gameObject.SetActive(false);
		
		AEClipTemplate clip = stevenBC.animator.GetClipByName("itemCollect_intro");
		clip.anim.PlayBackwards = true;
		stevenBC.animator.PlayFromFrame(clip.name, clip.anim.lastFrame);
		
		while(clip.anim.currentFrame > 2) {
			yield return null;
		}		
		
		stevenBC.animator.returnToDefault = true;
		stevenBC.animator.PlayDefault();		
		clip.anim.PlayBackwards = false;
		
		chestItem.itemSprite.GetComponent<Animator>().enabled = true;
		chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>().color = Color.white;
		ObjectPool.PoolObject(chestItem.gameObject);

		// The key reads as 0 when it is unset, and BadgeTutorialEvent sets it to 1, so the
		// tutorial plays on the first badge only.
		if(SaveUtility.GetInt("seenBadges",0) == 0) {
			yield return StartCoroutine(GameController.instance.PlayRoomEvent(ObjectPool.instance.GetObjectByComponent<RoomEvent>("BadgeTutorialEvent")));
		}
	}
}

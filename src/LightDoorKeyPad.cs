/*
 * A keypad beside a LightDoor that opens the door when the player holds a matching key. A press
 * goes ahead only if no other interaction is active. It then spends one key, records the door as
 * unlocked in PlayerGameState and starts PlayOpenDoorSequence on GameController; without a key,
 * the leader shrugs unless he is running. The sequence blocks input, shows the key above the
 * leader during an item-collect animation, fades it out, and then plays the keypad Outro and
 * unlocks the door. It ends by reversing the animation, pooling the item, restoring input and
 * hiding the keypad.
 */
using System.Collections;
using Holoville.HOTween;
using Mystic;
using Mystic.UI;
using UnityEngine;

public class LightDoorKeyPad : MonoBehaviour {

	public KeyType type;

	public tk2dUIItem uiItem;

	public Animator animator;

	/// <summary>
	/// This must be set before any press, because HandleOnDown reads lightDoor.guid and the
	/// sequence calls lightDoor.Unlock.
	/// </summary>
	[HideInInspector]
	public LightDoor lightDoor;

	void OnEnable() {
		uiItem.OnDown += HandleOnDown;
	}

	void OnDisable() {
		uiItem.OnDown -= HandleOnDown;
	}

	void HandleOnDown() {
		if(InteractiveRoomObject.isInteracting) {
			return;
		}

		// In the editor, holding Left Control opens the door without a key.
		if(PlayerGameState.instance.activeInventory.GetNumKeys(type) > 0 || (Application.isEditor && Input.GetKey(KeyCode.LeftControl))) {
			InteractiveRoomObject.isInteracting = true;

			uiItem.enabled = false;
			uiItem.GetComponent<Collider2D>().enabled = false;

			// The unlock is recorded before the animation, so LightDoor.Start treats the door as
			// open on the next load even if the sequence does not finish.
			PlayerGameState.instance.UnlockLightDoor(lightDoor.guid, false);
			PlayerGameState.instance.activeInventory.RemoveKey(type, true);

			// The coroutine runs on GameController, so it keeps going while this keypad
			// deactivates itself.
			GameController.instance.StartCoroutine(PlayOpenDoorSequence());
		}
		else if(!GameController.instance.leader.battleChar.movement.isRunning) {
			(GameController.instance.leader.battleChar as StevenBC).PlayShrug();
		}
	}

	private IEnumerator PlayOpenDoorSequence() {
		GameController.instance.DisableInput(this);

		StevenBC steven = GameController.instance.leader.battleChar as StevenBC;
		while(steven.movement.isRunning) {
			yield return null;
		}

		steven.StopCurrentSequence(true);
		steven.ignoreSequences = true;

		// Takes the first Key item in the database with this keypad's type; it supplies the sprite
		// shown and the particle name.
		Key keyItem = ItemDatabase.instance.GetAllItemsByType<Key>().Find((obj) => (obj as Key).type == type) as Key;

		steven.animator.Play("itemCollect_intro", false, true, false);
		AEAnimationTk2d anim = steven.animator.currentAnim;

		GFAudioManager.instance.PlayClipFromResources("Audio/SFX/sfx_stageobjects_doorunlock", GFAudioManager.SFX_GROUP, string.Empty);

		// The key item appears 56 units above the leader only once the intro reaches frame 2.
		while(anim.currentFrame < 2) {
			yield return null;
		}

		TreasureChestItem chestItem = ObjectPool.instance.GetObjectByComponent<TreasureChestItem>("TreasureChest_Item", false);
		chestItem.transform.position = steven.transform.position + new Vector3(0, 56, 0);
		chestItem.SetItem(keyItem, 1, false);

		chestItem.gameObject.SetActive(true);

		while(anim.isPlaying) {
			yield return null;
		}

		steven.animator.Play("itemCollect_hold", false, true, false);
		yield return new WaitForSeconds(0.15f);

		// Hide item
		chestItem.itemSprite.GetComponent<Animator>().enabled = false;

		ObjectPool.instance.GetObjectForType("KeyParticle_" + keyItem.type.ToString(), false, chestItem.transform.position, true);

		HOTween.To(chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>(), 0.75f, new TweenParms().Prop("color", new Color(1,1,1,0)).Ease(EaseType.Linear));
		yield return new WaitForSeconds(0.75f);

		// Tell door to open
		animator.Play("Outro");
		lightDoor.Unlock();

		// Ignoring clip is needed else it will manually reset the inTime and the animation will play forward instead
		AEClipTemplate introClip = steven.animator.GetClipByName("itemCollect_intro");
		introClip.anim.PlayBackwards = true;
		steven.animator.PlayFromFrame(introClip.name, introClip.anim.lastFrame, true);

		// The intro plays in reverse from its last frame down to frame 2, and then the default
		// animation resumes.
		while(introClip.anim.currentFrame > 2) {
			yield return null;
		}

		steven.animator.PlayDefault(true);
		// The clip is shared, so its direction is reset or later forward plays would run
		// backwards.
		introClip.anim.PlayBackwards = false;

		// The pooled item's animator and colour are restored before it returns to the pool,
		// because the next user gets the same object.
		chestItem.itemSprite.GetComponent<Animator>().enabled = true;
		chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>().color = Color.white;

		ObjectPool.PoolObject2(chestItem.gameObject, false);
		steven.ignoreSequences = false;

		GameController.instance.EnableInput(this);
		// Input and the shared flag are released before the keypad's Outro ends; the keypad is
		// hidden only once that Animator state reaches a normalizedTime of 1.
		InteractiveRoomObject.isInteracting = false;

		while(animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) {
			yield return null;
		}

		gameObject.SetActive(false);
	}
}

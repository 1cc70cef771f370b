/*
 * Runs a tappable chest. Press and release set its idle frames. A valid tap locks input, walks the
 * leader's battle character to the chest, plays the open animation, adds the contents to the
 * active inventory and records the chest's guid as opened. Contents are then shown one at a time
 * through CollectItem, CollectKey or CollectBadge, and each of these borrows a pooled
 * TreasureChestItem and restores it before pooling. The static canOpen and
 * InteractiveRoomObject.isInteracting are cleared only at the end of RunAndOpen, so one chest
 * sequence runs at a time. A chest already opened in saved state starts on its final open frame
 * with tapping turned off.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasureChest : MonoBehaviour {
	/// <summary>
	/// Raised on each click of an unopened chest: true when the open sequence started, false when
	/// the tap was refused.
	/// </summary>
	public event System.Action<bool> Tapped;
	/// <summary>
	/// Raised once, as the last step of RunAndOpen, after the items or shrug and any post
	/// conversation have finished.
	/// </summary>
	public event System.Action Opened;

	/// <summary>
	/// Shared by every chest. It is set false when a sequence starts and true again only at the end
	/// of RunAndOpen, so a click on any other chest meanwhile takes the refused branch.
	/// </summary>
	public static bool canOpen = true;

	public AEAnimationControllerTk2d animator;
	public tk2dUIItem uiItem;
	public AudioClip openSound;
	/// <summary>
	/// FormerlySerializedAs lets data saved under the field name openSounds load into this list.
	/// Entries are file names under Resources Audio/SFX, and one is picked at random for each shown
	/// item.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("openSounds")] public List<string> voSounds;
	public AudioClip collectSound;
	public AudioClip putAwaySound;

	/// <summary>
	/// Key passed to PlayerGameState.IsChestOpen and OpenChest so the opened state is kept per
	/// chest.
	/// </summary>
	public string guid = string.Empty;
	/// <summary>
	/// When false, Start ignores the saved opened state and the chest begins closed on every load.
	/// </summary>
	public bool onlyOnce = true;

	public Vector3 leftOffset = new Vector3(-40.0f, -30.0f, 0.0f);
	public Vector3 rightOffset = new Vector3(40.0f, -30.0f, 0.0f);
	/// <summary>
	/// Parallel by index to itemCounts. Entries are removed from the end as they are shown, so the
	/// list is empty once the chest has been opened.
	/// </summary>
	public List<Item> items = new List<Item>();
	public List<int> itemCounts = new List<int>();
	
	public InteractiveRoomObject interactiveRoomObject;
	public Conversation postConversation;

	public AudioClip tapSound;

	/// <summary>
	/// Cached in Start only for an unopened chest. The tap handlers return early on an open chest
	/// before they could reach it.
	/// </summary>
	private StevenBC stevenBC;
	private bool _isOpen;
	private bool isPressedDown;
	private bool isOpening;
	private bool _prevEnabled;

	public bool isOpen { get { return _isOpen; } }

	/// <summary>
	/// Fills missing references from this object. It then pads itemCounts with 1 until it is as
	/// long as items: three items with counts [5] become [5, 1, 1]. Surplus counts are left in
	/// place.
	/// </summary>
	void Awake() {
		if (animator == null) animator = GetComponent<AEAnimationControllerTk2d>();
		if (uiItem == null) uiItem = animator.GetComponent<tk2dUIItem>();

		while (itemCounts.Count < items.Count) itemCounts.Add(1);
	}
	
	void Start() {
		if (!Application.isPlaying) return;
		
		if (onlyOnce && PlayerGameState.instance.IsChestOpen(guid)) {
			// Already opened - set to end frame of open
			animator.Play("open");
			// Jumping to the last frame of the open clip shows the chest fully open without
			// playing the animation or its sound.
			animator.currentAnim.GoToAndStop(animator.currentAnim.lastFrame);
			uiItem.enabled = false;
			uiItem.GetComponent<Collider2D>().enabled = false;
			_isOpen = true;
		} else {
			// Only an unopened chest needs the leader. The as-cast yields null if the leader's
			// battleChar is not a StevenBC.
			stevenBC = GameController.instance.leader.battleChar as StevenBC;
		}
	}
	
	/// <summary>
	/// Handlers are attached while enabled and removed in OnDisable, so a disabled chest reacts to
	/// no tk2dUIItem events.
	/// </summary>
	void OnEnable() {
		uiItem.OnDown += HandleOnDown;
		uiItem.OnUp += HandleOnUp;
		uiItem.OnClick += HandleOnClick;
		uiItem.OnRelease += HandleOnRelease;
	}

	void OnDisable() {
		uiItem.OnDown -= HandleOnDown;
		uiItem.OnUp -= HandleOnUp;
		uiItem.OnClick -= HandleOnClick;
		uiItem.OnRelease -= HandleOnRelease;
	}

	/// <summary>
	/// On press, this freezes the idle clip on frame 1 as the pressed look and disables game input
	/// with this chest as owner. HandleOnRelease or RunAndOpen enables input again. Nothing happens
	/// while another interaction runs.
	/// </summary>
	void HandleOnDown() {
		if (InteractiveRoomObject.isInteracting || _isOpen) return;
		
		GameController.instance.DisableInput(this);
		animator.Play("idle");
		animator.currentAnim.GoToAndStop(1);
	}

	void HandleOnUp() {
		if (_isOpen) return;

		// Returns the idle clip to its unpressed frame 0.
		animator.currentAnim.GoToAndStop(0);
	}

	void HandleOnClick() {
		if (_isOpen) return;

		// Playing on from frame 2 gives tap feedback whether or not the chest will open.
		animator.currentAnim.GoToAndPlay(2);
		GFAudioManager.instance.PlayClip(tapSound);

		// Opening needs three things: no other interaction in progress, the linked
		// InteractiveRoomObject enabled, and no chest sequence running. All three flags are set
		// before the coroutine starts, so further taps on any chest are refused.
		if (!InteractiveRoomObject.isInteracting && interactiveRoomObject.itemEnabled && canOpen) {
			InteractiveRoomObject.isInteracting = true;
			isOpening = true;
			canOpen = false;
			
			// With the collider and tk2dUIItem off, the chest takes no more touches for the rest
			// of the sequence.
			uiItem.GetComponent<Collider2D>().enabled = false;
			uiItem.enabled = false;

			StartCoroutine(RunAndOpen());

			if (Tapped != null) Tapped(true);
		} else {
			// A refused tap makes the hero shrug, unless another interaction is running or he is
			// running.
			if (!InteractiveRoomObject.isInteracting && !stevenBC.movement.isRunning) {
				stevenBC.PlayShrug();
			}

			if (Tapped != null) Tapped(false);
		}
	}

	void HandleOnRelease() {
		if (_isOpen) return;

		// While opening, input stays disabled, and RunAndOpen enables it after the whole sequence.
		if (!isOpening) GameController.instance.EnableInput(this);
	}

	/// <summary>
	/// Drives the open sequence and is started only from HandleOnClick after the flags are set. It
	/// cancels the hero's run and current sequence and sets ignoreSequences. That flag stays set
	/// until the end, except around the empty-chest shrug.
	/// </summary>
	IEnumerator RunAndOpen() {
		stevenBC.movement.CancelRunTo();
		stevenBC.StopCurrentSequence(true);
		stevenBC.ignoreSequences = true;
		
		// The hero stops on the side of the chest he is already on, facing it: left of or level
		// with the chest uses leftOffset and faces East.
		Vector3 targetPosition = transform.position + (stevenBC.transform.position.x <= transform.position.x ? leftOffset : rightOffset);
		Direction targetDirection = stevenBC.transform.position.x <= transform.position.x ? Direction.East : Direction.West;
		yield return StartCoroutine(stevenBC.movement.RunTo(targetPosition, targetDirection));
		
		animator.Play("open");

		GFAudioManager.instance.PlayClip(openSound);
		
		AEAnimationTk2d anim = animator.currentAnim;
		// Items are granted only once the open clip reaches frame 15. The loop polls once per
		// rendered frame.
		while (anim.currentFrame < 15) {
			yield return null;
		}

		// Add items to inventory
		int len = items.Count;
		// Keys go through AddKey by type with a count of 1 and ignore itemCounts. Every other item
		// uses its matching count.
		for (int i = 0; i < len; i++) {
			if (items[i] is Key) {
				PlayerGameState.instance.activeInventory.AddKey((items[i] as Key).type, 1, false);
			} else {
				PlayerGameState.instance.activeInventory.AddItem(items[i], itemCounts[i], false);
			}
		}

		// Recorded right after the grant, before any of the presentation plays.
		PlayerGameState.instance.OpenChest(guid, true);
		
		// Show collecting animations
		if (items.Count > 0) {
			// Pops from the end, so items are presented in reverse list order. Each pass plays
			// searchChest with the hero raised 5 units and lowers him afterwards. It then runs the
			// collect routine for the item's type: Key first, then Badge, otherwise CollectItem.
			while (items.Count > 0) {
				Item item = items[items.Count - 1];
				int count = itemCounts[itemCounts.Count - 1];
				items.RemoveAt(items.Count - 1);
				itemCounts.RemoveAt(itemCounts.Count - 1);

				// Cleared here. Each collect routine sets it back to true as it ends.
				stevenBC.animator.returnToDefault = false;
				stevenBC.animator.Play("searchChest");
				stevenBC.transform.position = stevenBC.transform.position + new Vector3(0.0f, 5.0f, 0.0f);
				anim = stevenBC.animator.currentAnim;
				while (anim.isPlaying) yield return null;

				stevenBC.transform.position = stevenBC.transform.position + new Vector3(0.0f, -5.0f, 0.0f);

				if (item is Key) {
					yield return StartCoroutine(CollectKey(item as Key));
				} else if (item is Badge) {
					yield return StartCoroutine(CollectBadge(item as Badge, count));
				} else {
					yield return StartCoroutine(CollectItem(item, count));
				}
			}
		} else {
			// Empty chest: the same search animation, followed by a shrug.
			stevenBC.animator.returnToDefault = false;
			stevenBC.animator.Play("searchChest");
			stevenBC.transform.position = stevenBC.transform.position + new Vector3(0.0f, 5.0f, 0.0f);
			anim = stevenBC.animator.currentAnim;
			while (anim.isPlaying) yield return null;

			stevenBC.transform.position = stevenBC.transform.position + new Vector3(0.0f, -5.0f, 0.0f);

			// ignoreSequences is lowered only for the PlayShrug call and raised again, and then
			// the coroutine waits for the current sequence to end.
			stevenBC.ignoreSequences = false;
			stevenBC.PlayShrug();
			stevenBC.ignoreSequences = true;
			
			yield return StartCoroutine(stevenBC.WaitForCurrentSequence());
		}

		// Set before the post conversation, so the tap handlers already treat the chest as open
		// while it plays.
		_isOpen = true;

		// Play post conversation
		if (postConversation != null) {
			// A pooled DialogueTree is parented to the GUI's lower-center anchor at its origin and
			// activated, and then the conversation is awaited.
			DialogueTree tree = ObjectPool.instance.GetObjectForType("DialogueTree", false).GetComponent<DialogueTree>();
			tree.transform.parent = GUICamera.instance.anchorLowerCenter;
			tree.transform.localPosition = Vector3.zero;
			tree.gameObject.SetActive(true);
			
			yield return StartCoroutine(tree.PlayConversation(postConversation));
		}

		// Releases input and the shared locks that HandleOnClick took, then raises Opened.
		GameController.instance.EnableInput(this);

		stevenBC.ignoreSequences = false;

		canOpen = true;
		InteractiveRoomObject.isInteracting = false;

		if (Opened != null) Opened();
	}
	
	/// <summary>
	/// Shows a regular item. It waits for frame 2 of the intro and spawns a pooled
	/// TreasureChestItem 56 units above the hero, then plays the collect and voice sounds. The item
	/// is held for 1.25 s and hidden, the outro plays, and the item returns to the pool 0.4 s after
	/// the outro ends.
	/// </summary>
	IEnumerator CollectItem(Item item, int count) {
		// Show item in steven's hand
		stevenBC.animator.Play("itemCollect_intro");

		AEAnimationTk2d anim = stevenBC.animator.currentAnim;
		while (anim.currentFrame < 2) yield return null;

		TreasureChestItem chestItem = ObjectPool.instance.GetObjectByComponent<TreasureChestItem>("TreasureChest_Item");
		chestItem.transform.position = stevenBC.transform.position + new Vector3(0.0f, 56.0f, 0.0f);
		chestItem.SetItem(item, count, true);
		chestItem.gameObject.SetActive(true);

		GFAudioManager.instance.PlayClip(collectSound);

		if (voSounds.Count > 0) {
			// Integer Random.Range excludes the upper bound, so the index runs from 0 to Count -
			// 1. The list is checked for entries first.
			GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + voSounds[Random.Range(0, voSounds.Count)], GFAudioManager.SFX_GROUP);
		}

		anim = stevenBC.animator.currentAnim;
		while (anim.isPlaying) yield return null;

		stevenBC.animator.Play("itemCollect_hold");

		yield return new WaitForSeconds(1.25f);
		chestItem.gameObject.SetActive(false);

		stevenBC.animator.Play("itemCollect_outro");
		// Set together with the outro, so the hero goes back to his default animation after it.
		stevenBC.animator.returnToDefault = true;

		GFAudioManager.instance.PlayClip(putAwaySound);		
		
		anim = stevenBC.animator.currentAnim;
		while (anim.isPlaying) yield return null;
		
		yield return new WaitForSeconds(0.4f);
		ObjectPool.PoolObject2(chestItem.gameObject, false);
	}
	
	/// <summary>
	/// Like CollectItem, but it always shows a count of 1 and then breaks the key. After a 1 s hold
	/// the sprite's Animator is switched off, a KeyParticle_ object named by the key type is
	/// spawned at the item, and the sprite fades to transparent over 0.75 s.
	/// </summary>
	IEnumerator CollectKey(Key item) {
		// Show item in steven's hand
		stevenBC.animator.Play("itemCollect_intro");

		AEAnimationTk2d anim = stevenBC.animator.currentAnim;
		while (anim.currentFrame < 2) yield return null;

		TreasureChestItem chestItem = ObjectPool.instance.GetObjectByComponent<TreasureChestItem>("TreasureChest_Item");
		chestItem.transform.position = stevenBC.transform.position + new Vector3(0.0f, 56.0f, 0.0f);
		chestItem.SetItem(item, 1, true);
		chestItem.gameObject.SetActive(true);

		GFAudioManager.instance.PlayClip(collectSound);

		if (voSounds.Count > 0) {
			GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + voSounds[Random.Range(0, voSounds.Count)], GFAudioManager.SFX_GROUP);
		}

		anim = stevenBC.animator.currentAnim;
		while (anim.isPlaying) yield return null;

		stevenBC.animator.Play("itemCollect_hold");

		yield return new WaitForSeconds(1.0f);

		// Break item if its a key
		chestItem.itemSprite.GetComponent<Animator>().enabled = false;

		ObjectPool.instance.GetObjectForType("KeyParticle_" + item.type, false, chestItem.transform.position);
		HOTween.To(chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>(), 0.75f, new TweenParms().Prop("color", new Color(1.0f, 1.0f, 1.0f, 0.0f)).Ease(EaseType.Linear));

		yield return new WaitForSeconds(0.75f);
		
		// The intro clip replays backwards from its last frame until it is back at frame 2 or
		// below, lowering the hand. The default animation then takes over, and PlayBackwards is
		// reset so later forward plays of the clip are not reversed.
		AEClipTemplate clip = stevenBC.animator.GetClipByName("itemCollect_intro");
		clip.anim.PlayBackwards = true;
		stevenBC.animator.PlayFromFrame(clip.name, clip.anim.lastFrame, true);
		
		while (clip.anim.currentFrame > 2) yield return null;

		stevenBC.animator.returnToDefault = true;
		stevenBC.animator.PlayDefault(true);
		clip.anim.PlayBackwards = false;

		// The Animator is re-enabled and the colour reset to white, so the pooled object starts
		// visible on its next use.
		chestItem.itemSprite.GetComponent<Animator>().enabled = true;
		chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>().color = Color.white;

		ObjectPool.PoolObject2(chestItem.gameObject, false);
	}
	
	/// <summary>
	/// Badge version. After a 1 s hold the item moves to the GUI layer and the UI sorting layer,
	/// one order above the pause button. It flies to the pause button in 0.75 s and then shrinks to
	/// zero scale in 0.3 s.
	/// </summary>
	IEnumerator CollectBadge(Badge item, int count) {
		// Show item in steven's hand
		stevenBC.animator.Play("itemCollect_intro");

		AEAnimationTk2d anim = stevenBC.animator.currentAnim;
		while (anim.currentFrame < 2) yield return null;

		TreasureChestItem chestItem = ObjectPool.instance.GetObjectByComponent<TreasureChestItem>("TreasureChest_Item");
		chestItem.transform.position = stevenBC.transform.position + new Vector3(0.0f, 56.0f, 0.0f);
		chestItem.SetItem(item, count, true);
		chestItem.gameObject.SetActive(true);

		GFAudioManager.instance.PlayClip(collectSound);

		if (voSounds.Count > 0) {
			GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + voSounds[Random.Range(0, voSounds.Count)], GFAudioManager.SFX_GROUP);
		}

		anim = stevenBC.animator.currentAnim;
		while (anim.isPlaying) yield return null;

		stevenBC.animator.Play("itemCollect_hold");

		yield return new WaitForSeconds(1.0f);
		chestItem.itemSprite.GetComponent<Animator>().enabled = false;
		chestItem.gameObject.SetLayerRecursively(LayerMask.NameToLayer("GUI"));
		chestItem.itemSprite.GetComponent<Renderer>().sortingLayerName = "UI";
		chestItem.itemSprite.SortingOrder = GUICamera.instance.pauseButton.buttonSprite.SortingOrder + 1;
		
		Tweener tween = HOTween.To(chestItem.transform, 0.75f, new TweenParms().Prop("position", GUICamera.instance.pauseButton.transform.position).Ease(EaseType.EaseInCubic));
	
		yield return StartCoroutine(tween.WaitForCompletion());

		tween = HOTween.To(chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>(), 0.3f, new TweenParms().Prop("scale", new Vector3(0.0f, 0.0f, 1.0f)).Ease(EaseType.EaseInBack));
		yield return StartCoroutine(tween.WaitForCompletion());

		// Layer, sorting layer, order and the 0.65 scale are put back before pooling, because
		// CollectItem and CollectKey draw from the same TreasureChest_Item pool.
		chestItem.gameObject.SetLayerRecursively(LayerMask.NameToLayer("Default"));
		chestItem.itemSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
		chestItem.itemSprite.SortingOrder = 0;
		chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>().scale = new Vector3(0.65f, 0.65f, 1.0f);
		chestItem.gameObject.SetActive(false);
		
		// The same backwards intro and reset as in CollectKey.
		AEClipTemplate clip = stevenBC.animator.GetClipByName("itemCollect_intro");
		clip.anim.PlayBackwards = true;
		stevenBC.animator.PlayFromFrame(clip.name, clip.anim.lastFrame, true);
		
		while (clip.anim.currentFrame > 2) yield return null;

		stevenBC.animator.returnToDefault = true;
		stevenBC.animator.PlayDefault(true);
		clip.anim.PlayBackwards = false;

		chestItem.itemSprite.GetComponent<Animator>().enabled = true;
		chestItem.itemSprite.GetComponent<tk2dAnimationAdapter>().color = Color.white;

		ObjectPool.PoolObject2(chestItem.gameObject, false);


		// GetInt defaults to 0 here, so the badge tutorial room event plays when the seenBadges
		// key is unset or 0, and the coroutine waits for it to finish.
		if (SaveUtility.GetInt("seenBadges", 0) == 0) {
			// intro badge
			yield return StartCoroutine(GameController.instance.PlayRoomEvent(ObjectPool.instance.GetObjectByComponent<RoomEvent>("BadgeTutorialEvent")));
		}
	}
}

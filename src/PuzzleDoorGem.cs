/*
 * Shows a collectible gem whose colour type selects its sprite and the inventory item it grants.
 * Its guid links it to saved state, so a gem already collected starts hidden. Pressing disables
 * game input and releasing re-enables it. A valid click runs a coroutine that walks the leader to
 * the gem, plays the collect animations with the item display and sounds, then adds the item,
 * records the guid and optionally plays a conversation. Two static locks, canCollect and
 * InteractiveRoomObject.isInteracting, are set before the coroutine starts and cleared at its end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleDoorGem : MonoBehaviour {
	/// <summary>
	/// Maps each gem colour to its sprite name. Refresh looks up the current type here, so a type
	/// missing from this table would throw KeyNotFoundException.
	/// </summary>
	private static Dictionary<PuzzleDoor1ArmType,string> gemSpriteNames = new Dictionary<PuzzleDoor1ArmType, string>()
		{
			{ PuzzleDoor1ArmType.Blue, "item_puzzlegem_blue" },
			{ PuzzleDoor1ArmType.Green, "item_puzzlegem_green" },
			{ PuzzleDoor1ArmType.Indigo, "item_puzzlegem_purple" },
			{ PuzzleDoor1ArmType.Orange, "item_puzzlegem_orange" },
			{ PuzzleDoor1ArmType.Red, "item_puzzlegem_red" },
		};
	/// <summary>
	/// Item names looked up in ItemDatabase at collection time, keyed the same way as
	/// gemSpriteNames.
	/// </summary>
	private static Dictionary<PuzzleDoor1ArmType, string> itemNames = new Dictionary<PuzzleDoor1ArmType, string>()
		{
			{ PuzzleDoor1ArmType.Blue, "Blue Gem" },
			{ PuzzleDoor1ArmType.Green, "Green Gem" },
			{ PuzzleDoor1ArmType.Indigo, "Indigo Gem" },
			{ PuzzleDoor1ArmType.Orange, "Orange Gem" },
			{ PuzzleDoor1ArmType.Red, "Red Gem" },
		};

	public tk2dSprite holeSprite;
	public tk2dSprite gemSprite;
	public tk2dSpriteAnimator glintAnimator;
	public CircleCollider2D circleCollider2D;
	public tk2dUIItem uiItem;
	public InteractiveRoomObject interactiveRoomObject;
	public Conversation postConversation;
	public AudioClip collectSound;
	public AudioClip putAwaySound;

	private bool _prevEnabled;
	/// <summary>
	/// Static, so it is shared by every gem: while one collect sequence runs, clicks on all other
	/// gems are ignored until it is set back to true.
	/// </summary>
	private static bool canCollect = true;
	private bool _isCollected = false;

	#region Serialized Properties
	[SerializeField,HideInInspector]
	private float _height;public float height { get { return _height; }set {
			if (value == _height) return;
			_height = value;
			
			holeSprite.transform.localPosition = new Vector3(0, _height, 0);
			gemSprite.transform.localPosition = new Vector3(0, _height, -1);
			circleCollider2D.offset = new Vector2(0, _height);
		} }
	
	[SerializeField,HideInInspector]
	private PuzzleDoor1ArmType _type;
	/// <summary>
	/// Changing the type re-skins the gem sprite at once; setting the same value skips Refresh.
	/// </summary>
	public PuzzleDoor1ArmType type {
		get { return _type; }set {
			if (value == _type) return;
			_type = value;
			
			Refresh();
		} }
	
	[HideInInspector]
	public string guid = string.Empty;

	[SerializeField,HideInInspector]
	private float _scale = 1f;
	/// <summary>
	/// Scales the hole and gem sprites in x and y only, with z kept at 1; scale 0.5 gives (0.5,
	/// 0.5, 1) on both.
	/// </summary>
	public float scale {
		get { return _scale; } set {
			if (value == _scale) return;
			_scale = value;
			
			var vscale = new Vector3(_scale, _scale, 1);
			holeSprite.scale = gemSprite.scale = vscale;
		}
	}
	#endregion
	
	public bool isCollected { get { return _isCollected; } }
	
	/// <summary>
	/// A gem already recorded as collected starts hidden, without its glint and with its
	/// interaction collider off, and its handlers then ignore all input.
	/// </summary>
	private void Start() {
		if (PlayerGameState.instance.IsEnvironmentGlintComplete(guid)) {
			_isCollected = true;
			gemSprite.gameObject.SetActive(false);
			glintAnimator.gameObject.SetActive(false);
			interactiveRoomObject.collider2d.enabled = false;
		}
	}
	
	private void OnEnable() {
		uiItem.OnDown += HandleOnDown;
		uiItem.OnClick += HandleOnClick;
		uiItem.OnRelease += HandleOnRelease;
	}
	
	private void OnDisable() {
		uiItem.OnDown -= HandleOnDown;
		uiItem.OnClick -= HandleOnClick;
		uiItem.OnRelease -= HandleOnRelease;
	}
	
	/// <summary>
	/// Once a click sets _isCollected, the release handler returns early and input stays disabled
	/// until the end of PlayCollectSequence.
	/// </summary>
	private void HandleOnDown() {
		if (_isCollected) return;
		
		GameController.instance.DisableInput(this);
	}
	
	private void HandleOnClick() {
		if (_isCollected) return;
		// All three conditions must hold: no other interaction running, this object's item
		// enabled, and no other gem mid-collection. The flags are set before the coroutine starts,
		// so a second click cannot start it twice.
		if (!InteractiveRoomObject.isInteracting && interactiveRoomObject.itemEnabled && canCollect) {
			InteractiveRoomObject.isInteracting = true;
			_isCollected = true;
			canCollect = false;
			StartCoroutine(PlayCollectSequence());
		}
	}
	
	private void HandleOnRelease() {
		if (_isCollected) return;
		
		if (!_isCollected) {
			GameController.instance.EnableInput(this);
		}
	}
	
	#region Methods
	private void Refresh() {
		gemSprite.SetSprite(gemSpriteNames[_type]);
	}
	
	private IEnumerator PlayCollectSequence() {
		glintAnimator.gameObject.SetActive(false);
		interactiveRoomObject.collider2d.enabled = false;
		
		// Move the character
		PlayerCharacter leader = GameController.instance.leader;
		// Stops any running movement and sequence and blocks new sequences during the animation;
		// ignoreSequences is only cleared at the very end.
		leader.battleChar.movement.CancelRunTo();
		leader.battleChar.StopCurrentSequence(true);
		leader.battleChar.ignoreSequences = true;
		
		// Runs the leader to a point 10 units below the gem before the gem is hidden.
		yield return StartCoroutine(leader.battleChar.movement.RunTo(transform.position + new Vector3(0, -10, 0)));
		
		gemSprite.gameObject.SetActive(false);
		
		leader.animator.returnToDefault = false;
		leader.animator.Play("itemCollect_intro", true, true, false);
		AEAnimationTk2d anim = leader.animator.currentAnim;
		
		while (anim.currentFrame < 2) yield return null;
		
		Item item = ItemDatabase.instance.GetItemByName(itemNames[_type]);
		TreasureChestItem treasureChestItem = ObjectPool.instance.GetObjectByComponent<TreasureChestItem>("TreasureChest_Item", false);
		treasureChestItem.transform.position = leader.transform.position + new Vector3(0, 56f, 0);
		treasureChestItem.SetItem(item, 1, true);
		treasureChestItem.gameObject.SetActive(true);
		
		GFAudioManager.instance.PlayClip(collectSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		// Re-read so the wait follows the animation that is current at this point.
		anim = leader.animator.currentAnim;
		while (anim.isPlaying) yield return null;
		
		leader.animator.Play("itemCollect_hold", true, true, false);
		
		yield return new WaitForSeconds(1.25f);
		
		treasureChestItem.gameObject.SetActive(false);
		leader.animator.Play("itemCollect_outro", true, true, false);
		leader.animator.returnToDefault = true;
		
		GFAudioManager.instance.PlayClip(putAwaySound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
		
		anim = leader.animator.currentAnim;
		while (anim.isPlaying) yield return null;
		// Inventory and saved state change only after the outro has finished and a further 0.4 s
		// has passed.
		yield return new WaitForSeconds(.4f);
		
		PlayerGameState.instance.activeInventory.AddItem(item, false);
		PlayerGameState.instance.CompleteEnvironmentGlint(guid, true);
		
		ObjectPool.PoolObject2(treasureChestItem.gameObject, false);
		
		// With a conversation assigned, a pooled DialogueTree is anchored at the lower centre of
		// the GUI camera, and the sequence waits for the conversation to end before returning
		// control.
		if (postConversation != null) {
			DialogueTree dialogueTree = ObjectPool.instance.GetObjectForType("DialogueTree", false, default(Vector3), false).GetComponent<DialogueTree>();
			dialogueTree.transform.parent = GUICamera.instance.anchorLowerCenter;
			dialogueTree.transform.localPosition = Vector3.zero;
			dialogueTree.gameObject.SetActive(true);
			
			yield return StartCoroutine(dialogueTree.PlayConversation(postConversation));
		}
		
		// Input and both shared locks are restored last, so other gems stay blocked for the whole
		// sequence, any conversation included.
		GameController.instance.EnableInput(this);
		leader.battleChar.ignoreSequences = false;
		
		canCollect = true;
		InteractiveRoomObject.isInteracting = false;
	}
	#endregion
}

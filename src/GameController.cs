using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs exploration: starts the level in the map's start room, moves the party to the room a
/// swipe picks (the old room's Exit, the new room's Prepare, the leader runs across while the
/// camera pans, then the new room's Enter runs its events), plays room events and item effects
/// outside battle, and keeps the input lock: input is on only while nobody holds it.
/// </summary>
public class GameController : MonoBehaviour {
	public static GameController instance;

	public event Action ActionEffectStarted;
	public event Action ActionEffectCompleted;

	public RoomMap roomMap;
	public BattleController battleController;
	/// <summary>
	/// The leader first; the others follow the leader.
	/// </summary>
	public List<PlayerCharacter> party = new List<PlayerCharacter>();
	public AudioClip explorationMusic;
	/// <summary>
	/// Clip names under Audio/SFX; one plays when the stage is left.
	/// </summary>
	public List<string> stageCompleteSounds = new List<string>();
	[HideInInspector]
	public int numItemsUsed;

	private Room _curRoom;
	private RoomWaypoint _curRoomWaypoint;
	private HashSet<object> _inputLocks = new HashSet<object>();
	private bool _charactersLoaded;

	/// <summary>
	/// The start room is current from the start, so objects can check it in their Start. A gauntlet
	/// plays on an inventory of its own, not saved; other levels on the main one.
	/// </summary>
	void Awake() {
		instance = this;
		_curRoom = roomMap.startRoom;
		_curRoomWaypoint = roomMap.startWaypoint;
		Level level = PlayerGameState.instance.activeLevel;
		PlayerGameState.instance.SetActiveInventory(level != null && level.isGauntlet ? gameObject.AddComponent<PlayerInventory>() : PlayerInventory.instance);
	}

	void Start() {
		for (int i = 1; i < party.Count; i++) {
			party[i].follow.leader = leader.transform;
		}
		party.ForEach(LoadCharacter);
		_charactersLoaded = true;
		GameCamera.instance.position = _curRoom.transform.position;
		GameCamera.instance.roomSwipeController.OnRoomChange += HandleOnRoomChange;
		PlayerActionSelector.ActionSelected += HandleActionSelected;
		StartCoroutine(EnterFirstRoom());
	}

	void OnDestroy() {
		PlayerActionSelector.ActionSelected -= HandleActionSelected;
	}

	/// <summary>
	/// Gives the member its saved level and badges (worn again, so the collection shows them taken),
	/// and keeps them in the game state, saved as they change.
	/// </summary>
	private void LoadCharacter(PlayerCharacter member) {
		Dictionary<Character, CharacterLevelData> levels = PlayerGameState.instance.data.characterLevels;
		if (levels.ContainsKey(member.character)) {
			member.level.SetData(levels[member.character]);
		}
		levels[member.character] = member.level.data;
		member.level.Updated += SaveUtility.Save;
		CharacterBadges badges = member.battleChar.badges;
		Dictionary<Character, CharacterBadgesData> worn = PlayerGameState.instance.data.characterBadges;
		if (worn.ContainsKey(member.character)) {
			badges.SetData(worn[member.character]);
			worn[member.character].badges.FindAll(uid => uid >= 0).ForEach(uid => ((Badge)ItemDatabase.instance.GetItemById(uid)).isEquipped = true);
		}
		worn[member.character] = badges.data;
		badges.BadgeEquipped += (slot, badge) => SaveUtility.Save();
		badges.BadgeUnequipped += (slot, badge) => SaveUtility.Save();
	}

	/// <summary>
	/// Waits a frame so every object has run Start before the first room's events.
	/// </summary>
	private IEnumerator EnterFirstRoom() {
		DisableInput(this);
		yield return null;
		GFAudioManager.instance.PlayClip(explorationMusic, "exploreMusic", 1f, true, 0f, 0, GFAudioManager.MUSIC_GROUP);
		_curRoom.Prepare();
		WarpPad warpPad = _curRoom.GetComponentInChildren<WarpPad>();
		if (warpPad != null && warpPad.type == WarpPadType.Entrance) {
			yield return StartCoroutine(warpPad.EnterStage());
		}
		yield return StartCoroutine(_curRoom.Enter());
		EnableInput(this);
	}

	private void HandleOnRoomChange(Room room, Direction direction, RoomWaypoint exit, RoomWaypoint enter) {
		StartCoroutine(MoveToRoom(room, direction, exit, enter));
	}

	private IEnumerator MoveToRoom(Room room, Direction direction, RoomWaypoint exit, RoomWaypoint enter) {
		DisableInput(this);
		_curRoom.Exit();
		_curRoom = room;
		_curRoomWaypoint = enter;
		room.Prepare();
		Coroutine pan = GameCamera.instance.StartCoroutine(GameCamera.instance.PanTo(room.transform.position));
		MovementControls movement = leader.battleChar.movement;
		movement.CancelRunTo();
		yield return StartCoroutine(movement.RunTo(exit.transform.position));
		yield return StartCoroutine(movement.RunTo(enter.transform.position, direction));
		yield return pan;
		yield return StartCoroutine(room.Enter());
		EnableInput(this);
	}

	public IEnumerator PlayRoomEvent(RoomEvent roomEvent) {
		DisableInput(roomEvent);
		roomEvent.Init(this, _curRoom);
		roomEvent.Prepare();
		yield return StartCoroutine(roomEvent.Enter());
		roomEvent.Finish();
		EnableInput(roomEvent);
	}

	/// <summary>
	/// Only the scene's current controller answers the (static) selector's event.
	/// </summary>
	private void HandleActionSelected(PlayerCharacter character, IAction action) {
		if (instance == this && PlayerActionSelector.mode == PlayerActionSelectorMode.Explore && isInputEnabled) {
			HandleOutsideActionSelected(character, action);
		}
	}

	/// <summary>
	/// Uses an item outside battle: the leader uses it up on all the gems when it targets all, on
	/// the gem whose health panel the player taps when it targets one ally (the gems' panels show
	/// until then), else on the chosen character. Item effects feed gems: their voices, their panels.
	/// </summary>
	public void HandleOutsideActionSelected(PlayerCharacter character, IAction action, bool closeSelector = true) {
		if (closeSelector) {
			PlayerActionSelector.ForceClose();
		}
		Consumable item = action as Consumable;
		if (item.targetCount == TargetCount.Single && item.targetType == TargetType.Ally) {
			StartCoroutine(UseOnTappedGem(item));
			return;
		}
		UseItem(item, item.targetCount == TargetCount.All ? partyBC.FindAll(bc => bc is GemBC) : new List<BattleCharacter>() { character.battleChar });
	}

	private IEnumerator UseOnTappedGem(Consumable item) {
		GemHealthTap chosen = null;
		Action<GemHealthTap> choose = tap => chosen = tap;
		List<GemHealthTap> panels = party.FindAll(pc => pc.gemHealthTap != null).ConvertAll(pc => pc.gemHealthTap);
		foreach (GemHealthTap panel in panels) {
			panel.Down += choose;
			panel.Show();
		}
		while (chosen == null) {
			yield return null;
		}
		foreach (GemHealthTap panel in panels) {
			panel.Down -= choose;
			panel.Hide();
		}
		UseItem(item, new List<BattleCharacter>() { chosen.gem.battleChar });
	}

	private void UseItem(Consumable item, List<BattleCharacter> targets) {
		PlayerGameState.instance.activeInventory.RemoveItem(item, 1, true);
		numItemsUsed++;
		ActionEffect effect = ObjectPool.instance.GetObjectForType(item.effect.name, false, leader.transform.position).GetComponent<ActionEffect>();
		effect.Init(leader.battleChar, targets, null, item);
		StartCoroutine(WaitForActionEffect(effect));
	}

	public IEnumerator WaitForActionEffect(ActionEffect effect) {
		DisableInput(effect);
		if (ActionEffectStarted != null) {
			ActionEffectStarted();
		}
		yield return StartCoroutine(effect.Play());
		effect.Done();
		ObjectPool.PoolObject2(effect.gameObject, false);
		EnableInput(effect);
		if (ActionEffectCompleted != null) {
			ActionEffectCompleted();
		}
	}

	public void DisableInput(object owner) {
		_inputLocks.Add(owner);
		RefreshInput();
	}

	public void EnableInput(object owner) {
		_inputLocks.Remove(owner);
		RefreshInput();
	}

	/// <summary>
	/// Swiping follows the lock, and so does the action selector (the backpack) outside battle;
	/// in battle the battle states run it.
	/// </summary>
	private void RefreshInput() {
		GameCamera.instance.roomSwipeController.enabled = isInputEnabled;
		if (!leader.battleChar.inBattle) {
			PlayerActionSelector.isEnabled = isInputEnabled;
		}
	}

	public bool isInputEnabled {
		get { return _inputLocks.Count == 0; }
	}

	public PlayerCharacter leader {
		get { return party[0]; }
	}

	public List<BattleCharacter> partyBC {
		get { return party.ConvertAll(p => p.battleChar); }
	}

	public Room curRoom {
		get { return _curRoom; }
	}

	public RoomWaypoint curRoomWaypoint {
		get { return _curRoomWaypoint; }
	}

	public bool charactersLoaded {
		get { return _charactersLoaded; }
	}
}

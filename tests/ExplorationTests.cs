/*
 * Tests for room-entry events and tappable room objects. Each test builds a level with Level,
 * places and wires its objects through the helpers, and calls Wake. It then swipes or simulates
 * taps and polls EngineHost until input is enabled again, checking inventory, saved progress and
 * object state along the way. The scene, game and room fields are shared by all the helpers. Level
 * must run before any helper that places things in a room, because those helpers read the room
 * field.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Exploration and room objects: room events that run when the party enters a room, and the
// objects in rooms that the player taps. Each scene is a BattleScene level (the world with the
// standard pool) with Steven leading; the second room (east) holds what the test needs, and a swipe
// moves the party there.
public class ExplorationTests : EngineTest {
	/// <summary>
	/// Set anew by each Level call, so every test works on its own scene.
	/// </summary>
	BattleScene scene;
	GameController game;
	/// <summary>
	/// The room that At, Tappable, PuzzleDoor, NewShop and PrismCreature place objects in. Level
	/// sets it to the second room, and a test may point it elsewhere before using those helpers.
	/// </summary>
	Room room;

	// The level, asleep; Steven leads Garnet. The game's statics that other runs may have left set
	// are put back.
	Room Level(int rooms = 2) {
		scene = new BattleScene(rooms, Character.Steven, Character.Garnet);
		game = scene.game;
		// These statics outlive a scene. The values set here are the ones the tests expect once an
		// interaction has finished: not interacting, and chests openable.
		InteractiveRoomObject.isInteracting = false;
		TreasureChest.canOpen = true;
		GameManager.difficulty = GameDifficulty.Normal;
		// Index 1 is the room east of the start, which a swipe of -100 enters.
		return room = game.roomMap.rooms[1];
	}

	/// <summary>
	/// Waking hands control to the game. The two-second poll fails the test if input never comes
	/// on, so later taps and swipes never act on a scene that is still starting.
	/// </summary>
	void Wake() {
		WorldScene.Wake(game);
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 2f));
	}

	// Swipes into the second room and waits until its events are done and input is back.
	void EnterRoom() {
		// Room is checked right after the swipe, with no wait, so the switch must already have
		// happened. The 20-second poll below covers the entry events, which may run long (battles,
		// chests).
		WorldScene.Swipe(-100f);
		Assert.Same(room, game.curRoom);
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 20f));
	}

	/// <summary>
	/// Places a component at an offset from the room's position, parents it to the room, and lets
	/// Placeholder fill its references to the given depth (2 unless a caller asks for more).
	/// </summary>
	T At<T>(string name, Vector3 offset, int depth = 2) where T : Component {
		T c = WorldScene.Add<T>(name, room.transform, room.transform.position + offset);
		Placeholder.Fill(c, depth);
		return c;
	}

	// What a blue key shatters into.
	void KeyParticles() {
		// Registers the particle prefab in the scene's pool so that taking a blue key has
		// something to spawn.
		scene.Prefab<ParticleSystem>("KeyParticle_Blue");
	}

	// The dialogue box once it shows the line.
	static DialogueTree Dialogue(string text) {
		DialogueTree tree = null;
		// The assignment inside the lambda keeps the last DialogueTree found. When the poll
		// succeeds, the returned tree is the one showing the wanted text. Polls for up to 10
		// seconds.
		Assert.True(EngineHost.RunUntil(() => (tree = Object.FindObjectOfType<DialogueTree>()) != null && tree.lineText.text == text, 10f));
		return tree;
	}

	// A tappable object: a uiItem with its collider on the object.
	T Tappable<T>(string name, Vector3 offset) where T : Component {
		// The uiItem and its BoxCollider2D sit on the same GameObject as the returned component,
		// so tests can reach both through GetComponent.
		GameObject go = WorldScene.Add<tk2dUIItem>(name, room.transform, room.transform.position + offset).gameObject;
		go.AddComponent<BoxCollider2D>();
		return go.AddComponent<T>();
	}

	static AudioClip Clip(string name, float seconds = 1f) {
		// One channel at 44100 samples per second, so seconds scales the sample count. A 1-second
		// clip is 44100 samples, and 100 seconds is 4,410,000, long enough that it cannot end
		// during a test.
		return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
	}

	static bool Playing(AudioClip clip) {
		// True when any AudioSource under the audio manager holds this clip and is playing. The
		// clip is matched by reference, not by name.
		return System.Array.Exists(GFAudioManager.instance.GetComponentsInChildren<AudioSource>(), s => s.clip == clip && s.isPlaying);
	}

	/// <summary>
	/// The inventory in use right now. The gauntlet test shows it can differ from
	/// PlayerInventory.instance.
	/// </summary>
	PlayerInventory inventory {
		get { return PlayerGameState.instance.activeInventory; }
	}

	[Fact]
	public void CollectItemEventGivesTheKeyBeforeTheLeaderHoldsItUp() {
		Level();
		KeyParticles();
		CollectItemEvent pickup = At<CollectItemEvent>("Pickup", new Vector3(0f, 30f, 0f));
		pickup.guid = "pickup-1";
		pickup.item = ItemDatabase.instance.GetItemByName("Blue Key");
		room.onEnterRoomEvents.Add(pickup);
		Wake();
		WorldScene.Swipe(-100f);
		// The item holder appearing marks the moment of the hold-up. The key count and completion
		// are checked then, so the item is already in the inventory while the leader is still
		// holding it up.
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<TreasureChestItem>() != null, 10f));
		Assert.True(PlayerGameState.instance.IsRoomEventCompleted("pickup-1"));
		Assert.Equal(1, inventory.GetNumKeys(KeyType.Blue));
		// The leader is moved onto the pickup's spot, 30 above the room's position.
		Assert.Equal(pickup.transform.position, game.leader.transform.position);
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 10f));
		// Once input is back, the holder is gone, the leader has returned to idle, and he follows
		// sequences again.
		Assert.Null(Object.FindObjectOfType<TreasureChestItem>());
		Assert.Equal("idle", game.leader.battleChar.animator.currentClip.name);
		Assert.False(game.leader.battleChar.ignoreSequences);
	}

	[Fact]
	public void ConversationEventPlaysOnEntryAndPoolsItsDialogue() {
		Level();
		ConversationEvent talk = room.gameObject.AddComponent<ConversationEvent>();
		talk.conversation = BattleScene.NewConversation("LOOK_A_DOOR");
		room.onEnterRoomEvents.Add(talk);
		Wake();
		WorldScene.Swipe(-100f);
		DialogueTree tree = Dialogue("LOOK_A_DOOR");
		// While showing, the dialogue hangs from the lower-centre GUI anchor.
		Assert.Same(GUICamera.instance.anchorLowerCenter, tree.transform.parent);
		// Waiting a full second without a tap proves the dialogue does not close by itself. Input
		// stays off until the tap area is clicked.
		EngineHost.Run(1f);
		Assert.False(game.isInputEnabled);
		tree.tapArea.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 2f));
		Assert.True(talk.isComplete);
		Assert.False(tree.gameObject.activeSelf);
		// After closing, the tree is hidden and reparented to the pool, ready to be reused.
		Assert.Same(scene.pool.gameObject, tree.transform.parent.gameObject);
	}

	[Fact]
	public void EncounterSpawnsItsEnemiesAndHoldsTheFollowersUntilTheBattleEnds() {
		Level();
		EncounterEvent encounter = scene.Encounter(room);
		// The enemy definition marks where the enemy appears: 150 to the right of the room's
		// position.
		EnemyDefinition definition = At<EnemyDefinition>("Scorpion", new Vector3(150f, 0f, 0f));
		BattleCharacter prefab = scene.EnemyPrefab<BattleCharacter>("Scorpion", 0);
		prefab.xpReward = 25;
		definition.enemyPrefab = prefab.gameObject;
		definition.level = 6;
		definition.scale = 1.5f;
		definition.direction = Direction.West;
		encounter.encounter.enemies.Add(definition);
		Ability escape = BattleScene.NewAbility("Escape", scene.Prefab<ActionEffect>("EscapeEffect"), TargetType.Self);
		PlayerCharacter garnet = scene.Member(Character.Garnet);
		garnet.GetComponent<BattleCharacter>().abilities.Add(escape);
		// A 100-second clip keeps the exploration music playing for the whole test, so it stops
		// only because of the battle.
		game.explorationMusic = Clip("explore", 100f);
		Wake();
		Assert.True(GFAudioManager.instance.IsPlaying("exploreMusic"));

		WorldScene.Swipe(-100f);
		Assert.True(EngineHost.RunUntil(() => scene.battle.stateType == BattleState.SelectingAction, 10f));
		BattleCharacter enemy = scene.battle.enemies[0];
		// Each value set on the definition is checked on the spawned enemy: its position, its
		// parent (the room), facing west, level 6, and a scale of 1.5 on x and y with z left at 1.
		// The prefab's xp reward of 25 carries over.
		Assert.Equal(definition.transform.position, enemy.transform.position);
		Assert.Same(room.transform, enemy.transform.parent);
		Assert.Equal(Direction.West, enemy.direction.direction);
		Assert.Equal(6, enemy.level.level);
		Assert.Equal(new Vector3(1.5f, 1.5f, 1f), enemy.transform.localScale);
		Assert.Equal(25, enemy.xpReward);
		Assert.Equal("gui_enemyhealth_yellow", enemy.healthBar.frame.spriteName);
		// During the battle, Garnet's follow component is off and the exploration music is
		// stopped.
		Assert.False(garnet.follow.enabled);
		Assert.False(GFAudioManager.instance.IsPlaying("exploreMusic"));

		scene.Use(garnet, escape);
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 10f));
		// After escaping, the enemy is hidden, Garnet is out of battle and following again, and
		// the music is back on. The encounter stays incomplete, so it is not recorded as done.
		Assert.Equal(BattleResult.Escape, scene.battle.battleResult);
		Assert.False(enemy.gameObject.activeSelf);
		Assert.False(garnet.battleChar.inBattle);
		Assert.True(garnet.follow.enabled);
		Assert.True(GFAudioManager.instance.IsPlaying("exploreMusic"));
		Assert.False(encounter.isComplete);
	}

	[Fact]
	public void FollowerRunsAfterTheLeaderOnlyOnceHeIsFarEnough() {
		Level();
		BattleCharacter garnet = scene.Member(Character.Garnet).GetComponent<BattleCharacter>();
		garnet.animator.AddClip("run_north", 4, true);
		Wake();
		MovementControls leader = game.leader.battleChar.movement;
		Vector3 start = garnet.transform.position;
		// A 30-unit run north is too short to start the follower. A second of running leaves her
		// exactly where she started.
		leader.StartCoroutine(leader.RunTo(leader.transform.position + new Vector3(0f, 30f, 0f)));
		EngineHost.Run(1f);
		Assert.Equal(start, garnet.transform.position);

		// After a 150-unit run, she switches to run_north within a second and is back to idle
		// within five. She ends 38 to 40 units from the leader, so she closes the gap but stops
		// short of him.
		leader.StartCoroutine(leader.RunTo(leader.transform.position + new Vector3(0f, 150f, 0f)));
		Assert.True(EngineHost.RunUntil(() => garnet.animator.currentClip.name == "run_north", 1f));
		Assert.True(EngineHost.RunUntil(() => garnet.animator.currentClip.name == "idle", 5f));
		Assert.InRange(Vector3.Distance(garnet.transform.position, leader.transform.position), 38f, 40f);
	}

	[Fact]
	public void CurrencyCounterShowsChangesAndTheKeysHeld() {
		Level();
		Wake();
		// The counter is created under the GUI camera, with three key slots, each a sprite and a
		// text mesh.
		CurrencyCounter counter = Placeholder.Create<CurrencyCounter>("CurrencyCounter", GUICamera.instance.transform);
		for (int i = 0; i < 3; i++) {
			counter.keySprites.Add(WorldScene.Add<tk2dSprite>("Key" + i, counter.transform, Vector3.zero));
			counter.keyTextMeshes.Add(WorldScene.Add<tk2dTextMesh>("Count" + i, counter.transform, Vector3.zero));
		}
		// Caps currency at 50. This cap is what the additions below run into.
		inventory.SetMaxCurrency(50, false);
		inventory.AddKey(KeyType.Red, 1, false);
		inventory.AddKey(KeyType.Orange, 1, false);
		// One frame passes between the two batches of key changes. After them, orange is gone and
		// the slots pack down to red then blue, with blue's count of 2 in the second slot. The
		// unused third slot is hidden.
		EngineHost.Frame();
		inventory.AddKey(KeyType.Blue, 2, false);
		inventory.RemoveKey(KeyType.Orange, false);
		Assert.Equal(new[] { "gui_key_red", "gui_key_blue" }, new[] { counter.keySprites[0].spriteName, counter.keySprites[1].spriteName });
		Assert.Equal("2", counter.keyTextMeshes[1].text);
		Assert.False(counter.keySprites[2].gameObject.activeSelf);

		// Adding 20 to the starting 0 shows "20" in white.
		inventory.AddCurrency(20, false);
		Assert.True(counter.isShowing);
		Assert.Equal("20", counter.textMesh.text);
		Assert.Equal(Color.white, counter.textMesh.color);
		EngineHost.Run(0.6f);
		// 20 + 40 = 60, but the count stops at the 50 cap and turns yellow.
		inventory.AddCurrency(40, false);
		Assert.Equal("50", counter.textMesh.text);
		Assert.Equal(Color.yellow, counter.textMesh.color);
		// At 0.9 s after the last change the counter still shows. At 1.1 s it has hidden, so it
		// hides about one second after the most recent change.
		EngineHost.Run(0.9f);
		Assert.True(counter.isShowing);
		EngineHost.Run(0.2f);
		Assert.False(counter.isShowing);
	}

	[Fact]
	public void SceneryDarkensBushesBelowTheCameraAndStretchesTheTongue() {
		Level();
		// ChildOnAwake is placed under the game object, set to reparent into the room, and marked
		// inactive.
		ChildOnAwake child = WorldScene.Add<ChildOnAwake>("Moss", game.transform, Vector3.zero);
		child.newParent = room.transform;
		child.isActive = false;
		tk2dSprite bush = At<tk2dSprite>("Bush", new Vector3(0f, -85f, 0f));
		bush.gameObject.AddComponent<BushDarkener>();
		Wake();
		// After waking, it sits under the room, is inactive, and its ChildOnAwake component is
		// gone, so the move happens once.
		Assert.Same(room.transform, child.transform.parent);
		Assert.False(child.gameObject.activeSelf);
		Assert.Null(child.GetComponent<ChildOnAwake>());
		// The bush is 85 below the camera, halfway into the darkening band.
		Assert.Equal(0.8f, bush.color.r, 3);
		// Moving the camera down to y = -200 takes the bush out of the darkening band. A single
		// frame later it is back to plain white.
		GameCamera.instance.position = new Vector3(0f, -200f, 0f);
		EngineHost.Frame();
		Assert.Equal(Color.white, bush.color);

		ChameleonTongue tongue = Placeholder.Create<ChameleonTongue>("OrangeChameleonTongue");
		EngineHost.Frame();
		// Tweens the tongue's length property to 40 over 0.2 s. The 0.3 s run lets the tween
		// finish. The tongue's width then equals the length, and the tip sits 2 beyond it, at 42.
		Holoville.HOTween.HOTween.To(tongue, 0.2f, new Holoville.HOTween.TweenParms().Prop("length", 40f));
		EngineHost.Run(0.3f);
		Assert.Equal(40f, tongue.tongue.dimensions.x);
		Assert.Equal(42f, tongue.tip.transform.localPosition.x);
	}

	[Fact]
	public void HealingPoolHealsTheFollowersOnceWhenTapped() {
		Level();
		PlayerCharacter garnet = scene.Member(Character.Garnet);
		HealingPool pool = Tappable<HealingPool>("HealingPool", new Vector3(0f, 60f, 0f));
		// Each reference the pool uses is set by hand: its uiItem, an animator, an input disabler
		// tied to the same uiItem, the room it belongs to, and a healing event with its own guid.
		pool.uiItem = pool.GetComponent<tk2dUIItem>();
		pool.animator = pool.gameObject.AddComponent<Animator>();
		pool.inputDisabler = pool.gameObject.AddComponent<InputDisabler>();
		pool.inputDisabler.uiItem = pool.uiItem;
		pool.gameObject.AddComponent<RoomObject>().room = room;
		HealingPoolEvent heal = pool.gameObject.AddComponent<HealingPoolEvent>();
		heal.healingPool = pool;
		heal.guid = "pool-1";
		pool.roomEvent = heal;
		Wake();
		EnterRoom();
		// The gem GUI showing is the sign the room is ready. Garnet's hit points are dropped to 5
		// after that, so nothing in the entry can restore them first.
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<GemGUI>() != null, 2f));
		garnet.battleChar.stats.hitPoints = 5;

		// Tapping takes input away at once and stops Garnet following.
		pool.uiItem.SimulateClick();
		Assert.False(game.isInputEnabled);
		Assert.False(garnet.follow.enabled);
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 10f));
		// She goes from 5 back up to 30. The leader is left standing 40 below the pool.
		Assert.Equal(30, garnet.battleChar.stats.hitPoints);
		Assert.Equal(pool.transform.position + new Vector3(0f, -40f, 0f), game.leader.transform.position);
		Assert.True(garnet.follow.enabled);
		Assert.True(heal.isComplete);
		// With the event complete, the pool's animator and collider are off, so it cannot be used
		// again.
		Assert.False(pool.animator.enabled);
		Assert.False(pool.GetComponent<Collider2D>().enabled);
		Assert.False(InteractiveRoomObject.isInteracting);
	}

	[Fact]
	public void KeyPickedUpOpensTheLightDoorAtItsKeyPad() {
		Level();
		// Pointing room at the first room makes Tappable place the key and pad there. The door on
		// its east side blocks the way into the second room, so the final swipe can only succeed
		// if the door is open.
		room = game.roomMap.rooms[0];
		KeyParticles();
		LightDoorKey key = Tappable<LightDoorKey>("Key", new Vector3(-100f, 0f, 0f));
		key.uiItem = key.GetComponent<tk2dUIItem>();
		key.type = KeyType.Blue;
		// The key's tint adapter sits on a child sprite at the key's own position.
		key.keySpriteTint = WorldScene.Add<tk2dSprite>("Sprite", key.transform, key.transform.position).gameObject.AddComponent<tk2dTintAdapter>();
		LightDoorKeyPad pad = Tappable<LightDoorKeyPad>("KeyPad", new Vector3(200f, 40f, 0f));
		pad.uiItem = pad.GetComponent<tk2dUIItem>();
		pad.type = KeyType.Blue;
		pad.animator = pad.gameObject.AddComponent<Animator>();
		LightDoor door = WorldScene.Add<LightDoor>("LightDoor", room.transform, room.transform.position + new Vector3(270f, 0f, 0f));
		door.keyPad = pad;
		door.room = room;
		pad.lightDoor = door;
		Placeholder.Fill(door);
		door.guid = "door-1";
		door.direction = Direction.East;
		// East is locked in the room data until the door opens. Opening it clears the flag.
		room.roomData.eastLocked = true;
		Wake();

		key.uiItem.SimulateClick();
		// Tapping the key adds one blue key and hides the key object.
		Assert.Equal(1, inventory.GetNumKeys(KeyType.Blue));
		Assert.False(key.gameObject.activeSelf);
		pad.uiItem.SimulateClick();
		// Tapping the pad spends the key and records the door as unlocked by its guid straight
		// away. Input stays off while the door and then the pad disappear.
		Assert.Equal(0, inventory.GetNumKeys(KeyType.Blue));
		Assert.True(PlayerGameState.instance.IsLightDoorUnlocked("door-1"));
		Assert.False(game.isInputEnabled);
		Assert.True(EngineHost.RunUntil(() => !door.gameObject.activeSelf, 10f));
		Assert.False(room.roomData.eastLocked);
		Assert.True(EngineHost.RunUntil(() => !pad.gameObject.activeSelf, 2f));
		Assert.True(game.isInputEnabled);
		Assert.False(InteractiveRoomObject.isInteracting);
		WorldScene.Swipe(-100f);
		// With the east side unlocked, the swipe now reaches the second room.
		Assert.Same(game.roomMap.rooms[1], game.curRoom);
	}

	// A gem door in the second room, its north side locked until it opens: one blue arm, or, with
	// platforms, a row of symbols to tap in the key's order.
	PuzzleDoor1 PuzzleDoor(params PuzzleDoorTapPlatformType[] symbols) {
		PuzzleDoor1 door = WorldScene.Add<PuzzleDoor1>("PuzzleDoor", room.transform, room.transform.position + new Vector3(0f, 120f, 0f));
		door.guid = "door-2";
		door.rumbleSound = Clip("rumble");
		door.roomObject = door.gameObject.AddComponent<RoomObject>();
		door.roomObject.room = room;
		// The sequence key is a child at the door's own position, whose symbolOrder the
		// floor-symbol test checks against the symbols passed in.
		door.sequenceKey = WorldScene.Add<PuzzleDoorSequenceKey>("Key", door.transform, door.transform.position);
		foreach (PuzzleDoorTapPlatformType symbol in symbols) {
			// Every platform is a tappable placed at the room's own position, and their order in
			// tapPlatforms follows the symbols given.
			PuzzleDoorTapPlatform platform = Tappable<PuzzleDoorTapPlatform>("Platform", Vector3.zero);
			platform.uiItem = platform.GetComponent<tk2dUIItem>();
			Placeholder.Fill(platform);
			platform.type = symbol;
			door.tapPlatforms.Add(platform);
		}
		door.sequenceKey.puzzleDoor = door;
		// Filling to depth 3 supplies the door's nested parts. arm3 and the arms are read only
		// after this call.
		Placeholder.Fill(door, 3);
		Placeholder.Fill(door.sequenceKey);
		door.arm3.guid = "arm-3";
		door.arm3.type = PuzzleDoor1ArmType.Blue;
		// The search includes inactive children, so every arm gets a uiItem and a collider, even
		// those hidden at setup.
		foreach (PuzzleDoor1Arm arm in door.GetComponentsInChildren<PuzzleDoor1Arm>(true)) {
			arm.uiItem = arm.gameObject.AddComponent<tk2dUIItem>();
			arm.gameObject.AddComponent<BoxCollider2D>();
		}
		door.numGems = 1;
		// With no symbols the door is gem-only: one gem opens it and the sequence key is hidden.
		// With symbols it becomes a tap sequence of that many platforms.
		if (symbols.Length > 0) {
			door.numTapPlatforms = symbols.Length;
			door.type = PuzzleDoorType.TapSequence;
		} else {
			door.sequenceKey.gameObject.SetActive(false);
		}
		return door;
	}

	[Fact]
	public void WallGemCollectedOpensThePuzzleDoorItIsSocketedInto() {
		Level();
		Item blueGem = ItemDatabase.instance.GetItemByName("Blue Gem");
		PuzzleDoorGem gem = Tappable<PuzzleDoorGem>("Gem", new Vector3(-150f, 80f, 0f));
		gem.uiItem = gem.GetComponent<tk2dUIItem>();
		// The gem's InteractiveRoomObject shares its uiItem, so the gem obeys the same tap gating
		// as other room objects.
		gem.interactiveRoomObject = gem.gameObject.AddComponent<InteractiveRoomObject>();
		gem.interactiveRoomObject.uiItem = gem.uiItem;
		Placeholder.Fill(gem);
		gem.type = PuzzleDoor1ArmType.Blue;
		gem.guid = "gem-1";
		PuzzleDoor1 door = PuzzleDoor();
		Wake();
		// The door locks the room's north side as soon as the level wakes, before the party
		// enters.
		Assert.True(room.roomData.northLocked);
		EnterRoom();

		// Collecting the gem puts one Blue Gem in the inventory and records the glint as complete
		// by its guid. The gem sprite is then hidden.
		gem.uiItem.SimulateClick();
		Assert.False(game.isInputEnabled);
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 10f));
		Assert.Equal(1, inventory.GetNumItems(blueGem));
		Assert.True(PlayerGameState.instance.IsEnvironmentGlintComplete("gem-1"));
		Assert.False(gem.gemSprite.gameObject.activeSelf);
		Assert.False(InteractiveRoomObject.isInteracting);

		// Tapping arm 3 uses up the gem. The room's north side unlocks once the arm activates, and
		// both the arm's trigger and the door's solved state are saved by their guids.
		door.arm3.uiItem.SimulateClick();
		Assert.Equal(0, inventory.GetNumItems(blueGem));
		Assert.True(EngineHost.RunUntil(() => !room.roomData.northLocked, 10f));
		Assert.True(door.arm3.isActivated);
		Assert.True(PlayerGameState.instance.IsTriggerSet("arm-3"));
		Assert.True(PlayerGameState.instance.IsPuzzleDoorSolved("door-2"));
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 2f));
	}

	[Fact]
	public void FloorSymbolsOpenThePuzzleDoorOnlyInTheKeysOrder() {
		Level();
		PuzzleDoor1 door = PuzzleDoor(PuzzleDoorTapPlatformType.Triangle, PuzzleDoorTapPlatformType.Circle, PuzzleDoorTapPlatformType.Square);
		List<PuzzleDoorTapPlatform> platforms = door.tapPlatforms;
		Wake();
		EnterRoom();
		Assert.Equal(new List<PuzzleDoorTapPlatformType> { PuzzleDoorTapPlatformType.Triangle, PuzzleDoorTapPlatformType.Circle, PuzzleDoorTapPlatformType.Square }, door.sequenceKey.symbolOrder);

		// A wrong order: Circle, Triangle, Square. The third tap still lights its platform.
		foreach (int i in new[] { 1, 0, 2 }) {
			platforms[i].uiItem.SimulateClick();
		}
		Assert.True(platforms[2].isActivated);
		// After two seconds every platform is cleared of both activated and correct, and the door
		// stays locked.
		EngineHost.Run(2f);
		Assert.False(platforms.Exists(p => p.isActivated || p.isCorrect));
		Assert.True(room.roomData.northLocked);

		// Tapping Triangle, Circle, Square in the key's order marks each platform correct and
		// unlocks north.
		foreach (int i in new[] { 0, 1, 2 }) {
			platforms[i].uiItem.SimulateClick();
		}
		Assert.True(EngineHost.RunUntil(() => !room.roomData.northLocked, 10f));
		Assert.True(platforms.TrueForAll(p => p.isCorrect));
		Assert.True(PlayerGameState.instance.IsPuzzleDoorSolved("door-2"));
	}

	[Fact]
	public void RoomObjectTakesTapsOnlyAfterEntryThroughAValidSideAndHoldsInputWhilePressed() {
		// Three rooms give a room beyond the statue's, so the party can leave east and come back
		// from that side.
		Level(3);
		InteractiveRoomObject statue = Tappable<InteractiveRoomObject>("Statue", new Vector3(0f, 60f, 0f));
		statue.uiItem = statue.GetComponent<tk2dUIItem>();
		// Only the west waypoint is valid. That is the side the party uses when first entering
		// from the start room.
		statue.validWaypoints.Add(room.roomData.waypointWest);
		InputDisabler holder = statue.gameObject.AddComponent<InputDisabler>();
		holder.uiItem = statue.uiItem;
		Wake();
		// Before entry the statue's uiItem is disabled. Entering from the west enables it.
		Assert.False(statue.uiItem.enabled);
		EnterRoom();
		Assert.True(statue.itemEnabled);
		Assert.True(statue.uiItem.enabled);

		// While the statue is held down, input is off and a swipe leaves the party in the same
		// room. Releasing it brings input back.
		statue.uiItem.SimulateDown();
		Assert.False(game.isInputEnabled);
		WorldScene.Swipe(-100f);
		Assert.Same(room, game.curRoom);
		statue.uiItem.SimulateUp(false);
		Assert.True(game.isInputEnabled);

		WorldScene.Swipe(-100f);
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 10f));
		Assert.NotSame(room, game.curRoom);
		// Leaving turns the statue off. Coming back from the east, which is not a valid waypoint,
		// leaves it off.
		Assert.False(statue.itemEnabled);
		WorldScene.Swipe(100f);
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 10f));
		Assert.Same(room, game.curRoom);
		Assert.False(statue.itemEnabled);
		Assert.False(statue.uiItem.enabled);
	}

	[Fact]
	public void RoomSoundPlaysOnPrepareOrOnEnter() {
		Level();
		PlaySoundEvent early = room.gameObject.AddComponent<PlaySoundEvent>();
		early.sound = Clip("rumble", 5f);
		// The early sound is flagged to play on prepare. It is listed first, but the flag, not
		// list order, decides when it plays.
		early.onPrepare = true;
		PlaySoundEvent late = room.gameObject.AddComponent<PlaySoundEvent>();
		late.sound = Clip("chime", 5f);
		room.onEnterRoomEvents.AddRange(new RoomEvent[] { early, late });
		Wake();
		WorldScene.Swipe(-100f);
		// The early sound starts as soon as the swipe happens. The late one starts only after the
		// entry events finish and input returns. Five-second clips outlast the wait.
		Assert.True(Playing(early.sound));
		Assert.False(Playing(late.sound));
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 10f));
		Assert.True(Playing(late.sound));
	}

	[Fact]
	public void IdleTapPlaysTheVoiceLinesInTurnOneAtATime() {
		// Made with Placeholder alone, outside any level, so it relies on none of the scene
		// fields.
		IdleTap idle = Placeholder.Create<IdleTap>("Lion");
		idle.clips = new List<AudioClip> { Clip("roar"), Clip("purr") };
		// Clips are 1 second long. The tap at time 0 plays the roar. The tap at 0.5 s is ignored,
		// because the roar is still playing. The tap at 1.1 s plays the purr, and the tap at 2.2 s
		// goes back to the roar.
		idle.uiItem.SimulateClick();
		Assert.True(Playing(idle.clips[0]));
		EngineHost.Run(0.5f);
		idle.uiItem.SimulateClick();
		Assert.False(Playing(idle.clips[1]));
		EngineHost.Run(0.6f);
		idle.uiItem.SimulateClick();
		Assert.True(Playing(idle.clips[1]));
		EngineHost.Run(1.1f);
		idle.uiItem.SimulateClick();
		Assert.True(Playing(idle.clips[0]));
	}

	[Fact]
	public void LevelUpIsOfferedAfterAnEntryEventThatStaysDoneAfterARestart() {
		Level();
		RoomEvent once = room.gameObject.AddComponent<RoomEvent>();
		once.guid = "event-1";
		once.onlyOnce = true;
		room.onEnterRoomEvents.Add(once);
		LevelUpPopup popup = null;
		CharacterLevel level = scene.Member(Character.Garnet).GetComponent<CharacterLevel>();
		// Adds a 200-XP step and a level-1 reward of +2 attack to Garnet's level table.
		level.levelTable.xpToNextLevel.Add(200);
		level.levelTable.rewards.Add(new LevelUpReward(1) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Attack, statValueInt = 2 });
		Wake();
		level.AddXP(120);
		WorldScene.Swipe(-100f);
		// The popup, on the middle-centre anchor, comes up before the once-only entry event has
		// completed.
		Assert.True(EngineHost.RunUntil(() => (popup = Object.FindObjectOfType<LevelUpPopup>()) != null, 10f));
		Assert.Same(GUICamera.instance.anchorMiddleCenter, popup.transform.parent);
		Assert.False(once.isComplete);
		popup.rewardButtons[0].uiItem.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 5f));
		// Picking the reward records level 2 as the last one rewarded and raises base attack to
		// 12. The entry event completes only after the popup closes.
		Assert.Equal(2, level.data.lastRewardLevel);
		Assert.Equal(12f, level.GetComponent<CharacterStats>().baseAttack);
		Assert.False(popup.gameObject.activeSelf);
		Assert.True(once.isComplete);

		// Reset reloads from the same saved data. The rebuilt event keeps the same guid but does
		// not set onlyOnce, so the saved completion alone marks it done, and the room reports
		// nothing left unfinished.
		EngineHost.Reset(dataPath);
		Level();
		once = room.gameObject.AddComponent<RoomEvent>();
		once.guid = "event-1";
		room.onEnterRoomEvents.Add(once);
		Wake();
		Assert.True(once.isComplete);
		Assert.False(room.HasUnfinishedEvents());
	}

	[Fact]
	public void ChestTheRoomWaitsForGivesItsItemsAtTheLidsFrame() {
		Level();
		KeyParticles();
		TreasureChest chest = WorldScene.Chest("chest-1", room, new Vector3(60f, 0f, 0f));
		InteractiveRoomObject gate = chest.interactiveRoomObject;
		AEAnimationControllerTk2d lid = chest.GetComponent<AEAnimationControllerTk2d>();
		Item potion = ItemDatabase.instance.GetItemByName("Heal Potion");
		// Items and counts pair by index: two Heal Potions and one Blue Key.
		chest.items.AddRange(new[] { potion, ItemDatabase.instance.GetItemByName("Blue Key") });
		chest.itemCounts.AddRange(new[] { 2, 1 });
		WaitForTreasureChestEvent wait = room.gameObject.AddComponent<WaitForTreasureChestEvent>();
		wait.treasureChest = chest;
		room.onEnterRoomEvents.Add(wait);
		Wake();
		WorldScene.Swipe(-100f);
		// The waiting event enables the chest but keeps general input off, so the chest is the
		// only thing the player can act on.
		Assert.True(EngineHost.RunUntil(() => gate.itemEnabled, 10f));
		Assert.False(game.isInputEnabled);

		chest.uiItem.SimulateClick();
		// The items land while the lid animation is on frame 15 of "open". The chest is saved as
		// open by its guid, but chest.isOpen turns true only when the whole sequence ends.
		Assert.True(EngineHost.RunUntil(() => inventory.GetNumItems(potion) == 2, 10f));
		Assert.Equal("open", lid.currentClip.name);
		Assert.Equal(15, lid.currentAnim.currentFrame);
		Assert.Equal(1, inventory.GetNumKeys(KeyType.Blue));
		Assert.True(PlayerGameState.instance.IsChestOpen("chest-1"));
		Assert.False(chest.isOpen);
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 20f));
		Assert.True(chest.isOpen);
		// He came from the left, so he stands on its left facing it.
		Assert.Equal(chest.transform.position + chest.leftOffset, game.leader.transform.position);
		Assert.Equal(Direction.East, game.leader.battleChar.direction.direction);
		// Afterwards the chest can no longer be tapped, and the statics are back to their resting
		// values.
		Assert.False(chest.uiItem.enabled);
		Assert.True(TreasureChest.canOpen);
		Assert.False(InteractiveRoomObject.isInteracting);
	}

	// A shop in the second room with three potions for sale in its left slot (price 20, 10% off).
	Shop NewShop() {
		Shop shop = WorldScene.Add<Shop>("Shop", room.transform, room.transform.position + new Vector3(0f, 100f, 0f));
		shop.room = room;
		shop.gameObject.AddComponent<Sortable>();
		shop.leftItemLight = WorldScene.Add<tk2dSprite>("Light", shop.transform, Vector3.zero).gameObject;
		// One light object stands in for all three slots.
		shop.centerItemLight = shop.rightItemLight = shop.leftItemLight;
		Placeholder.Fill(shop, 3);
		shop.overlayController.AddClip("reveal", 10);
		shop.idolController.AddClip("idle", 4, true);
		ShopItemDisplay left = shop.leftItemDisplay;
		left.uiItem.gameObject.AddComponent<BoxCollider2D>();
		left.itemSprite.gameObject.AddComponent<tk2dTintAdapter>();
		left.inputDisabler.uiItem = left.uiItem;
		ShopItem potions = ScriptableObject.CreateInstance<ShopItem>();
		potions.item = ItemDatabase.instance.GetItemByName("Heal Potion");
		potions.count = 3;
		// Three potions at 20 each make 60, and the 10% bundle discount takes off 6, for a price
		// of 54.
		potions.bundleDiscount = 10;
		left.shopItem = potions;
		ShopEvent shopEvent = room.gameObject.AddComponent<ShopEvent>();
		shopEvent.shop = shop;
		room.onEnterRoomEvents.Add(shopEvent);
		return shop;
	}

	[Fact]
	public void ShopRevealsItsItemsAndSellsOnlyWhatTheLightStonesPayFor() {
		Level();
		Shop shop = NewShop();
		ShopItemDisplay left = shop.leftItemDisplay;
		ShopDescriptionBubble bubble = shop.shopDescriptionBubble;
		Item potion = left.shopItem.item;
		inventory.SetCurrency(50, false);
		Wake();
		EnterRoom();
		// While in the shop, the currency counter is switched to manual. Leaving switches it back
		// to auto.
		Assert.Equal(CurrencyCounterMode.Manual, GUICamera.instance.currencyCounter.mode);
		Assert.True(EngineHost.RunUntil(() => left.costHolder.localScale == Vector3.one, 3f));
		Assert.Equal("54", left.costTextMesh.text);
		Assert.Equal("x3", left.countTextMesh.text);
		Assert.False(shop.centerItemDisplay.gameObject.activeSelf);

		left.uiItem.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => bubble.gameObject.activeSelf && bubble.buyButton.enabled, 5f));
		// Tapping the slot walks the leader to 85 below it and opens the description bubble.
		Assert.Equal(left.transform.position + new Vector3(0f, -85f, 0f), game.leader.transform.position);
		Assert.Equal("HEAL_POTION_NAME HEAL_POTION_SHOP_DESC", bubble.itemNameTextMesh.text + " " + bubble.itemDescTextMesh.text);
		// With 50 against a price of 54, buying does nothing: the currency stays at 50 and no
		// potions are added.
		bubble.buyButton.SimulateClick();
		Assert.Equal(50, inventory.currency);
		Assert.Equal(0, inventory.GetNumItems(potion));

		inventory.AddCurrency(50, false);
		bubble.buyButton.SimulateClick();
		// Adding 50 gives 100, and 100 - 54 = 46. All three potions arrive, and the sold slot is
		// hidden with its collider off.
		Assert.Equal(46, inventory.currency);
		Assert.Equal(3, inventory.GetNumItems(potion));
		Assert.False(left.gameObject.activeSelf);
		Assert.False(left.uiItem.GetComponent<Collider2D>().enabled);
		Assert.True(EngineHost.RunUntil(() => !shop.shopCurrentInventory.gameObject.activeSelf, 5f));
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 2f));
		WorldScene.Swipe(100f);
		Assert.Equal(CurrencyCounterMode.Auto, GUICamera.instance.currencyCounter.mode);
	}

	// Where the room puts its prism creature, facing west (a prefab in the pool).
	PrefabPlaceholder PrismCreature(string name) {
		MovementControls creature = scene.Prefab<MovementControls>(name);
		creature.gameObject.AddComponent<DirectionControls>();
		// The creature's animator is a child with idle, a 40-frame intro and a 10-frame outro. The
		// creature events play these clips.
		AEAnimationControllerTk2dNew animator = WorldScene.Add<AEAnimationControllerTk2dNew>("Animator", creature.transform, Vector3.zero);
		Placeholder.Fill(animator, 1);
		animator.AddClip("idle", 4, true);
		animator.AddClip("intro", 40);
		animator.AddClip("outro", 10);
		// The spot is 100 right of the room's position. The event spawns a copy of the prefab
		// there, facing west.
		PrefabPlaceholder spot = At<PrefabPlaceholder>("PrismCreature", new Vector3(100f, 0f, 0f));
		spot.prefab = creature.gameObject;
		spot.direction = Direction.West;
		return spot;
	}

	[Fact]
	public void VioletPrismCreatureBurstsIntoTheLightStevenHoldsUp() {
		Level();
		PrefabPlaceholder spot = PrismCreature("VioletPrismCreature");
		scene.Prefab<BossDeathParticles>("Prism_Death_Particle_Violet");
		VioletPrismCreatureEvent violet = room.gameObject.AddComponent<VioletPrismCreatureEvent>();
		violet.prismCreaturePrefab = spot;
		violet.conversation1 = BattleScene.NewConversation("WHO_ARE_YOU");
		violet.conversation2 = BattleScene.NewConversation("IT_GAVE_US_ITS_LIGHT");
		room.onEnterRoomEvents.Add(violet);
		Wake();
		WorldScene.Swipe(-100f);
		Assert.True(EngineHost.RunUntil(() => EngineHost.Find("VioletPrismCreature") != null, 10f));
		// The spawned copy is found by the prefab's name and checked against the spot's position
		// and facing.
		MovementControls copy = EngineHost.Find("VioletPrismCreature").GetComponent<MovementControls>();
		Assert.Equal(spot.transform.position, copy.transform.position);
		Assert.Equal(Direction.West, copy.direction.direction);
		Dialogue("WHO_ARE_YOU").tapArea.SimulateClick();
		Dialogue("IT_GAVE_US_ITS_LIGHT").tapArea.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 10f));
		// After both lines, violet is in the saved lights, the copy is hidden, and the leader is
		// idle again.
		Assert.Contains(CharacterColor.Violet, PlayerGameState.instance.data.lights);
		Assert.False(copy.gameObject.activeSelf);
		Assert.Equal("idle", game.leader.battleChar.animator.currentClip.name);
	}

	// A warp pad in the room with its end-of-level summary.
	static WarpPad Pad(WarpPadType type, Room where) {
		WarpPad pad = WorldScene.Add<WarpPad>("WarpPad", where.transform, where.transform.position + new Vector3(0f, 40f, 0f));
		pad.type = type;
		pad.gameObject.AddComponent<RoomObject>().room = where;
		// The end-of-level summary is a child of the pad and points back to it.
		pad.endLevel = WorldScene.Add<WarpPadEndLevel>("EndLevel", pad.transform, Vector3.zero);
		pad.endLevel.warpPad = pad;
		Placeholder.Fill(pad.endLevel);
		pad.warpPadSprite = WorldScene.Add<tk2dSprite>("Pad", pad.transform, pad.transform.position);
		pad.lightBeamSprite = WorldScene.Add<tk2dSprite>("Beam", pad.transform, pad.transform.position);
		Placeholder.Fill(pad);
		return pad;
	}

	[Fact]
	public void WarpPadsBeamThePartyInAndOutAndTheExitSumsUpTheLevel() {
		Level();
		Level cave = ScriptableObject.CreateInstance<Level>();
		cave.scenePath = "Levels/Cave";
		cave.chestCount = 4;
		// The level counts 4 chests and 2 secrets: 1 hidden room plus 1 other. Three chests are
		// opened and one puzzle door is solved before waking.
		cave.hiddenRoomCount = cave.otherSecretsCount = 1;
		Level next = ScriptableObject.CreateInstance<Level>();
		next.scenePath = "Levels/Next";
		next.sceneName = "Next";
		PlayerGameState.instance.SetActiveLevel(cave);
		foreach (string chest in new[] { "chest-1", "chest-2", "chest-3" }) {
			PlayerGameState.instance.OpenChest(chest, false);
		}
		PlayerGameState.instance.SolvePuzzleDoor("door-1", false);
		WarpPad entrance = Pad(WarpPadType.Entrance, game.roomMap.rooms[0]);
		WarpPad exit = Pad(WarpPadType.Exit, room);
		exit.nextLevel = next;
		bool loading = false;
		// The callback for scene 3 only flips loading, so reaching the loading screen can be
		// detected without leaving the test.
		EngineHost.RegisterScene(3, "LoadingScreen", () => loading = true);
		Wake();
		// On waking at the entrance pad, Garnet stands at (-34, 5) from it, and the leader is
		// active.
		Assert.Equal(entrance.transform.position + new Vector3(-34f, 5f, 0f), scene.Member(Character.Garnet).transform.position);
		Assert.True(game.leader.gameObject.activeSelf);

		EnterRoom();
		WarpPadEndLevel summary = exit.endLevel;
		Assert.True(summary.gameObject.activeSelf);
		// Entering the exit's room shows the summary, marks the level complete and unlocks the
		// next one. The summary reads 3 of 4 chests and 1 of 2 secrets.
		Assert.True(PlayerGameState.instance.activeLevelPlayerData.isComplete);
		Assert.True(PlayerGameState.instance.IsLevelUnlocked(next));
		Assert.Equal("71%", summary.percentageText.text);
		Assert.Equal("3/4", summary.chestCountText.text);
		Assert.Equal("1/2", summary.secretCountText.text);

		summary.continueButton.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => loading, 15f));
		// Continuing loads the next level by its scene name and makes it the active level.
		Assert.Equal("Next", LoadingScreenController.levelToLoad);
		Assert.Same(next, PlayerGameState.instance.activeLevel);
	}

	// A gauntlet's pickups go to a backpack of its own, which the exit hands over to the main one.
	[Fact]
	public void AGauntletPlaysOnItsOwnBackpackThatTheExitHandsOver() {
		Level();
		Item potion = ItemDatabase.instance.GetItemByName("Heal Potion");
		// The two potions go into the main backpack before the gauntlet level becomes active.
		PlayerInventory.instance.AddItem(potion, 2, false);
		TreasureChest chest = WorldScene.Chest("chest-1", game.roomMap.rooms[0], new Vector3(60f, 0f, 0f));
		chest.items.Add(potion);
		WarpPad exit = Pad(WarpPadType.Exit, room);
		Level rift = ScriptableObject.CreateInstance<Level>();
		rift.isGauntlet = true;
		PlayerGameState.instance.SetActiveLevel(rift);
		Wake();
		chest.uiItem.SimulateClick();
		// The chest in the first room is opened before moving on, so its potion goes into the
		// gauntlet's backpack.
		Assert.True(EngineHost.RunUntil(() => chest.isOpen && game.isInputEnabled, 20f));
		EnterRoom();
		Assert.True(exit.endLevel.gameObject.activeSelf);
		// The exit hands that backpack over, so the main one ends with its 2 plus the chest's
		// potion: 3.
		Assert.Equal(3, PlayerInventory.instance.GetNumItems(potion));
	}

	[Fact]
	public void FirstYellowPrismCreatureRunsOffAndGivesNoLight() {
		Level();
		YellowPrismCreatureFirstEvent yellow = room.gameObject.AddComponent<YellowPrismCreatureFirstEvent>();
		yellow.prismCreaturePrefab = PrismCreature("YellowPrismCreature");
		yellow.conversation1 = BattleScene.NewConversation("WAIT");
		yellow.conversation2 = BattleScene.NewConversation("IT_GOT_AWAY");
		room.onEnterRoomEvents.Add(yellow);
		Wake();
		WorldScene.Swipe(-100f);
		Dialogue("WAIT").tapArea.SimulateClick();
		MovementControls copy = EngineHost.Find("YellowPrismCreature").GetComponent<MovementControls>();
		// After the first line, the copy turns east and runs within a second.
		Assert.True(EngineHost.RunUntil(() => copy.direction.direction == Direction.East && copy.isRunning, 1f));
		Dialogue("IT_GOT_AWAY").tapArea.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => game.isInputEnabled, 5f));
		Assert.False(copy.gameObject.activeSelf);
		// When it is over, the copy is hidden 300 east of its spot, and no light has been given.
		Assert.Equal(yellow.prismCreaturePrefab.transform.position + new Vector3(300f, 0f, 0f), copy.transform.position);
		Assert.Empty(PlayerGameState.instance.data.lights);
	}

	// The member whose action wins one battle opens the next one free to act.
	[Fact]
	public void TheWinnerOfOneBattleStartsTheNextUnmarked() {
		Level();
		Room first = game.roomMap.rooms[0];
		// With 1 hit point, one punch wins the first battle in the start room.
		BattleCharacter weak = scene.Enemy(first, "Scorpion");
		weak.stats.baseHitPoints = 1;
		scene.Encounter(first, weak);
		scene.Encounter(room, scene.Enemy(room, "Scorpion"));
		PlayerCharacter garnet = scene.Member(Character.Garnet);
		Ability punch = Resources.Load<Ability>("Abilities/Garnet_Punch");
		garnet.GetComponent<BattleCharacter>().abilities.Add(punch);
		// Enter returns whether the party got into the first battle.
		Assert.True(scene.Enter());
		scene.Use(garnet, punch, weak);
		Assert.True(EngineHost.RunUntil(() => !scene.battle.battleRunning && game.isInputEnabled, 20f));
		// Garnet stays marked as having acted after the win. The next battle starts with that mark
		// cleared.
		Assert.True(garnet.usedThisRound);
		WorldScene.Swipe(-100f);
		Assert.True(EngineHost.RunUntil(() => scene.battle.battleRunning && scene.battle.stateType == BattleState.SelectingAction, 10f));
		Assert.False(garnet.usedThisRound);
	}

	[Fact]
	public void NoEscapeFromAnEncounterInAGauntlet() {
		Level();
		EncounterEvent encounter = scene.Encounter(room, scene.Enemy(room, "Scorpion"));
		Ability escape = BattleScene.NewAbility("Escape", scene.Prefab<ActionEffect>("EscapeEffect"), TargetType.Self);
		PlayerCharacter garnet = scene.Member(Character.Garnet);
		garnet.GetComponent<BattleCharacter>().abilities.Add(escape);
		Level rift = ScriptableObject.CreateInstance<Level>();
		rift.isGauntlet = true;
		PlayerGameState.instance.SetActiveLevel(rift);
		Wake();
		WorldScene.Swipe(-100f);
		Assert.True(EngineHost.RunUntil(() => scene.battle.stateType == BattleState.SelectingAction, 10f));
		// In a gauntlet level the encounter has escape turned off. Using the escape ability does
		// not bring the battle to its Escape state within three seconds.
		Assert.False(encounter.encounter.escapeEnabled);
		scene.Use(garnet, escape);
		Assert.False(EngineHost.RunUntil(() => scene.battle.stateType == BattleState.Escape, 3f));
	}
}

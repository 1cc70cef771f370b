using UnityEngine;

// A small level as a loaded scene holds it: everything is made under an inactive root and then
// activated, so it wakes in order (GameController first, then the cameras, pool, ring, map, rooms
// and party). Rooms stand 568 units apart from west to east, joined by waypoints 250 units either
// side of their centre; the party stands in the first room, leader first.
public static class WorldScene {
	// The blank clips every fighter has (the idles loop), and those of the party's attacks, backpack and chests.
	static readonly string[] Clips = { "idle", "idle_battle", "idle_hurt", "hit", "activate", "death", "run_side" };
	static readonly string[] MemberClips = { "attack1", "attack2", "ukulele", "shrug", "cbbp_intro", "cbbp_idle", "cbbp_outro",
		"cbbp_itemSelect", "searchChest", "itemCollect_intro", "itemCollect_hold", "itemCollect_outro" };

	public static GameController Build(int roomCount, params Character[] members) {
		return Wake(Level(roomCount, members));
	}

	// The level still asleep, for callers that add to it before it wakes.
	public static GameController Level(int roomCount, params Character[] members) {
		Transform level = new GameObject("Level").transform;
		level.gameObject.SetActive(false);
		GameController gc = Add<GameController>("GameController", level, Vector3.zero);
		gc.battleController = Add<BattleController>("BattleController", level, Vector3.zero);
		Placeholder.Fill(gc.battleController, 1);
		GameCamera cam = Add<GameCamera>("GameCamera", level, new Vector3(0f, 0f, -10f));
		cam.tag = "MainCamera";
		cam.gameObject.AddComponent<Camera>();
		cam.gameObject.AddComponent<tk2dCamera>();
		cam.gameObject.AddComponent<Shaker>();
		Placeholder.Fill(cam, 3);
		GUICamera gui = Add<GUICamera>("GUICamera", level, Vector3.zero);
		gui.anchorUpperCenter = Add<Transform>("anchorUpperCenter", gui.transform, Vector3.zero);
		gui.anchorMiddleCenter = Add<Transform>("anchorMiddleCenter", gui.transform, Vector3.zero);
		gui.anchorLowerCenter = Add<Transform>("anchorLowerCenter", gui.transform, Vector3.zero);
		gui.battleGUI = Add<BattleGUI>("battleGUI", gui.transform, Vector3.zero);
		Placeholder.Fill(gui.battleGUI, 2);
		gui.battleGUI.stevenGUI.starCountText.text = "0";
		gui.cinemaBars = Placeholder.Create<CinemaBars>("cinemaBars", gui.transform);
		Add<ObjectPool>("ObjectPool", level, Vector3.zero);
		RoomMap map = gc.roomMap = Add<RoomMap>("RoomMap", level, Vector3.zero);
		for (int i = 0; i < roomCount; i++) {
			Room room = Add<Room>("Room" + i, map.transform, new Vector3(568f * i, 0f, 0f));
			room.roomData.gridPos = new Vector2(i, 0f);
			map.AddRoom(room);
			if (i > 0) {
				Room west = map.rooms[i - 1];
				west.roomData.eastRoom = room;
				room.roomData.westRoom = west;
				west.roomData.waypointEast = Add<RoomWaypoint>("WaypointEast", west.transform, west.transform.position + new Vector3(250f, -40f, 0f));
				room.roomData.waypointWest = Add<RoomWaypoint>("WaypointWest", room.transform, room.transform.position + new Vector3(-250f, -40f, 0f));
			}
		}
		for (int i = 0; i < members.Length; i++) {
			gc.party.Add(Member(members[i], level, new Vector3(-40f * i, -40f, 0f)));
		}
		// The HUD's pause button and wallet, the pause screen, and the same screen laid out for a
		// lost battle (retry or exit).
		gui.pauseButton = Placeholder.Create<PauseButton>("PauseButton", gui.transform);
		gui.currencyCounter = Placeholder.Create<CurrencyCounter>("CurrencyCounter", gui.transform);
		gui.pauseScreen = NewPauseScreen("PauseScreen", gui.transform, gc);
		gui.gameOverScreen = NewPauseScreen("gameOverScreen", gui.transform, gc);
		gui.gameOverScreen.resumeButton.gameObject.SetActive(false);
		return gc;
	}

	// Wakes the level made by Level and runs its first frame.
	public static GameController Wake(GameController gc) {
		gc.transform.parent.gameObject.SetActive(true);
		EngineHost.Frame();
		return gc;
	}

	// A party member: Steven leads as a StevenBC; the gems are GemBCs that follow him.
	static PlayerCharacter Member(Character who, Transform parent, Vector3 position) {
		string name = who.ToString();
		BattleCharacter bc = who == Character.Steven ? (BattleCharacter)Fighter<StevenBC>(name, parent, position, MemberClips) : Fighter<GemBC>(name, parent, position, MemberClips);
		if (bc is GemBC) {
			(bc as GemBC).character = who;
			// The voice a gem answers an item with (there is no audio: a blank clip's name).
			(bc as GemBC).givenItemSounds.Add("vo_" + name.ToLower() + "_thanks");
		}
		bc.gameObject.AddComponent<Follow>();
		bc.gameObject.AddComponent<CharacterBadges>();
		// Longer than GemBC's wait into it before its fade.
		bc.animator.AddClip("revive", 45);
		PlayerCharacter pc = bc.gameObject.AddComponent<PlayerCharacter>();
		pc.character = who;
		pc.canUseItems = who == Character.Steven;
		if (bc is GemBC) {
			// The health panel a tap on the gem slides in.
			bc.gameObject.AddComponent<GemHealthTap>();
		}
		return pc;
	}

	// A fighter with its stats, blank clips (Clips, four frames; the given ones, ten; a jump as long
	// as MovementControls' own, 0.5 s), a level table of one level and its taps on the animator;
	// base attack 10, hit points 30. It wakes at once unless its parent sleeps.
	public static T Fighter<T>(string name, Transform parent, Vector3 position, params string[] clips) where T : BattleCharacter {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.parent = parent;
		go.transform.position = position;
		T bc = go.AddComponent<T>();
		bc.stats = go.AddComponent<CharacterStats>();
		bc.stats.baseHitPoints = 30;
		bc.stats.baseAttack = 10;
		bc.characterName = name;
		bc.animator = Add<AEAnimationControllerTk2dNew>("Animator", go.transform, position);
		Placeholder.Fill(bc.animator, 1);
		bc.uiItem = bc.animator.gameObject.AddComponent<tk2dUIItem>();
		bc.sortable = bc.animator.gameObject.AddComponent<SortableAEAnimationControllerTk2d>();
		go.AddComponent<DirectionControls>();
		go.AddComponent<MovementControls>();
		go.AddComponent<CharacterLevel>().levelTable.xpToNextLevel.Add(100);
		Placeholder.Fill(bc, 2);
		foreach (string clip in Clips) {
			bc.animator.AddClip(clip, 4, clip.StartsWith("idle"));
		}
		foreach (string clip in clips) {
			bc.animator.AddClip(clip, 10);
		}
		bc.animator.AddClip("jump", 15);
		go.SetActive(true);
		return bc;
	}

	// A pause screen (asleep): its toggles and buttons, a stats panel for each party member and the
	// badge grid, its tile a BadgeContentItem that is its own button.
	static PauseScreen NewPauseScreen(string name, Transform parent, GameController gc) {
		PauseScreen screen = Add<PauseScreen>(name, parent, Vector3.zero);
		screen.gameObject.SetActive(false);
		CharacterStatsPanels panels = screen.characterStatsPanels = Add<CharacterStatsPanels>("Panels", screen.transform, Vector3.zero);
		foreach (PlayerCharacter member in gc.party) {
			CharacterStatsPanels.Panel panel = Add<CharacterStatsPanels.Panel>(member.character + "Panel", panels.transform, Vector3.zero);
			Placeholder.Fill(panel, 3);
			panels.panels.Add(panel);
		}
		BadgeCollectionGUI grid = panels.badgeCollection = screen.badgeCollectionGUI = Add<BadgeCollectionGUI>("Badges", screen.transform, Vector3.zero);
		grid.prefabItem = Add<tk2dUILayout>("Tile", grid.transform, Vector3.zero);
		BadgeContentItem tile = Add<BadgeContentItem>("Item", grid.prefabItem.transform, Vector3.zero);
		tile.uiItem = tile.gameObject.AddComponent<tk2dUIItem>();
		Placeholder.Fill(tile, 2);
		Placeholder.Fill(grid, 2);
		Placeholder.Fill(screen, 2);
		return screen;
	}

	// A treasure chest in the room that a tap opens (its lid's idle and open clips blank); its
	// items are to be added.
	public static TreasureChest Chest(string guid, Room room, Vector3 offset) {
		AEAnimationControllerTk2d lid = Add<AEAnimationControllerTk2d>("Chest", room.transform, room.transform.position + offset);
		lid.AddClip("idle", 4, true);
		lid.AddClip("open", 20);
		tk2dUIItem uiItem = lid.gameObject.AddComponent<tk2dUIItem>();
		lid.gameObject.AddComponent<BoxCollider2D>();
		TreasureChest chest = lid.gameObject.AddComponent<TreasureChest>();
		chest.guid = guid;
		chest.interactiveRoomObject = lid.gameObject.AddComponent<InteractiveRoomObject>();
		chest.interactiveRoomObject.uiItem = uiItem;
		return chest;
	}

	public static T Add<T>(string name, Transform parent, Vector3 position) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
	}

	// A touch anywhere: the mouse held down for a frame.
	public static void Press() {
		EngineHost.SetMouse(Vector3.zero, true);
		EngineHost.Frame();
		EngineHost.SetMouse(Vector3.zero, false);
		EngineHost.Frame();
	}

	// A drag of the mouse over three frames, from x 400 to x 400 + dx.
	public static void Swipe(float dx) {
		EngineHost.SetMouse(new Vector3(400f, 200f, 0f), true);
		EngineHost.Frame();
		EngineHost.SetMouse(new Vector3(400f + dx * 0.5f, 200f, 0f), true);
		EngineHost.Frame();
		EngineHost.SetMouse(new Vector3(400f + dx, 200f, 0f), false);
		EngineHost.Frame();
	}
}

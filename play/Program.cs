using System;
using System.Collections.Generic;
using UnityEngine;

// The start: does the engine's part. It loads the boot scene (GamePreparation with its assets from
// Resources/), whose Start loads scene 2, the level; then each line typed stands for a touch of the
// player, and the game's log goes to the console.
public static class Program {
	public static int Main(string[] args) {
		Start();
		EngineHost.RunUntil(() => GameController.instance != null && GameController.instance.isInputEnabled, 60f);
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				continue;
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			float seconds;
			if (words[0] == "quit") {
				break;
			} else if (words[0] == "tap" && arg != "") {
				Tap(arg);
			} else if (words[0] == "swipe" && (arg == "east" || arg == "west")) {
				// The finger drags the other way, pulling the next room into view.
				WorldScene.Swipe(arg == "east" ? -100f : 100f);
			} else if (words[0] == "wait" && float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) && seconds >= 0f) {
				EngineHost.Run(seconds);
			} else {
				Console.WriteLine("Unknown command: " + line.Trim() + " (tap <object name>, swipe east|west, wait <seconds>, quit)");
				continue;
			}
			Show();
		}
		EngineHost.Quit();
		return 0;
	}

	// What the engine does on launch: the prefabs, the scenes of the build (0 the boot, 1 the title
	// screen, 2 the level under its LevelDatabase scene name, 3 the loading screen), and the first
	// scene loaded.
	public static void Start() {
		BattleScene.Stock();
		EngineHost.RegisterScene(0, "Boot", Boot);
		EngineHost.RegisterScene(1, "TitleScreen", Title);
		EngineHost.RegisterScene(2, Resources.Load<LevelDatabase>("LevelDatabase").levels[0].sceneName, Level);
		EngineHost.RegisterScene(3, "LoadingScreen", () => new GameObject("LoadingScreen").AddComponent<LoadingScreenController>());
		Application.LoadLevel(0);
	}

	// The boot scene (it wakes once built): GamePreparation given its assets, the video player under
	// its own parent.
	static void Boot() {
		GamePreparation preparation = new GameObject("GamePreparation").AddComponent<GamePreparation>();
		preparation.gameSettings = Resources.Load<GameSettings>("GameSettings");
		preparation.itemDatabase = Resources.Load<ItemDatabase>("ItemDatabase");
		preparation.levelDatabase = Resources.Load<LevelDatabase>("LevelDatabase");
		preparation.videoManager = WorldScene.Add<MediaPlayerCtrl>("VideoManager", new GameObject("Videos").transform, Vector3.zero);
	}

	// The title screen: its controller, the pool and the settings menu, whose language arrows are
	// wired to it as the scene wires them.
	static void Title() {
		new GameObject("TitleScreen").AddComponent<TitleScreenController>();
		new GameObject("ObjectPool").AddComponent<ObjectPool>().objectPrefabs.AddRange(BattleScene.Stock());
		SettingsMenu settings = Placeholder.Create<SettingsMenu>("SettingsMenu");
		settings.languages.AddRange(new[] { LanguageCode.EN, LanguageCode.FR });
		settings.nextLanguageButton.OnClick += settings.LanguageButtonRight;
		settings.prevLanguageButton.OnClick += settings.LanguageButtonLeft;
	}

	// The level: the party of four with their abilities in the start room; a chest in the room to
	// the east; two scorpions (from the pool's prefab, spawned by the encounter), each dropping a
	// Heal Potion, in the room after it, with a blue light door beyond whose key the level doesn't hold.
	static void Level() {
		BattleScene scene = new BattleScene(3, Character.Steven, Character.Garnet, Character.Amethyst, Character.Pearl);
		PlayerGameState.instance.SetActiveLevel(LevelDatabase.instance.levels[0]);
		string[] abilities = { "Steven_Ukulele", "Garnet_Punch", "Amethyst_Whip", "Pearl_Spear" };
		for (int i = 0; i < abilities.Length; i++) {
			scene.game.party[i].GetComponent<BattleCharacter>().abilities.Add(Resources.Load<Ability>("Abilities/" + abilities[i]));
		}
		Room battleRoom = scene.game.roomMap.rooms[2];
		WorldScene.Chest("chest-1", scene.game.roomMap.rooms[1], new Vector3(60f, 0f, 0f)).items.Add(ItemDatabase.instance.GetItemByName("Heal Potion"));
		BattleCharacter scorpion = scene.EnemyPrefab<BattleCharacter>("Scorpion", 36, "attack");
		scorpion.stats.baseHitPoints = 20;
		scorpion.abilities.Add(Resources.Load<Ability>("Abilities/Scorpion_Sting"));
		LootDropper loot = scorpion.gameObject.AddComponent<LootDropper>();
		loot.items.Add(ItemDatabase.instance.GetItemByName("Heal Potion"));
		loot.chances.Add(100);
		loot.dropBitsChance = 0f;
		EncounterEvent encounter = scene.Encounter(battleRoom);
		for (int i = 0; i < 2; i++) {
			EnemyDefinition enemy = WorldScene.Add<EnemyDefinition>("Scorpion_" + (i + 1), battleRoom.transform, battleRoom.transform.position + new Vector3(150f + 60f * i, 0f, 0f));
			enemy.enemyPrefab = scorpion.gameObject;
			enemy.direction = Direction.West;
			enemy.xpReward = 10;
			encounter.encounter.enemies.Add(enemy);
		}
		LightDoor door = WorldScene.Add<LightDoor>("LightDoor", battleRoom.transform, battleRoom.transform.position + new Vector3(270f, 0f, 0f));
		door.room = battleRoom;
		Placeholder.Fill(door);
		door.guid = "door-1";
		door.direction = Direction.East;
		door.keyPad.lightDoor = door;
		scene.game.transform.parent.gameObject.SetActive(true);
	}

	// What the screen shows (there is no rendering): the room, hit points, the battle's state and
	// stars, the open ring's actions, the gems' health panels shown, the pause or game-over screen
	// and the backpack; out of the level, the title or loading screen.
	static void Show() {
		GameController game = GameController.instance;
		if (game == null) {
			if (UnityEngine.Object.FindObjectOfType<TitleScreenController>() == null) {
				Console.WriteLine("[LoadingScreen]");
				return;
			}
			string title = "[TitleScreen] language " + Language.CurrentLanguage();
			if (EngineHost.Find("ToU_PP_Popup") != null) {
				title += " | terms popup: termsOfUseButton, privacyPolicyButton, acceptButton";
			}
			GameObject pages = EngineHost.Find("ToU_PP_Text");
			if (pages != null) {
				title += " | terms page " + pages.GetComponent<ToUPPText>().pageCounter.text;
			}
			Console.WriteLine(title);
			return;
		}
		BattleController battle = game.battleController;
		Converter<BattleCharacter, string> hitPoints = c => c.name + " " + c.stats.hitPoints + "/" + c.stats.calculatedHitPoints;
		string screen = "[" + game.curRoom.name + "] " + string.Join(", ", game.partyBC.ConvertAll(hitPoints));
		if (battle.battleRunning) {
			screen += " | " + battle.stateType + ", stars " + battle.starCount + " | " + string.Join(", ", battle.enemies.ConvertAll(hitPoints));
		}
		ActionSelector ring = PlayerActionSelector.instance.actionSelector;
		if (ring.gameObject.activeSelf) {
			screen += " | ring: " + string.Join(", ", ring.GetAllActionButtons().FindAll(b => b.gameObject.activeSelf && b.action != null).ConvertAll(b => b.action.actionName)) + (PlayerActionSelector.GetItemsButton() != null ? ", itemsButton" : "");
		}
		List<PlayerCharacter> panels = game.party.FindAll(p => p.gemHealthTap != null && p.gemHealthTap.gui != null);
		if (panels.Count > 0) {
			screen += " | health panels: " + string.Join(", ", panels.ConvertAll(p => p.character.ToString()));
		}
		tk2dTextMesh[] labels = Array.FindAll(GUICamera.instance.GetComponentsInChildren<tk2dTextMesh>(), t => t.name == "GUILabel");
		if (labels.Length > 0) {
			screen += " | " + string.Join(", ", Array.ConvertAll(labels, t => t.text));
		}
		if (GUICamera.instance.pauseScreen.gameObject.activeSelf) {
			screen += " | pause screen: resumeButton, retryButton, exitButton";
		}
		if (GUICamera.instance.gameOverScreen.gameObject.activeSelf) {
			screen += " | game over: retryButton, exitButton";
		}
		PlayerInventory backpack = PlayerInventory.instance;
		screen += " | backpack: " + (backpack.ItemList.Count == 0 ? "empty" : string.Join(", ", backpack.ItemList.ConvertAll(i => i.itemName + " x" + backpack.GetNumItems(i))));
		Console.WriteLine(screen);
	}

	// A touch on the screen that lands on the named object: a click on its own uiItem, else its
	// nearest one below or above (an object without one, as the tap star, takes the touch as it is).
	// "GemGUI <gem>" is that gem's health panel, while shown. A name that no object has may be that
	// of an action on the open ring, or its itemsButton; else the touch lands on no object, which a
	// game waiting for any touch still takes.
	public static void Tap(string name) {
		PlayerCharacter gem = name.StartsWith("GemGUI ") && GameController.instance != null ? GameController.instance.party.Find(p => p.character.ToString() == name.Substring(7) && p.gemHealthTap != null && p.gemHealthTap.gui != null) : null;
		GameObject target = gem != null ? gem.gemHealthTap.gui.gameObject : EngineHost.Find(name);
		tk2dUIItem item = target == null ? null : target.GetComponent<tk2dUIItem>() ?? target.GetComponentInChildren<tk2dUIItem>() ?? target.GetComponentInParent<tk2dUIItem>();
		if (target == null && PlayerActionSelector.instance.actionSelector.gameObject.activeSelf) {
			ActionButton button = name == "itemsButton" ? PlayerActionSelector.GetItemsButton() : PlayerActionSelector.GetActionButtonByName(name);
			item = button == null ? null : button.uiItem;
		}
		if (target == null && item == null) {
			Console.WriteLine("Nothing to tap named " + name + ": the touch lands on the screen");
		}
		EngineHost.SetMouse(new Vector3(400f, 200f, 0f), true);
		EngineHost.Frame();
		if (item != null) {
			item.SimulateClick();
		}
		EngineHost.SetMouse(new Vector3(400f, 200f, 0f), false);
		EngineHost.Frame();
	}
}

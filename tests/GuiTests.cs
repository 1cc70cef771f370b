using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

// The GUI (issue 9): the action ring in battle, End Turn, a conversation, the level-up popup and the
// confirmation popup, each driven from where the game starts it.
public class GuiTests {
	ObjectPool pool;
	BattleController battle;
	PlayerCharacter garnet;
	ActionSelector ring;

	static void Set(object o, string field, object value) {
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
	}

	static GameObject Inactive(string name) {
		GameObject g = new GameObject(name);
		g.SetActive(false);
		return g;
	}

	T Prefab<T>(string name) where T : Component {
		T c = Inactive(name).AddComponent<T>();
		Placeholder.Fill(c, 2);
		pool.objectPrefabs.Add(c.gameObject);
		return c;
	}

	// A component on a new child of an inactive object, so it wakes with its parent.
	static T Child<T>(GameObject parent, string name) where T : Component {
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		return g.AddComponent<T>();
	}

	// Runs a coroutine of the game and tells when it has ended.
	static IEnumerator Then(IEnumerator routine, Action done) {
		yield return routine;
		done();
	}

	void Reset() {
		EngineHost.Reset(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gui-tests"));
		pool = Placeholder.Create<ObjectPool>("ObjectPool");
		Prefab<tk2dTextMesh>("GUILabel");
		GameObject gui = Inactive("GUICamera");
		GUICamera guiCamera = gui.AddComponent<GUICamera>();
		foreach (string anchor in new[] { "anchorUpperCenter", "anchorMiddleCenter", "anchorLowerCenter" }) {
			Set(guiCamera, anchor, new GameObject(anchor).transform);
		}
		guiCamera.battleGUI = Child<BattleGUI>(gui, "battleGUI");
		Placeholder.Fill(guiCamera.battleGUI, 2);
		guiCamera.battleGUI.stevenGUI.starCountText.text = "0";
		gui.SetActive(true);
		ScriptableObject.CreateInstance<ItemDatabase>();
	}

	static Ability NewAbility(string name, int starCost, ActionEffect effect) {
		Ability a = ScriptableObject.CreateInstance<Ability>();
		a.name = name;
		Set(a, "_starCost", starCost);
		Set(a, "_effect", effect);
		Set(a, "_targetType", TargetType.Enemy);
		Set(a, "_canUseInBattle", true);
		return a;
	}

	static BattleCharacter Fighter(string name) {
		GameObject g = Inactive(name);
		g.AddComponent<DirectionControls>();
		g.AddComponent<MovementControls>();
		g.AddComponent<CharacterLevel>().levelTable.xpToNextLevel.Add(100);
		BattleCharacter bc = g.AddComponent<BattleCharacter>();
		bc.animator = Child<AEAnimationControllerTk2dNew>(g, "animator");
		Placeholder.Fill(bc.animator, 1);
		Placeholder.Fill(bc, 2);
		bc.characterName = name;
		bc.stats.baseHitPoints = 30;
		foreach (string clip in new[] { "idle", "idle_battle", "hit", "death", "run_side", "cbbp_intro", "cbbp_idle", "cbbp_outro" }) {
			bc.animator.AddClip(clip, 4, clip.StartsWith("idle"));
		}
		return bc;
	}

	// Garnet, who carries the backpack here, meets a scorpion; the battle waits for the player's action.
	void EnterBattle() {
		Reset();
		if (GameSettings.instance == null) {
			ScriptableObject.CreateInstance<GameSettings>();
		}
		foreach (string banner in new[] { "AttackText", "DefendText", "BattleText" }) {
			Prefab<AEAnimationTk2dNew>(banner).Build(10, 30f);
		}
		Prefab<TargetCursor>("TargetCursor");
		Prefab<ActionButton>("ActionButton");
		GameObject cam = Inactive("GameCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<tk2dCamera>();
		Placeholder.Fill(cam.AddComponent<GameCamera>(), 3);
		cam.SetActive(true);

		GameObject selector = Inactive("PlayerActionSelector");
		ring = Child<ActionSelector>(selector, "ring");
		ring.descriptionPrefab = Inactive("bubble");
		Placeholder.Fill(ring.descriptionPrefab.AddComponent<ActionDescriptionBubble>(), 2);
		Placeholder.Fill(ring, 2);
		ring.star.gameObject.AddComponent<LinkToSortableTk2d>();
		ring.selectionConeLink.sortable = null;
		selector.AddComponent<PlayerActionSelector>().actionSelector = ring;
		selector.SetActive(true);

		BattleCharacter bc = Fighter("Garnet");
		bc.abilities.Add(NewAbility("Whip", 1, Prefab<ActionEffect>("WhipEffect")));
		bc.abilities.Add(NewAbility("Fusion", 10, Prefab<ActionEffect>("FusionEffect")));
		garnet = bc.gameObject.AddComponent<PlayerCharacter>();
		garnet.character = Character.Garnet;
		garnet.canUseItems = true;
		Consumable fruit = ScriptableObject.CreateInstance<Consumable>();
		fruit.itemName = "Star Fruit";
		fruit.canUseInBattle = true;
		PlayerInventory.instance.AddItem(fruit, 1, false);
		BattleCharacter scorpion = Fighter("Scorpion");
		scorpion.transform.position = new Vector3(150, 0, 0);

		GameObject level = Inactive("Level");
		GameController game = level.AddComponent<GameController>();
		battle = level.AddComponent<BattleController>();
		Placeholder.Fill(battle, 1);
		game.battleController = battle;
		game.party.Add(garnet);
		game.roomMap = new GameObject("RoomMap").AddComponent<RoomMap>();
		Room room = Inactive("Room").AddComponent<Room>();
		room.roomMap = game.roomMap;
		game.roomMap.startRoom = room;
		EncounterEvent encounterEvent = room.gameObject.AddComponent<EncounterEvent>();
		encounterEvent.encounter = new Encounter { playBattleMusic = false, playBattleStartSound = false, drawWeaponVOSounds = new System.Collections.Generic.List<string>() };
		encounterEvent.encounter.battleChars.Add(scorpion);
		room.onEnterRoomEvents.Add(encounterEvent);
		garnet.gameObject.SetActive(true);
		scorpion.gameObject.SetActive(true);
		level.SetActive(true);
		room.gameObject.SetActive(true);
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f));
	}

	static void Tap(string actionName) {
		PlayerActionSelector.GetActionButtonByName(actionName).uiItem.SimulateClick();
	}

	[Fact]
	public void TheRingOffersAbilitiesAndItemsAndTakesWhatTheStarsPayFor() {
		EnterBattle();
		garnet.battleChar.uiItem.SimulateClick();
		Assert.True(ring.gameObject.activeSelf);
		Assert.NotNull(PlayerActionSelector.GetActionButtonByName("Whip"));

		bool itemsOpened = false;
		PlayerActionSelector.ItemsOpened += () => itemsOpened = true;
		PlayerActionSelector.GetItemsButton().uiItem.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => itemsOpened, 2f));
		Assert.NotNull(PlayerActionSelector.GetActionButtonByName("Star Fruit"));
		PlayerActionSelector.GetItemsButton().uiItem.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => PlayerActionSelector.GetActionButtonByName("Fusion") != null, 2f));

		// Fusion costs 10 stars of the round's 3: refused, the ring stays.
		Tap("Fusion");
		Assert.Equal(BattleState.SelectingAction, battle.stateType);
		Assert.True(ring.gameObject.activeSelf);
		Tap("Whip");
		Assert.Equal(BattleState.SelectingTargets, battle.stateType);
		Assert.False(ring.gameObject.activeSelf);
	}

	[Fact]
	public void TheRingClosesOnASecondTapUnlessDeselectingIsLocked() {
		EnterBattle();
		int closed = 0;
		PlayerActionSelector.Closed += () => closed++;
		garnet.battleChar.uiItem.SimulateClick();
		PlayerActionSelector.canDeselect = false;
		garnet.battleChar.uiItem.SimulateClick();
		GameCamera.instance.screenTouch.SimulateClick();
		Assert.True(ring.gameObject.activeSelf);
		PlayerActionSelector.canDeselect = true;
		GameCamera.instance.screenTouch.SimulateClick();
		Assert.False(ring.gameObject.activeSelf);
		Assert.Equal(1, closed);
		garnet.battleChar.uiItem.SimulateClick();
		garnet.battleChar.uiItem.SimulateClick();
		Assert.False(ring.gameObject.activeSelf);
		Assert.Equal(2, closed);
	}

	[Fact]
	public void EndTurnGlowsOnceTheStarsAreSpentAndEndsTheTurn() {
		EnterBattle();
		EndTurnButton button = GUICamera.instance.battleGUI.endTurnButton;
		Assert.Equal(EndTurnButtonState.ActiveCold, button.state);
		battle.RemoveStars(battle.starCount);
		Assert.Equal(EndTurnButtonState.ActiveHot, button.state);
		Assert.Equal(button.hotSpriteName, button.sprite.spriteName);
		button.uiItem.SimulateClick();
		Assert.NotEqual(BattleState.SelectingAction, battle.stateType);
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.WaitingForEnemyTurn, 5f));
	}

	[Fact]
	public void AConversationShowsItsLinesInOrderUntilTheLastAnswer() {
		Reset();
		DialogueTree prefab = Prefab<DialogueTree>("DialogueTree");
		for (int i = 0; i < 2; i++) {
			tk2dUIItem choice = new GameObject("choice").AddComponent<tk2dUIItem>();
			choice.transform.SetParent(prefab.transform, false);
			new GameObject("text").AddComponent<tk2dTextMesh>().transform.SetParent(choice.transform, false);
			prefab.choiceButtons.Add(choice);
		}
		Conversation conversation = ScriptableObject.CreateInstance<Conversation>();
		conversation.lines.Add(new Conversation.Line { speaker = "GARNET", text = "HELLO" });
		conversation.lines.Add(new Conversation.Line { speaker = "STEVEN", text = "WHICH", choices = { "item_4", "item_5" } });
		bool done = false;
		pool.StartCoroutine(Then(DialogueTree.Play(conversation), () => done = true));
		EngineHost.Frame();

		DialogueTree tree = UnityEngine.Object.FindObjectOfType<DialogueTree>();
		Assert.Equal("HELLO", tree.lineText.text);
		Assert.False(tree.choiceButtons[0].gameObject.activeSelf);
		tree.tapArea.SimulateClick();
		EngineHost.Frame();
		Assert.Equal("STEVEN", tree.speakerText.text);
		Assert.Equal("item_5", tree.choiceButtons[1].GetComponentInChildren<tk2dTextMesh>().text);
		// A question waits for an answer, not a tap.
		tree.tapArea.SimulateClick();
		EngineHost.Frame();
		Assert.False(done);
		tree.choiceButtons[1].SimulateClick();
		EngineHost.Frame();
		Assert.True(done);
		Assert.Equal("item_5", DialogueTree.lastChoice);
		Assert.False(tree.gameObject.activeSelf);
	}

	[Fact]
	public void TheLevelUpPopupOffersTheRewardsAndTheChosenOneRaisesTheStat() {
		Reset();
		BattleCharacter bc = Fighter("Garnet");
		PlayerCharacter pc = bc.gameObject.AddComponent<PlayerCharacter>();
		pc.character = Character.Garnet;
		bc.gameObject.SetActive(true);
		CharacterLevel.Table table = bc.level.levelTable;
		table.numChoices = 2;
		table.xpToNextLevel.Add(200);
		table.rewards.Add(new LevelUpReward(1) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Attack, statValueInt = 2, isForced = true, isUnique = true });
		table.rewards.Add(new LevelUpReward(2) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Defense, statValueInt = 3 });
		table.rewards.Add(new LevelUpReward(3) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Luck, statValueInt = 1 });
		bc.level.AddXP(120);
		Assert.Equal(2, bc.level.level);
		Assert.Equal(20, bc.level.xp);

		LevelUpPopup popup = Inactive("LevelUp_Menu").AddComponent<LevelUpPopup>();
		for (int i = 0; i < 3; i++) {
			LevelUpRewardButton button = Inactive("reward").AddComponent<LevelUpRewardButton>();
			button.transform.SetParent(popup.transform, false);
			button.popup = popup;
			button.animName = "pick";
			Placeholder.Fill(button, 2);
			button.gameObject.SetActive(true);
			popup.rewardButtons.Add(button);
		}
		bool done = false;
		pool.StartCoroutine(Then(popup.Show(pc), () => done = true));
		EngineHost.Frame();
		Assert.Same(table.rewards[0], popup.rewardButtons[0].reward);
		Assert.True(popup.rewardButtons[1].gameObject.activeSelf);
		Assert.False(popup.rewardButtons[2].gameObject.activeSelf);

		popup.rewardButtons[0].uiItem.SimulateClick();
		Assert.Equal(3f, bc.stats.baseAttack);
		Assert.True(EngineHost.RunUntil(() => done, 3f));
		Assert.Equal(2, bc.level.data.lastRewardLevel);
		Assert.Equal("ATTACK: 3", popup.rewardButtons[0].curStatNameTextMesh.text);
		// A unique reward taken is not offered again.
		bc.level.AddXP(100);
		Assert.DoesNotContain(table.rewards[0], bc.level.GetRewardChoices());
	}

	[Fact]
	public void ResettingTheDataAsksFirstAndOnlyYesResets() {
		Reset();
		ConfirmationPopup prefab = Prefab<ConfirmationPopup>("ConfirmationPopup");
		SettingsMenu menu = Placeholder.Create<SettingsMenu>("SettingsMenu");
		int resets = 0;
		menu.DataReset += () => resets++;
		PlayerInventory.instance.AddCurrency(30, false);

		menu.resetDataButton.SimulateClick();
		ConfirmationPopup popup = UnityEngine.Object.FindObjectOfType<ConfirmationPopup>();
		Assert.Equal("RESET_CONFIRMATION", popup.messageText.text);
		popup.noButton.SimulateClick();
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(0, resets);
		Assert.Equal(30, PlayerInventory.instance.currency);

		menu.resetDataButton.SimulateClick();
		Assert.True(popup.gameObject.activeSelf);
		popup.yesButton.SimulateClick();
		Assert.Equal(1, resets);
		Assert.Equal(0, PlayerInventory.instance.currency);
	}
}

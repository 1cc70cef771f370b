using System;
using System.Collections;
using UnityEngine;
using Xunit;

// The GUI (issue 9): the action ring in battle, End Turn, a conversation, the level-up popup and the
// confirmation popup, each driven from where the game starts it.
public class GuiTests {
	ObjectPool pool;
	BattleController battle;
	PlayerCharacter garnet;
	ActionSelector ring;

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

	// Runs a coroutine of the game and tells when it has ended.
	static IEnumerator Then(IEnumerator routine, Action done) {
		yield return routine;
		done();
	}

	void Reset() {
		EngineHost.Reset(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gui-tests"));
		pool = Placeholder.Create<ObjectPool>("ObjectPool");
		Prefab<tk2dTextMesh>("GUILabel");
	}

	// Garnet, who carries the backpack here, meets a scorpion; the battle waits for the player's action.
	void EnterBattle() {
		EngineHost.Reset(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gui-tests"));
		BattleScene scene = new BattleScene(1, Character.Garnet);
		pool = scene.pool;
		battle = scene.battle;
		ring = scene.ring;
		garnet = scene.Member(Character.Garnet);
		garnet.canUseItems = true;
		BattleCharacter fighter = garnet.GetComponent<BattleCharacter>();
		fighter.abilities.Add(BattleScene.NewAbility("Whip", scene.Prefab<ActionEffect>("WhipEffect"), TargetType.Enemy, 1));
		fighter.abilities.Add(BattleScene.NewAbility("Fusion", scene.Prefab<ActionEffect>("FusionEffect"), TargetType.Enemy, 10));
		Consumable fruit = ScriptableObject.CreateInstance<Consumable>();
		fruit.itemName = "Star Fruit";
		fruit.canUseInBattle = true;
		PlayerInventory.instance.AddItem(fruit, 1, false);
		Room room = scene.game.roomMap.rooms[0];
		scene.Encounter(room, scene.Enemy(room, "Scorpion"));
		Assert.True(scene.Enter());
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
		PlayerCharacter pc = WorldScene.Member(Character.Garnet, null, Vector3.zero);
		BattleCharacter bc = pc.battleChar;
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
		Assert.Equal(12f, bc.stats.baseAttack);
		Assert.True(EngineHost.RunUntil(() => done, 3f));
		Assert.Equal(2, bc.level.data.lastRewardLevel);
		Assert.Equal("ATTACK: 12", popup.rewardButtons[0].curStatNameTextMesh.text);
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

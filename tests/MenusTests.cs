/*
 * Tests the game's battle GUI, menus and tutorials on an engine host. Each test builds a
 * BattleScene level, wakes it, then simulates taps, presses and swipes before checking state,
 * sprites, text and save values. The helpers share the fields scene, battle, room and scorpion, so
 * Scene or Paused must run before Fighter, Offer or Tutorial. Anything the game reads on waking is
 * added before WorldScene.Wake: encounters, prefabs, rewards and room events. Time then moves
 * through EngineHost.Frame, Run or Until, and Until fails the test if its condition is still false
 * when its time runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static BattleState;
using static Character;
using Object = UnityEngine.Object;

// GUI, tutorials and menus, each started where the game starts it: the battle's opening and turns,
// the action ring, End Turn, the battle bar, badges, the pause screen, conversations, level-ups,
// tutorials, settings and shared effects.
public class MenusTests : EngineTest {
	/// <summary>
	/// Per-test state, set by Scene or Paused or by the test itself; tests that build their scene
	/// directly leave room and scorpion unset unless they assign them.
	/// </summary>
	BattleScene scene;
	BattleController battle;
	Room room;
	BattleCharacter scorpion;

	// A level, still asleep, whose first room holds a scorpion that stings (its encounter if asked).
	void Scene(bool encounter, params Character[] party) {
		// The party members become the level's player characters, which Member later looks up by
		// character.
		scene = new BattleScene(1, party);
		battle = scene.battle;
		room = scene.game.roomMap.rooms[0];
		scorpion = scene.Enemy(room, "Scorpion");
		// The sting hits on frame 24.
		scorpion.animator.AddClip("attack", 36);
		// This sting is the scorpion's only ability, so tests that clear scorpion.abilities leave
		// it with nothing to do on its turns, and the first tutorial reads it back as
		// abilities[0].
		scorpion.abilities.Add(Resources.Load<Ability>("Abilities/Scorpion_Sting"));
		// Without this encounter, the test either starts the battle by hand with Init and
		// BeginBattle, or adds a tutorial event that carries its own encounter.
		if (encounter) {
			scene.Encounter(room, scorpion);
		}
	}

	BattleCharacter Fighter(Character who) {
		// Member returns the walking party character, and the battle component is read from that
		// same object.
		return scene.Member(who).GetComponent<BattleCharacter>();
	}

	// An effect that does nothing.
	ActionEffect Blank {
		// Takes the Blank prefab from the pool when the pool already has that type, and only makes
		// a new one through scene.Prefab when it does not.
		get { return scene.pool.HasType("Blank") ? scene.pool.objectPrefabs.Find(p => p.name == "Blank").GetComponent<ActionEffect>() : scene.Prefab<ActionEffect>("Blank"); }
	}

	Ability NewAbility(string name, int starCost, string group = "") {
		// An enemy-targeted ability with the do-nothing effect, so only its star cost, use limit
		// and group decide how the ring treats it.
		Ability a = BattleScene.NewAbility(name, Blank, TargetType.Enemy, starCost);
		// An empty path puts the button on the main ring; a name such as "songs" puts it under
		// that group's button, where it stays hidden until the group is tapped.
		BattleScene.Set(a, "_selectorPath", group);
		return a;
	}

	static Consumable NewItem(string name, bool inBattle = true) {
		// A bare consumable: tests that need a target type, target count or effect set those
		// fields themselves through BattleScene.Set.
		Consumable item = ScriptableObject.CreateInstance<Consumable>();
		item.itemName = name;
		item.canUseInBattle = inBattle;
		// One copy goes into the backpack, so the item appears among the ring's item buttons;
		// inBattle false makes it show there greyed.
		PlayerInventory.instance.AddItem(item, 1, false);
		return item;
	}

	// A hint label the game shows (its key, in English).
	static bool Shown(string text) {
		// Only active text meshes count, because GetComponentsInChildren without its
		// includeInactive flag skips inactive objects, so a hidden hint reads as not shown.
		return Array.Exists(GUICamera.instance.GetComponentsInChildren<tk2dTextMesh>(), t => t.text == text);
	}

	static ActionButton Button(string actionName) {
		// Returns null when no button of that name is on the ring. Tests use this to see whether a
		// group is folded or a backpack page is turned.
		return PlayerActionSelector.GetActionButtonByName(actionName);
	}

	static void Tap(string actionName) {
		// Dereferences the button straight away, so a name that is not on the ring makes Tap throw
		// instead of doing nothing.
		Button(actionName).uiItem.SimulateClick();
	}

	static BattleGUI Bar {
		get { return GUICamera.instance.battleGUI; }
	}

	// A level with its pause button and pause screen (a panel per member and the badge grid).
	PauseScreen Paused(params Character[] party) {
		scene = new BattleScene(1, party);
		// The true flag searches inactive children too, because the pause screen stays inactive
		// until the pause button opens it. The level is not woken here, so callers can add badges
		// and rewards first.
		return scene.game.transform.parent.GetComponentInChildren<GUICamera>(true).pauseScreen;
	}

	static BadgeContentItem Tile(PauseScreen screen, int slot) {
		// Tiles come in the order the badges entered the inventory: the grid test expects Power at
		// slot 0 and Study at slot 1.
		return screen.badgeCollectionGUI.CachedContentItems[slot].GetComponentInChildren<BadgeContentItem>();
	}

	static CharacterStatsPanelBadgeSlot Slot(PauseScreen screen, int panel) {
		// Panels follow party order, so panel 0 is Steven's and panel 1 Garnet's in these tests;
		// only each panel's first badge slot is used.
		return screen.characterStatsPanels.panels[panel].badgeSlot1;
	}

	static Badge Badge(string name) {
		// Adds one copy of the database's own badge to the inventory so the pause screen's grid
		// lists it.
		Badge badge = (Badge)ItemDatabase.instance.GetItemByName(name);
		PlayerInventory.instance.AddItem(badge, 1, false);
		return badge;
	}

	static void Until(Func<bool> condition, float seconds = 10f) {
		// RunUntil steps the engine until the condition holds or the seconds run out, and a
		// timeout fails the test here instead of letting it wait forever.
		Assert.True(EngineHost.RunUntil(condition, seconds));
	}

	static void ReadTheLine() {
		// Waits for a conversation to open, taps its tap area once, then runs a frame so the tap
		// takes effect; a one-line conversation closes with this.
		Until(() => Object.FindObjectOfType<DialogueTree>() != null);
		Object.FindObjectOfType<DialogueTree>().tapArea.SimulateClick();
		EngineHost.Frame();
	}

	void Offer(Character who, params LevelUpReward[] rewards) {
		foreach (LevelUpReward reward in rewards) {
			// Forced rewards are listed first by the popup: the level-up tests pick them with
			// rewardButtons[0].
			reward.isForced = true;
			// The reward joins the level table of the member's battle character. The restart test
			// calls Offer again after EngineHost.Reset so the rebuilt table has the same reward.
			Fighter(who).level.levelTable.rewards.Add(reward);
		}
	}

	// A one-hit attack (its tap star untapped): the whip's effect.
	static ActionEffect Punch {
		get { return Resources.Load<Ability>("Abilities/Amethyst_Whip").effect; }
	}

	// A tutorial encounter with the scorpion in the room, set up before the level wakes.
	T Tutorial<T>() where T : EncounterEvent {
		// The event sits on the room and runs from its onEnterRoomEvents list, so it must be added
		// before the level wakes. Its encounter uses the scorpion that Scene(false, ...) placed.
		T e = room.gameObject.AddComponent<T>();
		e.encounter = BattleScene.NewEncounter(scorpion);
		room.onEnterRoomEvents.Add(e);
		return e;
	}

	[Fact]
	public void AmbushFadesTheEnemiesInAndTheyMoveFirst() {
		Scene(false, Steven, Garnet);
		scene.Prefab<Animator>("AmbushText");
		scene.Prefab<Transform>("Ambush_Particles");
		// French makes the ambush use the localized defend banner, which is what the
		// DefendText_Localized check below depends on.
		Language.SwitchLanguage(LanguageCode.FR);
		WorldScene.Wake(scene.game);
		// The state table swaps the normal preparing state for the ambush one; BeginBattle then
		// runs as a coroutine on the controller.
		battle.Init(scene.game.party, BattleScene.NewEncounter(scorpion), scene.game, new Dictionary<BattleState, IBattleState> { { PreparingForBattle, new PreparingForAmbushState() } });
		battle.StartCoroutine(battle.BeginBattle());

		Until(() => battle.stateType == WaitingForEnemyTurn);
		// With no enemy side set, the leader stands 180 left and 45 below the room centre, and
		// Garnet stands at the formation's first offset from him.
		Vector3 leader = room.transform.position + new Vector3(-180f, -45f, 0f);
		Assert.Equal(leader, Fighter(Steven).transform.position);
		Assert.Equal(leader + battle.partyFormation.offsets[0], Fighter(Garnet).transform.position);
		// The fade-in has finished: the enemy's tint is back to full white.
		Assert.Equal(Color.white, scorpion.animator.currentAnim.color);
		Assert.Equal("DefendText_Localized", GUICamera.instance.anchorUpperCenter.GetChild(0).name);
		// One round's stars are already given before the enemy acts.
		Assert.Equal(battle.starsPerRound, battle.starCount);
		// The enemy's half of the round is done: the player's turn follows, then the round ends.
		Until(() => battle.stateType == SelectingAction);
		Assert.True(battle.enemyTurnComplete);
		scene.EndTurn();
		Assert.Equal(WaitingForEnemyTurn, battle.stateType);
		// Ending the player's half closes the round and adds a second round's stars, so the count
		// doubles.
		Assert.Equal(2 * battle.starsPerRound, battle.starCount);
	}

	[Fact]
	public void EndedTurnPassesToTheEnemyThenTheNextRoundBringsStars() {
		Scene(true, Steven, Garnet);
		room.GetComponent<EncounterEvent>().encounter.enemySide = Direction.West;
		Assert.True(scene.Enter());
		// Enemies on the West: the party lines up east of the centre, its formation mirrored.
		Vector3 leader = room.transform.position + new Vector3(180f, -45f, 0f);
		Assert.Equal(leader, Fighter(Steven).transform.position);
		Assert.Equal(leader + new Vector3(50f, 30f, 0f), Fighter(Garnet).transform.position);
		Assert.True(Bar.gameObject.activeSelf);

		List<string> log = new List<string>();
		// Each handler records the battle state at the moment its event fires, so the log shows
		// both the order of the events and the state changes between them.
		battle.PlayerTurnEnded += () => log.Add("player:" + battle.stateType);
		battle.EnemyTurnEnded += () => log.Add("enemy:" + battle.stateType);
		battle.TurnEnded += () => log.Add("turn:" + battle.stateType);
		battle.RoundEnded += () => log.Add("round:" + battle.stateType);
		// Set only to check that the new round clears it along with both turn flags.
		battle.itemUsed = true;
		scene.EndTurn();
		Transform bar = GUICamera.instance.anchorUpperCenter;
		// The newest banner is the last child of the upper anchor.
		AEAnimationTk2dNew banner = bar.GetChild(bar.childCount - 1).GetComponent<AEAnimationTk2dNew>();
		Assert.Equal("DefendText", banner.name);
		// The defend banner from the start of the turn plays backwards as the player's turn ends.
		Assert.True(banner.PlayBackwards);
		Until(() => log.Count == 5);
		// Five events in this order: the player's turn ends, the turn passes to the enemy's wait,
		// the enemy's turn ends, then the round ends and the turn ends once action selection is
		// back.
		Assert.Equal(new[] { "player:EndTurn", "turn:WaitingForEnemyTurn", "enemy:EndTurn", "round:SelectingAction", "turn:SelectingAction" }, log);
		Assert.Equal(2 * battle.starsPerRound, battle.starCount);
		Assert.False(battle.itemUsed || battle.playerTurnComplete || battle.enemyTurnComplete);
	}

	[Fact]
	public void EndTurnGlowsOnceTheStarsAreSpentAndEndsTheTurn() {
		Scene(true, Garnet);
		Assert.True(scene.Enter());
		EndTurnButton button = Bar.endTurnButton;
		// The button stays cold while unspent stars remain.
		Assert.Equal(EndTurnButtonState.ActiveCold, button.state);
		// Spending every star turns the button hot, and its sprite changes to the hot sprite.
		battle.RemoveStars(battle.starCount);
		Assert.Equal(EndTurnButtonState.ActiveHot, button.state);
		Assert.Equal(button.hotSpriteName, button.sprite.spriteName);
		button.uiItem.SimulateClick();
		// The click leaves action selection at once; the enemy's wait follows within five seconds.
		Assert.NotEqual(SelectingAction, battle.stateType);
		Until(() => battle.stateType == WaitingForEnemyTurn, 5f);
	}

	[Fact]
	public void RingRefusesForHarmonyBeforeStarsBeforeUsesAndGreysABarredEscape() {
		Scene(true, Steven, Garnet);
		// Escape is barred for this encounter, so the ring greys the Escape button before any tap.
		room.GetComponent<EncounterEvent>().encounter.escapeEnabled = false;
		BattleCharacter garnet = Fighter(Garnet);
		Ability kick = NewAbility("Kick", 5);
		BattleScene.Set(kick, "_numUsesPerBattle", 1);
		garnet.abilities.AddRange(new[] { NewAbility("Punch", 1), kick, NewAbility("Fusion", 0), NewAbility("Escape", 9) });
		Assert.True(scene.Enter());
		// Garnet's full harmony is 30 (see the portrait test), so 20 is two thirds, short of the
		// three quarters the fourth button needs.
		garnet.stats.hitPoints = 20;
		// Kick's single use for this battle is spent before the ring opens.
		battle.actionUseCounts[kick] = 1;
		garnet.uiItem.SimulateClick();
		EngineHost.Run(0.5f);
		// Four abilities open the ring's radial mask to 240 degrees.
		Assert.Equal(240f, scene.ring.radialMask.angle);
		Assert.False(Button("Escape").isEnabled);

		// Four buttons: the fourth needs 3/4 of the harmony; Kick lacks stars before its use.
		Tap("Escape");
		Assert.True(Shown("NOT_ENOUGH_HARMONY"));
		// The first round gives 3 stars (see the star counter test), fewer than Kick's 5, so the
		// star message wins and the use limit is not reported yet.
		Tap("Kick");
		Assert.True(Shown("NOT_ENOUGH_STAR_POINTS"));
		Assert.False(Shown("ONLY_ONE_FUSION"));
		// Six more stars make 9. Show is called again so the ring reads the new count, and Kick
		// then passes the star check and hits its spent use.
		battle.AddStars(6);
		scene.ring.Show(battle.starCount);
		Tap("Kick");
		Assert.True(Shown("ONLY_ONE_FUSION"));
		// A refused tap leaves the battle in action selection with the ring still open.
		Assert.Equal(SelectingAction, battle.stateType);
		Assert.True(scene.ring.gameObject.activeSelf);
		// Fusion costs no stars and has no use limit, so the tap moves on to target selection and
		// the ring hides.
		Tap("Fusion");
		Assert.Equal(SelectingTargets, battle.stateType);
		Assert.False(scene.ring.gameObject.activeSelf);
	}

	[Fact]
	public void GroupButtonsFoldOutAndTheBackpackPagesFiveItemsRound() {
		Scene(true, Steven);
		BattleCharacter steven = Fighter(Steven);
		steven.abilities.AddRange(new[] { NewAbility("Encourage", 0), NewAbility("Lucky", 1, "songs"), NewAbility("Strong", 1, "songs") });
		// Six items, the last not usable in battle: five fill page one, and Item5 lands alone on
		// page two, greyed.
		for (int i = 0; i < 6; i++) {
			NewItem("Item" + i, i != 5);
		}
		Assert.True(scene.Enter());
		steven.uiItem.SimulateClick();
		Assert.Null(Button("Lucky"));
		// The group buttons are private, so reflection reads the ring's groupButtons map to reach
		// the songs button.
		ActionButton songs = ((Dictionary<string, ActionButton>)typeof(ActionSelector).GetField("groupButtons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scene.ring))["songs"];
		songs.uiItem.SimulateClick();
		Assert.NotNull(Button("Strong"));
		// A second tap folds the group; its buttons leave over a short animation, hence the wait
		// for Strong to go.
		songs.uiItem.SimulateClick();
		Until(() => Button("Strong") == null, 1f);
		Assert.NotNull(Button("Encourage"));

		PlayerActionSelector.GetItemsButton().uiItem.SimulateClick();
		Until(() => Button("Item0") != null, 1f);
		Assert.Equal("1/2", scene.ring.pageText.text);
		Assert.Null(Button("Item5"));
		// Paging wraps around: Next from page 2 goes to page 1, and Previous from page 1 goes back
		// to page 2.
		scene.ring.nextButton.SimulateClick();
		Assert.Equal("2/2", scene.ring.pageText.text);
		Assert.False(Button("Item5").isEnabled);
		scene.ring.nextButton.SimulateClick();
		Assert.Equal("1/2", scene.ring.pageText.text);
		scene.ring.previousButton.SimulateClick();
		Assert.Equal("2/2", scene.ring.pageText.text);
		// Tapping the backpack again leaves the items and brings the abilities back.
		PlayerActionSelector.GetItemsButton().uiItem.SimulateClick();
		Until(() => Button("Encourage") != null, 2f);
	}

	[Fact]
	public void AMemberWhoHasActedThisRoundGetsNoRing() {
		Scene(true, Steven, Garnet);
		Fighter(Garnet).abilities.Add(NewAbility("Punch", 1));
		Assert.True(scene.Enter());
		// Use plays Garnet's punch on the scorpion; once selection returns she is marked as having
		// acted this round.
		scene.Use(scene.Member(Garnet), Fighter(Garnet).abilities[0], scorpion);
		Until(() => battle.stateType == SelectingAction);
		Assert.True(scene.Member(Garnet).usedThisRound);
		// Tapping a member who has acted opens no ring.
		Fighter(Garnet).uiItem.SimulateClick();
		Assert.False(scene.ring.gameObject.activeSelf);
	}

	// An item leaves Steven free to act: his ring opens again, its backpack refuses a second item
	// this round, and his ability still plays.
	[Fact]
	public void AnItemLeavesItsUserFreeToActButNotToUseAnother() {
		Scene(true, Steven, Garnet);
		Fighter(Steven).abilities.Add(NewAbility("Song", 1));
		Consumable potion = (Consumable)ItemDatabase.instance.GetItemByName("Heal Potion");
		// Two potions, so the refusal below comes from the one-item rule and not from an empty
		// backpack.
		PlayerInventory.instance.AddItem(potion, 2, false);
		Assert.True(scene.Enter());
		scene.Use(scene.Member(Steven), potion, Fighter(Garnet));
		Until(() => battle.stateType == SelectingAction);
		Fighter(Steven).uiItem.SimulateClick();
		Assert.True(scene.ring.gameObject.activeSelf);
		// The backpack is greyed because an item was already used this round, even though Steven
		// himself has not acted.
		Assert.False(PlayerActionSelector.GetItemsButton().isEnabled);
		PlayerActionSelector.GetItemsButton().uiItem.SimulateClick();
		Assert.True(Shown("ONLY_ONE_ITEM"));
		Tap("Song");
		// Pressing the scorpion picks it as the song's target; Steven is marked as having acted
		// once the song plays.
		scorpion.uiItem.SimulateDown();
		Until(() => scene.Member(Steven).usedThisRound);
	}

	[Fact]
	public void TheRingClosesOnASecondTapUnlessDeselectingIsLocked() {
		Scene(true, Garnet);
		BattleCharacter garnet = Fighter(Garnet);
		garnet.abilities.Add(NewAbility("Punch", 1));
		Assert.True(scene.Enter());
		int closed = 0;
		// Counts every close of the ring, whichever way it happens.
		PlayerActionSelector.Closed += () => closed++;
		garnet.uiItem.SimulateClick();
		// With deselection locked, neither a second tap on Garnet nor a tap on the screen closes
		// the ring.
		PlayerActionSelector.canDeselect = false;
		garnet.uiItem.SimulateClick();
		GameCamera.instance.screenTouch.SimulateClick();
		Assert.True(scene.ring.gameObject.activeSelf);
		PlayerActionSelector.canDeselect = true;
		// Unlocked, a screen tap closes it: the first close.
		GameCamera.instance.screenTouch.SimulateClick();
		Assert.False(scene.ring.gameObject.activeSelf);
		Assert.Equal(1, closed);
		// One tap opens the ring and a second tap on the same member closes it: the second close.
		garnet.uiItem.SimulateClick();
		garnet.uiItem.SimulateClick();
		Assert.False(scene.ring.gameObject.activeSelf);
		Assert.Equal(2, closed);
	}

	[Fact]
	public void PortraitTracksHarmonyAndTheFacesReactForASecond() {
		Scene(true, Steven, Garnet);
		Assert.True(scene.Enter());
		// Steven cannot be targeted, so the scorpion's sting has to land on Garnet.
		Fighter(Steven).properties.isTargetable = false;
		BattleCharacter garnet = Fighter(Garnet);
		GemGUI portrait = Bar.GetGemGUI(Garnet);
		StevenGUI leader = Bar.stevenGUI;
		Assert.Equal("30/30", portrait.harmonyText.text);
		// The bar's full width, taken before any damage.
		float full = portrait.harmonyBar.width;
		scene.EndTurn();
		Until(() => garnet.stats.hitPoints < 30);
		Assert.Equal(garnet.stats.hitPoints + "/30", portrait.harmonyText.text);
		// The fill is the full width times the share of harmony left; for example, 24 of 30
		// harmony gives 0.8 of the width.
		Assert.Equal(full * garnet.stats.hitPointsPercent, portrait.harmonyBar.fill.Width, 3);
		// Right after the hit, Garnet's portrait and Steven's face both show their hurt sprites.
		Assert.Equal("gui_charbox_garnet3", portrait.characterHead.spriteName);
		Assert.Equal("gui_charbox_steven4", leader.faceSprite.spriteName);
		// Just over a second later, both faces are back to their resting sprites.
		EngineHost.Run(1.05f);
		Assert.Equal("gui_charbox_garnet1", portrait.characterHead.spriteName);
		Assert.Equal("gui_charbox_steven1", leader.faceSprite.spriteName);
	}

	[Fact]
	public void TappingAGemOutsideBattleShowsItsPanelForTwoSecondsFromTheLastTap() {
		scene = new BattleScene(1, Steven, Garnet);
		GemHealthTap tap = scene.Member(Garnet).GetComponent<GemHealthTap>();
		WorldScene.Wake(scene.game);
		// Outside battle, tapping a gem opens its health panel, linked to that gem and set 25
		// below its anchor.
		tap.gem.uiItem.SimulateClick();
		EngineHost.Run(0.3f);
		Assert.Same(tap.gem, tap.gui.playerCharacter);
		Assert.Equal(-25f, tap.gui.transform.localPosition.y, 3);
		// The second tap at 1.6 s restarts the two seconds. The panel is still up at 3.1 s, past
		// the 2 s the first tap alone would have given, and gone by 4.1 s, after 3.6 s.
		EngineHost.Run(1.3f);
		tap.gem.uiItem.SimulateClick();
		EngineHost.Run(1.5f);
		Assert.NotNull(tap.gui);
		GemGUI panel = tap.gui;
		EngineHost.Run(1f);
		Assert.Null(tap.gui);
		// A closed panel is hidden and no longer refers to its character.
		Assert.False(panel.gameObject.activeSelf);
		Assert.Null(panel.playerCharacter);
	}

	[Fact]
	public void KnockedOutGemLeavesItsRemainsUntilARevivalGemBringsItBack() {
		Scene(true, Steven, Garnet);
		BattleCharacter steven = Fighter(Steven), garnet = Fighter(Garnet);
		// Five harmony, so a single sting knocks Garnet out.
		garnet.stats.baseHitPoints = 5;
		// Adds the clip that the revival animation plays.
		garnet.animator.AddClip("healed", 4);
		Consumable gem = (Consumable)ItemDatabase.instance.GetItemByName("Revive Gem");
		PlayerInventory.instance.AddItem(gem, 1, false);
		ReviveGemItemEffect revive = (ReviveGemItemEffect)gem.effect;
		// A percent heal: 60 here, worked out against her base harmony.
		revive.isPercent = true;
		revive.healAmount = 60;
		Assert.True(scene.Enter());
		// Steven cannot be targeted, so the sting goes to Garnet.
		steven.properties.isTargetable = false;
		GemGUI portrait = Bar.GetGemGUI(Garnet);
		List<string> log = new List<string>();
		((GemBC)garnet).Revive += g => log.Add("revive");
		((GemBC)garnet).ReviveComplete += g => log.Add("complete");

		scene.EndTurn();
		Until(() => garnet.properties.isFallen);
		// The knocked-out gem leaves a remains object tied to her, and her own sprites are hidden
		// while it is there.
		GemDeath remains = Object.FindObjectOfType<GemDeath>();
		Assert.Same(garnet, remains.gemCharacter);
		Assert.False(((AEAnimationControllerTk2dNew)garnet.animator).spritesHolder.gameObject.activeSelf);
		// Her portrait shows its knocked-out sprite and Steven's face changes too.
		Assert.Equal("gui_charbox_garnet4", portrait.characterHead.spriteName);
		Assert.Equal("gui_charbox_steven2", Bar.stevenGUI.faceSprite.spriteName);

		Until(() => battle.stateType == SelectingAction);
		// Steven uses the gem on the fallen Garnet once action selection is back.
		scene.Use(scene.Member(Steven), gem, garnet);
		Until(() => !garnet.properties.isFallen);
		// Revive fires before ReviveComplete, and she can be targeted again afterwards.
		Assert.Equal(new[] { "revive", "complete" }, log);
		Assert.True(garnet.properties.isTargetable);
		// 60% of 5.
		Assert.Equal(3, garnet.stats.hitPoints);
		Assert.False(remains.gameObject.activeSelf);
		Assert.True(((AEAnimationControllerTk2dNew)garnet.animator).spritesHolder.gameObject.activeSelf);
		Assert.Equal("gui_charbox_garnet2", portrait.characterHead.spriteName);
		// The single gem is used up.
		Assert.Equal(0, PlayerInventory.instance.GetNumItems(gem));
	}

	[Fact]
	public void StarCounterCountsUpEachRoundAndTurnsGoldAtItsCap() {
		Scene(true, Steven);
		// The scorpion has nothing to use, so its turns pass without damage and only the stars
		// change.
		scorpion.abilities.Clear();
		Assert.True(scene.Enter());
		StevenGUI counter = Bar.stevenGUI;
		// Three stars a round: the counter reads 3, 6, then 9. At 9, the cap, the x turns to the
		// colour (255, 207, 68).
		for (int stars = 3; stars <= 9; stars += 3) {
			// Waits for the count-up to finish and the star-add text to hide before reading the
			// counter.
			Until(() => counter.displayCount == stars && !counter.starAddText.gameObject.activeSelf, 3f);
			Assert.Equal(stars.ToString(), counter.starCountText.text);
			Assert.Equal(stars == 9 ? new Color(1f, 207f / 255f, 68f / 255f, 1f) : Color.white, counter.xText.color);
			scene.EndTurn();
		}
		// Stars past the cap fade away: the counter stays at 9.
		Until(() => battle.stateType == SelectingAction, 3f);
		// The fourth round's stars still show their star-add text, even though they push nothing
		// past the cap.
		Assert.True(counter.starAddText.gameObject.activeSelf);
		Until(() => !counter.starAddText.gameObject.activeSelf, 3f);
		Assert.Equal(9, counter.displayCount);
		// Removing 4 of 9 leaves 5, below the cap, and the x goes back to white.
		battle.RemoveStars(4);
		Assert.Equal("5", counter.starCountText.text);
		Assert.Equal(Color.white, counter.xText.color);
	}

	[Fact]
	public void PauseButtonStopsTheGameAndResumeOrExitLeaveTheScreen() {
		PauseScreen screen = Paused(Steven);
		WorldScene.Wake(scene.game);
		PauseButton button = GUICamera.instance.pauseButton;
		button.uiItem.SimulateClick();
		Assert.True(screen.gameObject.activeSelf);
		// Pausing stops game time and hides the pause button's sprite.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(button.buttonSprite.gameObject.activeSelf);
		// Resume brings time back at once, but the screen takes 0.35 s to leave, and exit stays
		// disabled until it has gone.
		screen.resumeButton.SimulateClick();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(screen.exitButton.enabled);
		Assert.True(button.uiItem.enabled);
		EngineHost.Run(0.35f);
		Assert.False(screen.gameObject.activeSelf);
		Assert.True(screen.exitButton.enabled);

		bool loading = false;
		// Scene 3 stands for the loading screen, and loading it only sets the flag.
		EngineHost.RegisterScene(3, "LoadingScreen", () => loading = true);
		button.uiItem.SimulateClick();
		// Exit sends the loading screen to the title, and it restores time even though the game
		// was paused.
		screen.exitButton.SimulateClick();
		EngineHost.Frame();
		Assert.True(loading);
		Assert.Equal("TitleScreen", LoadingScreenController.levelToLoad);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void BadgeGridShowsOnceBadgesAreSeenAndATapSelectsAndMarksTheBadge() {
		PauseScreen screen = Paused(Steven, Garnet);
		Badge power = Badge("Power Badge");
		Badge study = Badge("Study Badge");
		WorldScene.Wake(scene.game);
		// Until seenBadges is saved, the pause screen keeps the badge grid hidden.
		screen.Show();
		Assert.False(screen.badgeCollectionGUI.scrollableArea.gameObject.activeSelf);
		screen.Hide();
		SaveUtility.SetInt("seenBadges", 1);
		List<Badge> selected = new List<Badge>();
		// Collects every badge the grid reports as selected, including a null for a deselect.
		screen.badgeCollectionGUI.BadgeSelected += selected.Add;
		screen.Show();
		EngineHost.Frame();
		Assert.True(screen.badgeCollectionGUI.scrollableArea.gameObject.activeSelf);
		Assert.Same(power, Tile(screen, 0).badge);
		Assert.Same(study, Tile(screen, 1).badge);
		// The second tile sits 46 below the first.
		Assert.Equal(new Vector3(0f, -46f, 0f), screen.badgeCollectionGUI.CachedContentItems[1].localPosition);
		// A badge the player has not viewed carries its new mark.
		Assert.True(Tile(screen, 0).newText.gameObject.activeSelf);

		// Tapping selects the badge: the speech bubble shows its name key, the new mark goes, and
		// the inventory records it as viewed.
		Tile(screen, 0).uiItem.SimulateClick();
		Assert.True(screen.badgeCollectionGUI.speechBubble.gameObject.activeSelf);
		Assert.Equal("POWER_BADGE_NAME", screen.badgeCollectionGUI.speechBubble.titleText.text);
		Assert.False(Tile(screen, 0).newText.gameObject.activeSelf);
		Assert.True(PlayerInventory.instance.HasViewedItem(power));
		// Tapping the selected tile again deselects it: the bubble hides and the grid reports
		// null.
		Tile(screen, 0).uiItem.SimulateClick();
		Assert.False(screen.badgeCollectionGUI.speechBubble.gameObject.activeSelf);
		Assert.Equal(new[] { power, null }, selected);
	}

	[Fact]
	public void PanelSlotPutsTheSelectedBadgeOnAndTakesItOffWithItsBonus() {
		PauseScreen screen = Paused(Steven, Garnet);
		Badge power = Badge("Power Badge");
		// An on-attack bonus that never fires is not taken off either.
		power.effects.Add(new BadgeEffect { type = BadgeEffectType.StatBonus, condition = BadgeEffectCondition.OnAttack, characterStatType = CharacterStatsType.Attack, intValue = 25 });
		SaveUtility.SetInt("seenBadges", 1);
		WorldScene.Wake(scene.game);
		BattleCharacter garnet = Fighter(Garnet);
		List<string> log = new List<string>();
		garnet.badges.BadgeEquipped += (slot, b) => log.Add("on " + b.itemName);
		garnet.badges.BadgeUnequipped += (slot, b) => log.Add("off");
		GUICamera.instance.pauseButton.uiItem.SimulateClick();
		EngineHost.Frame();
		// Selects the badge in the grid first; a slot tap then wears whatever is selected.
		Tile(screen, 0).uiItem.SimulateClick();
		// Steven can't wear it; Garnet can.
		Slot(screen, 0).uiItem.SimulateClick();
		// -1 marks an empty slot: Steven's stays empty.
		Assert.Equal(-1, Fighter(Steven).badges.data.badges[0]);
		Slot(screen, 1).uiItem.SimulateClick();
		// The slot stores the badge's database id, 17 here, and attack becomes 1 + 25/100 = 1.25.
		Assert.Equal(17, garnet.badges.data.badges[0]);
		Assert.Equal(1.25f, garnet.stats.attackModifier, 3);
		Assert.Same(power, Slot(screen, 1).badge);
		// Wearing the badge clears the grid's selection.
		Assert.Null(screen.badgeCollectionGUI.selectedBadge);
		// A badge that is worn fades to 0.3 alpha in the grid and its tile stops taking taps.
		Assert.Equal(0.3f, Tile(screen, 0).animationAdapter.color.a, 3);
		Assert.False(Tile(screen, 0).uiItem.enabled);

		// Tapping a full slot takes the badge off: the slot goes back to -1, attack back to 1, and
		// the tile is usable again.
		Slot(screen, 1).uiItem.SimulateClick();
		EngineHost.Frame();
		Assert.Equal(-1, garnet.badges.data.badges[0]);
		Assert.Equal(1f, garnet.stats.attackModifier, 3);
		Assert.False(power.isEquipped);
		Assert.True(Tile(screen, 0).uiItem.enabled);
		Assert.Equal(new[] { "on Power Badge", "off" }, log);
	}

	// Garnet's level with its harmony reward, and the badge she wears, are back after a restart.
	[Fact]
	public void LevelRewardAndWornBadgeAreBackAfterARestartOnTheSameSave() {
		// +5 harmony, so Garnet's base 30 becomes 35.
		LevelUpReward harmony = new LevelUpReward(1) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.HitPoints, statValueInt = 5 };
		PauseScreen screen = Paused(Steven, Garnet);
		Offer(Garnet, harmony);
		Badge("Power Badge");
		SaveUtility.SetInt("seenBadges", 1);
		WorldScene.Wake(scene.game);
		// 100 XP takes her to level 2 (the popup test shows 120 XP gives level 2 with 20 left
		// over).
		Fighter(Garnet).level.AddXP(100);
		LevelUpPopup popup = scene.pool.GetObjectByComponent<LevelUpPopup>("LevelUp_Menu");
		scene.game.StartCoroutine(popup.Show(scene.Member(Garnet)));
		// Picks the harmony reward, then wears the Power Badge in Garnet's slot through the pause
		// screen.
		popup.rewardButtons[0].uiItem.SimulateClick();
		GUICamera.instance.pauseButton.uiItem.SimulateClick();
		EngineHost.Frame();
		Tile(screen, 0).uiItem.SimulateClick();
		Slot(screen, 1).uiItem.SimulateClick();

		// Restarts the engine on the same data path, so only what was saved comes back.
		EngineHost.Reset(dataPath);
		Paused(Steven, Garnet);
		// The level table is rebuilt with the new scene, so the reward is offered again for the
		// saved level to apply.
		Offer(Garnet, harmony);
		WorldScene.Wake(scene.game);
		Assert.Equal(2, Fighter(Garnet).level.level);
		Assert.Equal(35, Fighter(Garnet).stats.baseHitPoints);
		Assert.Equal(17, Fighter(Garnet).badges.data.badges[0]);
		// Looked up by the saved id, the badge is marked as worn again and its 1.25 attack is
		// back.
		Assert.True(((Badge)ItemDatabase.instance.GetItemById(17)).isEquipped);
		Assert.Equal(1.25f, Fighter(Garnet).stats.attackModifier, 3);
	}

	[Fact]
	public void BadgeTutorialWalksFromThePauseButtonToWearingTheBadgeAndBack() {
		PauseScreen screen = Paused(Steven, Garnet);
		Badge power = Badge("Power Badge");
		scene.Prefab<BadgeTutorialEvent>("BadgeTutorialEvent").conversation = BattleScene.NewConversation("HELLO");
		scene.Prefab<TutorialCamera>("TutorialCamera");
		WorldScene.Wake(scene.game);
		EngineHost.Frame();
		// Plays the tutorial event as the game plays room events, so its conversation opens and
		// ReadTheLine can close it.
		scene.game.StartCoroutine(scene.game.PlayRoomEvent(scene.pool.GetObjectByComponent<RoomEvent>("BadgeTutorialEvent")));
		ReadTheLine();
		// The tutorial saves seenBadges itself, so the grid will show.
		Assert.Equal(1, SaveUtility.GetInt("seenBadges", 0));
		Assert.True(Shown("TUTORIAL_BADGE_1"));

		GUICamera.instance.pauseButton.uiItem.SimulateClick();
		EngineHost.Frame();
		// While the tutorial speaks, both Resume and the badge tiles are locked.
		Assert.False(screen.resumeButton.enabled);
		Assert.False(Tile(screen, 0).uiItem.enabled);
		EngineHost.Run(0.6f);
		Assert.True(Shown("TUTORIAL_BADGE_2"));
		// The press moves the hint on and unlocks the tiles.
		WorldScene.Press();
		Assert.True(Tile(screen, 0).uiItem.enabled);
		Tile(screen, 0).uiItem.SimulateClick();
		EngineHost.Frame();
		WorldScene.Press();
		// Only the panels of those who may wear it take the badge.
		Assert.False(Slot(screen, 0).uiItem.enabled);
		Slot(screen, 1).uiItem.SimulateClick();
		Assert.True(power.isEquipped);
		// After the wearing step plays out, a press ends the hints. Resume comes back, but game
		// input stays off until the screen has closed.
		EngineHost.Run(2.1f);
		WorldScene.Press();
		Assert.True(screen.resumeButton.enabled);
		Assert.False(scene.game.isInputEnabled);
		screen.resumeButton.SimulateClick();
		EngineHost.Run(0.5f);
		Assert.True(scene.game.isInputEnabled);
		Assert.False(screen.gameObject.activeSelf);
		// After the tutorial, Steven's slot takes taps again.
		Assert.True(Slot(screen, 0).uiItem.enabled);
	}

	[Fact]
	public void EachMemberActsOnceAndTheTurnEndsWhenAllHave() {
		Scene(true, Steven, Garnet);
		Ability punch = NewAbility("Punch", 1);
		Fighter(Steven).abilities.Add(punch);
		Fighter(Garnet).abilities.Add(punch);
		Assert.True(scene.Enter());
		// Each member gets a target cursor when the battle starts.
		Assert.NotNull(Fighter(Steven).GetComponentInChildren<TargetCursor>());
		Assert.NotNull(Fighter(Garnet).GetComponentInChildren<TargetCursor>());
		int turns = 0;
		// Counts player turns that start during the rest of the test.
		battle.PlayerTurnStarted += () => turns++;
		scene.Use(scene.Member(Garnet), punch, scorpion);
		Until(() => battle.stateType == SelectingAction, 5f);
		Assert.True(scene.Member(Garnet).usedThisRound);
		scene.Use(scene.Member(Steven), punch, scorpion);
		Until(() => battle.stateType == WaitingForEnemyTurn, 5f);
		// Once both have acted, the turn passes to the enemy without starting another player turn
		// in between.
		Assert.Equal(0, turns);
		// Both members' acted flags are cleared as the turn passes.
		Assert.False(scene.Member(Garnet).usedThisRound || scene.Member(Steven).usedThisRound);
	}

	[Fact]
	public void UnreachableTargetIsRefusedTapElsewhereGoesBackAndAnItemIsPaidFromTheBackpack() {
		Scene(true, Steven);
		BattleCharacter steven = Fighter(Steven);
		steven.abilities.Add(NewAbility("Punch", 1));
		Consumable bomb = NewItem("Bomb");
		BattleScene.Set(bomb, "_targetCount", TargetCount.All);
		BattleScene.Set(bomb, "_effect", Blank);
		Assert.True(scene.Enter());
		// A flying scorpion is out of reach for the punch.
		scorpion.properties.isFlying = true;
		steven.uiItem.SimulateClick();
		Tap("Punch");
		scorpion.uiItem.SimulateDown();
		// The refused target keeps target selection open and shows the TOO_HIGH hint.
		Assert.True(Shown("TOO_HIGH"));
		Assert.Equal(SelectingTargets, battle.stateType);
		// A screen tap during target selection goes back to action selection, and no stars have
		// been spent.
		GameCamera.instance.screenTouch.SimulateDown();
		Assert.Equal(SelectingAction, battle.stateType);
		Assert.Equal(battle.starsPerRound, battle.starCount);

		// With its only enemy out of reach, the bomb goes back to the ring unspent.
		scene.Use(scene.Member(Steven), bomb);
		Assert.Equal(SelectingAction, battle.stateType);
		Assert.Equal(1, PlayerInventory.instance.GetNumItems(bomb));
		Assert.False(battle.itemUsed);

		scorpion.properties.isFlying = false;
		// With the scorpion in reach, the all-target bomb is used at once. One is taken from the
		// backpack, the round's item flag is set and the game's item count goes up.
		scene.Use(scene.Member(Steven), bomb);
		Assert.Equal(WaitingForAction, battle.stateType);
		Assert.Equal(0, PlayerInventory.instance.GetNumItems(bomb));
		Assert.True(battle.itemUsed);
		Assert.Equal(1, scene.game.numItemsUsed);
	}

	[Fact]
	public void AConversationShowsItsLinesInOrderUntilTheLastAnswer() {
		scene = new BattleScene(1, Steven);
		WorldScene.Wake(scene.game);
		bool done = false;
		// Then runs the conversation coroutine and afterwards calls the callback, so done turns
		// true only once the tree has finished.
		scene.game.StartCoroutine(Then(DialogueTree.Play(BattleScene.NewConversation("HELLO", "item_4", "item_5")), () => done = true));
		EngineHost.Frame();

		DialogueTree tree = Object.FindObjectOfType<DialogueTree>();
		Assert.Equal("HELLO", tree.lineText.text);
		// A plain line has no choice buttons; a tap moves it on.
		Assert.False(tree.choiceButtons[0].gameObject.activeSelf);
		tree.tapArea.SimulateClick();
		EngineHost.Frame();
		// The second line is spoken by STEVEN and offers answers, with item_5 on the second choice
		// button.
		Assert.Equal("STEVEN", tree.speakerText.text);
		Assert.Equal("item_5", tree.choiceButtons[1].GetComponentInChildren<tk2dTextMesh>().text);
		// A question waits for an answer, not a tap.
		tree.tapArea.SimulateClick();
		EngineHost.Frame();
		Assert.False(done);
		tree.choiceButtons[1].SimulateClick();
		EngineHost.Frame();
		Assert.True(done);
		// The chosen answer is kept in lastChoice after the tree closes and hides.
		Assert.Equal("item_5", DialogueTree.lastChoice);
		Assert.False(tree.gameObject.activeSelf);
	}

	[Fact]
	public void TestEventOffersTheNextMembersLevelUpEachRun() {
		scene = new BattleScene(1, Steven, Garnet, Pearl);
		Offer(Garnet, new LevelUpReward(1) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Luck, statValueInt = 2 });
		Offer(Pearl, new LevelUpReward(1) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Luck, statValueInt = 3 });
		// A TestEvent on the game object, played twice: the first run opens Garnet's popup and the
		// second Pearl's.
		TestEvent test = scene.game.gameObject.AddComponent<TestEvent>();
		WorldScene.Wake(scene.game);
		foreach (Character who in new[] { Garnet, Pearl }) {
			scene.game.StartCoroutine(scene.game.PlayRoomEvent(test));
			EngineHost.Frame();
			LevelUpPopup popup = Object.FindObjectOfType<LevelUpPopup>();
			Assert.Same(scene.Member(who), popup.playerCharacter);
			popup.rewardButtons[0].uiItem.SimulateClick();
			// Each popup closes within two seconds of its pick, before the next run starts.
			Until(() => !popup.gameObject.activeSelf, 2f);
		}
		// Each member's pick raised only their own luck: 2 for Garnet, 3 for Pearl.
		Assert.Equal(2f, Fighter(Garnet).stats.baseLuck);
		Assert.Equal(3f, Fighter(Pearl).stats.baseLuck);
	}

	[Fact]
	public void TheLevelUpPopupOffersTheRewardsAndTheChosenOneRaisesTheStat() {
		scene = new BattleScene(1, Garnet);
		WorldScene.Wake(scene.game);
		PlayerCharacter pc = scene.Member(Garnet);
		CharacterLevel level = pc.battleChar.level;
		CharacterLevel.Table table = level.levelTable;
		// The popup offers two choices, so only two of the three reward buttons show.
		table.numChoices = 2;
		// Appends a further level's requirement of 200.
		table.xpToNextLevel.Add(200);
		table.rewards.Add(new LevelUpReward(1) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Attack, statValueInt = 2, isForced = true, isUnique = true });
		table.rewards.Add(new LevelUpReward(2) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Defense, statValueInt = 3 });
		table.rewards.Add(new LevelUpReward(3) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Luck, statValueInt = 1 });
		// 120 XP reaches level 2 with 20 left over, so level 2 took 100.
		level.AddXP(120);
		Assert.Equal(2, level.level);
		Assert.Equal(20, level.xp);

		LevelUpPopup popup = scene.pool.GetObjectByComponent<LevelUpPopup>("LevelUp_Menu");
		bool done = false;
		scene.game.StartCoroutine(Then(popup.Show(pc), () => done = true));
		EngineHost.Frame();
		// The forced reward is shown on the first button.
		Assert.Same(table.rewards[0], popup.rewardButtons[0].reward);
		Assert.True(popup.rewardButtons[1].gameObject.activeSelf);
		Assert.False(popup.rewardButtons[2].gameObject.activeSelf);

		popup.rewardButtons[0].uiItem.SimulateClick();
		// Picking +2 attack raises base attack to 12, so it was 10.
		Assert.Equal(12f, pc.battleChar.stats.baseAttack);
		Until(() => done, 3f);
		// The popup records level 2 as the last level rewarded, and the button then shows the new
		// attack value.
		Assert.Equal(2, level.data.lastRewardLevel);
		Assert.Equal("ATTACK: 12", popup.rewardButtons[0].curStatNameTextMesh.text);
		// A unique reward taken is not offered again.
		level.AddXP(100);
		Assert.DoesNotContain(table.rewards[0], level.GetRewardChoices());
	}

	[Fact]
	public void TheWalletUpgradeRewardMakesTheWalletHoldMore() {
		scene = new BattleScene(1, Steven);
		Offer(Steven, new LevelUpReward(1) { type = LevelUpRewardType.WalletUpgrade, walletUpgradeLevel = 1 });
		WorldScene.Wake(scene.game);
		LevelUpPopup popup = scene.pool.GetObjectByComponent<LevelUpPopup>("LevelUp_Menu");
		scene.game.StartCoroutine(popup.Show(scene.Member(Steven)));
		popup.rewardButtons[0].uiItem.SimulateClick();
		PlayerInventory.instance.AddCurrency(250, false);
		// The wallet upgrade lifts the cap to 200: adding 250 stops at 200, and the cap is saved
		// as maxCurrency.
		Assert.Equal(200, PlayerInventory.instance.currency);
		Assert.Equal(200, SaveUtility.GetInt("maxCurrency", 100));
	}

	[Fact]
	public void RewardButtonsLayOutEachKindArabicLastAndTakeOnlyACompletedTap() {
		scene = new BattleScene(1, Steven, Garnet);
		Ability punch = NewAbility("Punch", 1);
		punch.nameKey = "PUNCH_NAME";
		punch.descriptionKey = "PUNCH_DESC";
		Offer(Garnet, new LevelUpReward(1) { type = LevelUpRewardType.Ability, ability = punch },
			new LevelUpReward(2) { type = LevelUpRewardType.BadgeSlot }, new LevelUpReward(3) { type = LevelUpRewardType.LightBits });
		// Arabic is switched on before wake, and the button texts below still show their keys and
		// words in that language.
		Language.SwitchLanguage(LanguageCode.AR);
		WorldScene.Wake(scene.game);
		LevelUpPopup popup = scene.pool.GetObjectByComponent<LevelUpPopup>("LevelUp_Menu");
		scene.game.StartCoroutine(popup.Show(scene.Member(Garnet)));
		var buttons = popup.rewardButtons;
		// An ability reward shows its name key over UNLOCK and its description key.
		Assert.Equal("PUNCH_NAME\nUNLOCK", buttons[0].abilityNameTextMesh.text);
		Assert.Equal("PUNCH_DESC", buttons[0].curStatNameTextMesh.text);
		// A badge-slot reward shows BADGE_SLOT over UNLOCK; a light-bits reward shows its name and
		// item sprite.
		Assert.Equal("BADGE_SLOT\nUNLOCK", buttons[1].abilityNameTextMesh.text);
		Assert.Equal("Light Stones", buttons[2].abilityNameTextMesh.text);
		Assert.Equal("item_lightbits", buttons[2].itemSprite.spriteName);

		// A press holds the pick animation; dragged off, nothing is chosen.
		buttons[1].uiItem.SimulateDown();
		// While pressed, the pick animation is held at speed 0.
		Assert.Equal(0f, buttons[1].animator["pick"].speed);
		// Released off the button, no reward is taken and the button stays enabled.
		buttons[1].uiItem.SimulateUp(false);
		Assert.True(buttons[1].uiItem.enabled);
		// A full click takes the badge slot reward: Garnet has 2 slots, and every reward button is
		// disabled afterwards.
		buttons[1].uiItem.SimulateClick();
		Assert.Equal(2, Fighter(Garnet).badges.numSlots);
		Assert.False(buttons[1].uiItem.enabled);
		Assert.False(buttons[0].uiItem.enabled);
	}

	[Fact]
	public void FirstBattleTutorialLetsOnlyTheTaughtMoveThroughAndIsRememberedWhenWon() {
		Scene(false, Steven, Garnet, Amethyst, Pearl);
		// 25 harmony, so the scorpion lasts through the taught moves.
		scorpion.stats.baseHitPoints = 25;
		// Both taught attacks share the whip's effect.
		ActionEffect combo = Punch;
		Ability punch = BattleScene.NewAbility("Short Punch", combo, TargetType.Enemy);
		Ability whip = BattleScene.NewAbility("Whip It Good", combo, TargetType.Enemy);
		Ability encourage = BattleScene.NewAbility("Encourage", Blank, TargetType.Ally);
		Fighter(Garnet).abilities.AddRange(new[] { punch, NewAbility("Kick", 0) });
		Fighter(Amethyst).abilities.Add(whip);
		Fighter(Steven).abilities.Add(encourage);
		TutorialEncounterEvent tutorial = Tutorial<TutorialEncounterEvent>();
		tutorial.garnetAbility = punch;
		tutorial.amethystAbility = whip;
		tutorial.scorpionAbility = scorpion.abilities[0];
		// Six conversations, one per taught step, and conversationIndex ends at 6 when the
		// tutorial is done.
		for (int i = 0; i < 6; i++) {
			tutorial.conversations.Add(BattleScene.NewConversation("HELLO"));
		}
		Placeholder.Fill(tutorial, 1);
		WorldScene.Wake(scene.game);
		ReadTheLine();
		Until(() => battle.stateType == SelectingAction);
		// Critical damage is off while the tutorial runs and back on once it is won.
		Assert.False(BattleHelper.useCriticalDamage);
		Assert.True(Shown("TUTORIAL_BATTLE_2"));
		// Only the taught member gets a ring: Amethyst's tap opens none.
		Fighter(Amethyst).uiItem.SimulateClick();
		Assert.False(scene.ring.gameObject.activeSelf);
		Fighter(Garnet).uiItem.SimulateClick();
		// Kick is not the taught move, so tapping it leaves the battle in action selection.
		Tap("Kick");
		Assert.Equal(SelectingAction, battle.stateType);
		scene.Use(scene.Member(Garnet), punch, scorpion);
		ReadTheLine();
		scene.Use(scene.Member(Amethyst), whip, scorpion);
		ReadTheLine();
		// The star counter is explained, then End Turn: the scorpion stings Pearl as scripted.
		Until(() => Shown("TUTORIAL_BATTLE_9"), 2f);
		WorldScene.Press();
		scene.EndTurn();
		// Waits for the scripted sting to land on Pearl.
		Until(() => Fighter(Pearl).stats.hitPoints < 30);
		ReadTheLine();
		// Steven's Encourage is given two allies as targets.
		scene.Use(scene.Member(Steven), encourage, Fighter(Garnet), Fighter(Pearl));
		ReadTheLine();
		scene.Use(scene.Member(Garnet), punch, scorpion);
		// Two attack stars missed (the missed block counts apart): no reminder stops the game.
		ReadTheLine();
		// Winning completes the tutorial and saves it as completed.
		Until(() => tutorial.isComplete, 5f);
		Assert.Equal(6, tutorial.conversationIndex);
		Assert.Equal(1, SaveUtility.GetInt("TutorialEncounterCompleted", 0));
		Assert.True(BattleHelper.useCriticalDamage);
	}

	[Fact]
	public void ShieldBreakerTutorialAllowsOnlyThatMoveAndIsSavedWhenWon() {
		Scene(false, Steven, Garnet);
		scorpion.stats.baseHitPoints = 15;
		Ability breaker = BattleScene.NewAbility("Shield Breaker", Punch, TargetType.Enemy);
		Fighter(Garnet).abilities.AddRange(new[] { breaker, NewAbility("Kick", 0) });
		TutorialShieldBreakerEvent tutorial = Tutorial<TutorialShieldBreakerEvent>();
		tutorial.conversation = BattleScene.NewConversation("HELLO");
		// Static state that would hide the defense-down message if an earlier test had left it
		// set.
		Tutorial_ShieldBreaker_SelectingActionState_2.seenDefenseDownMessage = false;
		WorldScene.Wake(scene.game);
		ReadTheLine();
		Fighter(Garnet).uiItem.SimulateClick();
		// Only Shield Breaker can be used, and Steven cannot be tapped while Garnet is taught.
		Assert.False(Button("Kick").uiItem.enabled);
		Assert.False(Fighter(Steven).uiItemEnabled);
		Tap("Shield Breaker");
		// No way back from the target.
		GameCamera.instance.screenTouch.SimulateDown();
		Assert.Equal(SelectingTargets, battle.stateType);
		// Picking the scorpion plays the move; the USE_SHIELDBREAKER hint follows.
		scorpion.uiItem.SimulateDown();
		Until(() => Shown("USE_SHIELDBREAKER"), 5f);
		WorldScene.Press();
		// After the press, Steven can be tapped again.
		Assert.True(Fighter(Steven).uiItemEnabled);
		// Garnet acts again in the next round.
		Assert.True(scene.NextRound());
		scene.Use(scene.Member(Garnet), breaker, scorpion);
		Until(() => tutorial.isComplete);
		Assert.Equal(1, SaveUtility.GetInt("TutorialShieldBreakerCompleted", 0));
	}

	[Fact]
	public void UseItemTutorialGuidesAStarFruitInBattleAndACookieAfterIt() {
		Scene(false, Steven, Garnet);
		// Eight harmony and no abilities: Garnet's punch finishes it and it never strikes back.
		scorpion.stats.baseHitPoints = 8;
		scorpion.abilities.Clear();
		scorpion.gameObject.AddComponent<LootDropper>();
		BattleCharacter steven = Fighter(Steven);
		// Garnet starts hurt, so the cookie's heal can be seen later.
		Fighter(Garnet).stats.hitPoints = 10;
		Ability punch = BattleScene.NewAbility("Punch", Punch, TargetType.Enemy);
		steven.abilities.Add(punch);
		Fighter(Garnet).abilities.Add(punch);
		Consumable fruit = NewItem("Star Fruit"), cookie = (Consumable)ItemDatabase.instance.GetItemByName("Cookie Cat");
		PlayerInventory.instance.AddItem(cookie, 1, false);
		BattleScene.Set(fruit, "_targetType", TargetType.Self);
		BattleScene.Set(fruit, "_effect", Blank);
		// The fruit joins the item database as well as the backpack.
		ItemDatabase.instance.items.Add(fruit);
		Tutorial<TutorialUseItemEvent>().conversation = BattleScene.NewConversation("HELLO");
		WorldScene.Wake(scene.game);
		ReadTheLine();
		steven.uiItem.SimulateClick();
		// The tutorial locks Punch so that only the backpack path is open.
		Assert.False(Button("Punch").uiItem.enabled);
		PlayerActionSelector.GetItemsButton().uiItem.SimulateClick();
		Until(() => Shown("TUTORIAL_BACKPACK_2"), 2f);
		// In battle, only the Star Fruit can be picked: the cookie is locked.
		Assert.False(Button("Cookie Cat").uiItem.enabled);
		Tap("Star Fruit");
		// The first tap on the fruit selects it and shows TAP_TO_USE; the second tap uses it.
		Assert.True(Shown("TAP_TO_USE"));
		Tap("Star Fruit");
		Until(() => battle.stateType == SelectingAction);
		// Steven has acted this round; Garnet finishes the scorpion.
		scene.Use(scene.Member(Garnet), punch, scorpion);
		Until(() => !battle.battleRunning);
		// When the battle ends, the tutorial has given the scorpion's loot dropper the cookie at a
		// chance of 100.
		Assert.Equal(new List<Item> { cookie }, scorpion.lootDropper.additionalItems);
		Assert.Equal(100, scorpion.lootDropper.additionalChances[0]);

		// On the field the backpack opens with only the cookie to take.
		Until(() => Shown("TUTORIAL_BACKPACK_4"), 2f);
		steven.uiItem.SimulateClick();
		Until(() => Shown("TUTORIAL_BACKPACK_3"), 2f);
		Tap("Cookie Cat");
		Tap("Cookie Cat");
		// The cookie goes to the gem whose health panel is tapped, and heals her.
		Until(() => scene.Member(Garnet).gemHealthTap.gui != null, 2f);
		// Tapping Garnet's health panel gives her the cookie, and input comes back when the
		// tutorial is done.
		scene.Member(Garnet).gemHealthTap.gui.uiItem.SimulateClick();
		Until(() => scene.game.isInputEnabled, 5f);
		// She is healed to her full 30.
		Assert.Equal(30, Fighter(Garnet).stats.hitPoints);
		// One cookie in the backpack and the one the scorpion dropped, less the one eaten.
		Assert.Equal(1, PlayerInventory.instance.GetNumItems(cookie));
		Assert.Equal(1, SaveUtility.GetInt("TutorialUseItemCompleted", 0));
	}

	[Fact]
	public void NavigationTutorialPointsADragUntilThePlayerSwipes() {
		// Level 2 rather than 1 for this test, with the navigation event on its first room.
		scene = new BattleScene(2, Steven);
		room = scene.game.roomMap.rooms[0];
		room.onEnterRoomEvents.Add(room.gameObject.AddComponent<TutorialNavigationEvent>());
		WorldScene.Wake(scene.game);
		EngineHost.Frame();
		Assert.True(Shown("TUTORIAL_BATTLE_1"));
		TutorialHand hand = room.GetComponentInChildren<TutorialHand>();
		// The tutorial hand shows a drag, with its trail on.
		Assert.Equal(TutorialHandType.Drag, hand.type);
		Assert.True(hand.trailRenderer.gameObject.activeSelf);
		// A swipe of 300 to the left hides the hint, and the hand leaves within a second.
		WorldScene.Swipe(-300f);
		Assert.False(Shown("TUTORIAL_BATTLE_1"));
		Until(() => !hand.gameObject.activeInHierarchy, 1f);
	}

	[Fact]
	public void SettingsLanguageArrowsWrapAndAResetAsksFirstThenKeepsTermsAndLanguage() {
		scene = new BattleScene(1, Steven);
		scene.Prefab<ConfirmationPopup>("ConfirmationPopup");
		WorldScene.Wake(scene.game);
		SettingsMenu menu = Placeholder.Create<SettingsMenu>("Settings");
		// Three languages; the arrows move through them in this order.
		menu.languages.AddRange(new[] { LanguageCode.EN, LanguageCode.FR, LanguageCode.JA });
		EngineHost.Frame();
		Assert.Equal("ENGLISH", menu.languageText.text);
		// Left from the first language wraps to the last, Japanese, and switches the game's
		// language as well.
		menu.LanguageButtonLeft();
		Assert.Equal("JAPANESE", menu.languageText.text);
		Assert.Equal(LanguageCode.JA, Language.CurrentLanguage());
		// Right twice from Japanese wraps to English, then French.
		menu.LanguageButtonRight();
		menu.LanguageButtonRight();
		Assert.Equal("FRENCH", menu.languageText.text);
		// Keeps the saved language so it can be compared after the reset.
		string language = PlayerPrefs.GetString("M2H_lastLanguage", "");
		PlayerPrefs.SetInt("AcceptedTerms", 1);
		SaveUtility.SetInt("seenBadges", 1);
		GameManager.difficulty = GameDifficulty.Diamond;
		PlayerInventory.instance.AddCurrency(30, false);
		int resets = 0;
		menu.DataReset += () => resets++;
		menu.resetDataButton.SimulateClick();
		ConfirmationPopup popup = Object.FindObjectOfType<ConfirmationPopup>();
		Assert.Equal("RESET_CONFIRMATION", popup.messageText.text);
		// No closes the popup and resets nothing: the 30 currency stays.
		popup.noButton.SimulateClick();
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(0, resets);
		Assert.Equal(30, PlayerInventory.instance.currency);

		menu.resetDataButton.SimulateClick();
		Assert.True(popup.gameObject.activeSelf);
		// Yes resets the data: currency, seenBadges and the difficulty are cleared. The accepted
		// terms and the saved language are kept.
		popup.yesButton.SimulateClick();
		Assert.Equal(1, resets);
		Assert.Equal(0, PlayerInventory.instance.currency);
		Assert.Equal(0, SaveUtility.GetInt("seenBadges", 0));
		Assert.Equal(GameDifficulty.Null, GameManager.difficulty);
		Assert.Equal(1, PlayerPrefs.GetInt("AcceptedTerms", 0));
		Assert.NotEqual("", language);
		Assert.Equal(language, PlayerPrefs.GetString("M2H_lastLanguage", ""));
	}

	[Fact]
	public void TermsPopupRaisesItsDocumentsAndGoesBackToThePoolOnAccept() {
		scene = new BattleScene(1, Steven);
		scene.Prefab<ToUPPPopup>("ToU_PP_Popup");
		WorldScene.Wake(scene.game);
		for (int shown = 1; shown <= 2; shown++) {
			// Shown twice, to check that a popup back from the pool works again.
			ToUPPPopup popup = ToUPPPopup.Show();
			int terms = 0, closed = 0;
			popup.TermsOfUse += () => terms++;
			popup.Closed += () => closed++;
			popup.termsOfUseButton.SimulateClick();
			Assert.Equal(1, terms);
			// A second accept while the first is still closing does not close it twice.
			popup.acceptButton.SimulateClick();
			popup.acceptButton.SimulateClick();
			EngineHost.Run(0.2f);
			Assert.Equal(1, closed);
			Assert.False(popup.gameObject.activeSelf);
		}
	}

	[Fact]
	public void ScreenFlashFadesOutAndShakesDecayEachFrameButNotWhilePaused() {
		scene = new BattleScene(1, Steven);
		WorldScene.Wake(scene.game);
		ScreenFlasher flasher = GameCamera.instance.screenFlasher;
		flasher.FlashScreen(0.5f, new Color(1f, 0f, 0f, 0.8f), true);
		EngineHost.Run(0.25f);
		// Halfway through 0.5 s, alpha has faded from 0.8 to about 0.4.
		Assert.Equal(0.4f, flasher.sprite.color.a, 1);
		EngineHost.Run(0.3f);
		// Once the flash ends, its sprite is hidden and reset to white.
		Assert.False(flasher.sprite.gameObject.activeSelf);
		Assert.Equal(Color.white, flasher.sprite.color);

		Shaker shaker = GameCamera.instance.screenShaker;
		// A decay of 0.9 per frame: after ten frames at 60 per second, x is 4 × 0.9^10.
		shaker.Shake(1f, new Vector3(4f, 4f, 0f), false, 0.9f);
		EngineHost.Run(10f / 60f);
		Assert.Equal(4f * (float)Math.Pow(0.9, 10), shaker.positionIntensity.x, 3);
		// While the game is paused, the intensity does not decay.
		PauseManager.instance.Pause();
		EngineHost.Run(0.5f);
		Assert.Equal(4f * (float)Math.Pow(0.9, 10), shaker.positionIntensity.x, 3);
		PauseManager.instance.Resume();
		Until(() => !shaker.isShaking, 1f);
		// When the shake ends, its decay is reset to 1.
		Assert.Equal(1f, shaker.intensityDecay);
		// A later duration-only Shake shakes as hard as the decayed one started.
		Assert.Equal(new Vector3(4f, 4f, 0f), shaker.positionIntensity);
		// An endless shake ends once its decay has worn it down.
		shaker.intensityDecay = 0.5f;
		// Starting a shake with no duration keeps it going until the 0.5 decay wears it down,
		// which happens within 0.3 s.
		shaker.StartShaking(new Vector3(1f, 0f, 0f));
		EngineHost.Frame();
		Assert.True(shaker.isShaking);
		Until(() => !shaker.isShaking, 0.3f);
	}

	[Fact]
	public void AppleTVFocusButtonsLeaveAtOnce() {
		tk2dUIAppleTVButton focus = Placeholder.Create<tk2dUIAppleTVButton>("Focus");
		EngineHost.Frame();
		// A destroyed Unity object compares as false, so the focus button has been destroyed after
		// one frame.
		Assert.False(focus);
	}

	[Fact]
	public void LocalizedBannerTakesTheLanguagesCollection() {
		// Writes a French sprite collection resource for the banner to load.
		Resource("Collections/FR_SpriteCollection.json", "{\"spriteNames\": [\"banner\"]}");
		Language.SwitchLanguage(LanguageCode.FR);
		GameObject banner = new GameObject("Banner");
		// The object stays inactive until both components are on it, so LocalizedAnimation finds
		// the animation when the object is activated.
		banner.SetActive(false);
		AEAnimationTk2dNew anim = banner.AddComponent<AEAnimationTk2dNew>();
		banner.AddComponent<LocalizedAnimation>();
		banner.SetActive(true);
		// On activation the animation takes the current language's collection.
		Assert.Equal("FR_SpriteCollection", anim.spriteCollection.name);
	}
}

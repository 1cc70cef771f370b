using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The battle flow: the party enters a room whose encounter starts the battle; actions and enemy
// turns play their effects from the pool, and the battle ends in victory or loss. Garnet fights
// alone (baseAttack 10, no defense) with her punch against a scorpion whose sting opens a block window.
public class BattleFlowTests : EngineTest {
	BattleScene scene;
	BattleController battle;
	EncounterEvent encounterEvent;
	PlayerCharacter garnet;
	BattleCharacter scorpion;
	Ability attack;

	// Builds the scene and enters the room: the encounter starts the battle, which waits for the
	// player's first action.
	void Enter(int garnetHitPoints = 30, int scorpionHitPoints = 30) {
		scene = new BattleScene(1, Character.Garnet);
		battle = scene.battle;
		attack = Resources.Load<Ability>("Abilities/Garnet_Punch");
		garnet = scene.Member(Character.Garnet);
		BattleCharacter fighter = garnet.GetComponent<BattleCharacter>();
		fighter.stats.baseHitPoints = garnetHitPoints;
		fighter.abilities.Add(attack);
		Room room = scene.game.roomMap.rooms[0];
		scorpion = scene.Enemy(room, "Scorpion");
		// The sting hits on frame 24.
		scorpion.animator.AddClip("attack", 36);
		scorpion.stats.baseHitPoints = scorpionHitPoints;
		scorpion.xpReward = 30;
		scorpion.abilities.Add(Resources.Load<Ability>("Abilities/Scorpion_Sting"));
		encounterEvent = scene.Encounter(room, scorpion);
		Assert.True(scene.Enter());
	}

	int HitPoints(BattleCharacter c) {
		return c.stats.hitPoints;
	}

	[Fact]
	public void UntappedAttackHitsOnceByTheFormula() {
		Enter();
		Assert.True(battle.battleRunning);
		Assert.True(garnet.battleChar.inBattle);
		Assert.Equal(new List<BattleCharacter> { scorpion }, battle.enemies);
		scene.Use(garnet, attack, scorpion);
		// With its only member used, the party's turn passes to the enemy.
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.WaitingForEnemyTurn, 10f));
		// baseAttack 10 with the formula's ±10% jitter, against no defense.
		Assert.InRange(30 - HitPoints(scorpion), 9, 11);
		Assert.Equal(1, battle.actionUseCounts[attack]);
		Assert.Equal(battle.starsPerRound - attack.starCost, battle.starCount);
	}

	[Fact]
	public void UnblockedStingDealsFullDamage() {
		Enter();
		scene.EndTurn();
		Assert.True(EngineHost.RunUntil(() => HitPoints(garnet.battleChar) < 30, 10f));
		Assert.InRange(30 - HitPoints(garnet.battleChar), 9, 11);
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f));
		Assert.Equal(2 * battle.starsPerRound, battle.starCount);
	}

	// After three missed blocks the reminder stops the game on the next star, and the touch it
	// waits for blocks the sting to half its damage.
	[Fact]
	public void AfterMissedBlocksTheRemindersTouchBlocksTheSting() {
		Enter();
		ActionEffect.noTapAttemptsDefense = GameSettings.instance.numMissedDefenseTaps;
		scene.EndTurn();
		Assert.True(EngineHost.RunUntil(() => Time.timeScale == 0f, 10f));
		WorldScene.Press();
		Assert.True(EngineHost.RunUntil(() => HitPoints(garnet.battleChar) < 30, 5f));
		Assert.InRange(30 - HitPoints(garnet.battleChar), 4, 6);
	}

	// Outside English the battle opens with the localised banners.
	[Fact]
	public void InFrenchTheBattleOpensToThePlayersTurn() {
		Language.SwitchLanguage(LanguageCode.FR);
		Enter();
		Assert.Equal(BattleState.SelectingAction, battle.stateType);
	}

	[Fact]
	public void LastEnemyDownWinsWithXPAndEndsTheEncounter() {
		Enter(scorpionHitPoints: 5);
		scene.Use(garnet, attack, scorpion);
		Assert.True(EngineHost.RunUntil(() => !battle.battleRunning, 10f));
		Assert.Equal(BattleResult.Victory, battle.battleResult);
		Assert.Equal(30, garnet.battleChar.level.data.xp);
		Assert.False(garnet.battleChar.inBattle);
		Assert.True(EngineHost.RunUntil(() => encounterEvent.isComplete, 1f));
		// The fallen scorpion went back to the pool, whole again for its next encounter.
		Assert.True(EngineHost.RunUntil(() => !scorpion.gameObject.activeSelf, 5f));
		Assert.Equal(5, HitPoints(scorpion));
	}

	[Fact]
	public void FallenPartyLosesToTheGameOverScreen() {
		Enter(garnetHitPoints: 5);
		scene.EndTurn();
		Assert.True(EngineHost.RunUntil(() => GUICamera.instance.gameOverScreen.gameObject.activeSelf, 10f));
		Assert.Equal(BattleResult.Loss, battle.battleResult);
		Assert.True(garnet.battleChar.properties.isFallen);
		Assert.Equal(1, battle.numFalls[Character.Garnet]);
	}

	// In the start's level: the party, down to 1 hit point each, falls to the scorpions in the last
	// room; the game-over screen's Retry loads the level again, the party whole in the first room.
	[Fact]
	public void StartsLostBattleRetriesTheLevelFromItsFirstRoom() {
		Program.Start();
		Assert.True(EngineHost.RunUntil(() => GameController.instance != null && GameController.instance.isInputEnabled, 10f));
		GameController.instance.partyBC.ForEach(c => c.stats.hitPoints = 1);
		WorldScene.Swipe(-100f);
		Assert.True(EngineHost.RunUntil(() => GameController.instance.isInputEnabled, 5f));
		WorldScene.Swipe(-100f);
		Assert.True(EngineHost.RunUntil(() => GameController.instance.battleController.battleRunning, 10f));
		// The player ends each turn, and touches the screen when the missed blocks' reminder stops the game.
		Assert.True(EngineHost.RunUntil(() => {
			if (GameController.instance.battleController.stateType == BattleState.SelectingAction) {
				GUICamera.instance.battleGUI.endTurnButton.uiItem.SimulateClick();
			} else if (Time.timeScale == 0f) {
				WorldScene.Press();
			}
			return GUICamera.instance.gameOverScreen.gameObject.activeSelf;
		}, 60f));

		GUICamera.instance.gameOverScreen.retryButton.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => GameController.instance != null && GameController.instance.isInputEnabled, 10f));
		Assert.Equal("Room0", GameController.instance.curRoom.name);
		Assert.All(GameController.instance.partyBC, c => Assert.Equal(30, c.stats.hitPoints));
	}
}

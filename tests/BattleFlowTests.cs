using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The battle flow (issue 6): the party enters a room whose encounter starts the battle; actions
// and enemy turns play their effects from the pool, and the battle ends in victory, loss or escape.
// Garnet fights alone (baseAttack 10, no defense) against a scorpion whose attack opens a block window.
public class BattleFlowTests {
	BattleScene scene;
	BattleController battle;
	EncounterEvent encounterEvent;
	PlayerCharacter garnet;
	BattleCharacter scorpion;
	Ability attack;
	Ability escape;

	// Builds the scene and enters the room: the encounter starts the battle, which waits for the
	// player's first action.
	void Enter(int garnetHitPoints = 30, int scorpionHitPoints = 30, bool scorpionAttacks = true) {
		EngineHost.Reset(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "battle-tests"));
		scene = new BattleScene(1, Character.Garnet);
		battle = scene.battle;
		AmethystBasicAttack combo = scene.Prefab<AmethystBasicAttack>("Combo");
		combo.initialAttack = new TimedAttack { animationName = "attack1", hitFrame = 2, bonusTime = 0.5f, damageModifier = 1f };
		combo.finalAttack = new TimedAttack { animationName = "attack2", hitFrame = 2, bonusTime = 0.5f, damageModifier = 1f };
		combo.maxAttacks = 2;
		attack = BattleScene.NewAbility("Whip", combo, TargetType.Enemy, 1);
		escape = BattleScene.NewAbility("Escape", scene.Prefab<ActionEffect>("EscapeEffect"), TargetType.Self);

		garnet = scene.Member(Character.Garnet);
		BattleCharacter fighter = garnet.GetComponent<BattleCharacter>();
		fighter.stats.baseHitPoints = garnetHitPoints;
		fighter.abilities.Add(attack);
		fighter.abilities.Add(escape);
		Room room = scene.game.roomMap.rooms[0];
		scorpion = scene.Enemy(room, "Scorpion", "attack");
		scorpion.stats.baseHitPoints = scorpionHitPoints;
		scorpion.xpReward = 30;
		if (scorpionAttacks) {
			scorpion.abilities.Add(Resources.Load<Ability>("Abilities/Scorpion_Sting"));
		}
		encounterEvent = scene.Encounter(room, scorpion);
		Assert.True(scene.Enter());
	}

	void Use(Ability ability) {
		scene.Use(garnet, ability, ability.targetType == TargetType.Enemy ? new[] { scorpion } : new BattleCharacter[0]);
	}

	void EndTurn() {
		scene.EndTurn();
	}

	static void TapTheStar() {
		Assert.True(BattleScene.TapTheStar());
	}

	int HitPoints(BattleCharacter c) {
		return c.stats.hitPoints;
	}

	[Fact]
	public void EnteringTheRoomStartsTheBattleWithTheRoundsStars() {
		Enter();
		Assert.True(battle.battleRunning);
		Assert.True(garnet.battleChar.inBattle);
		Assert.Equal(battle.starsPerRound, battle.starCount);
		Assert.Equal(new List<BattleCharacter> { scorpion }, battle.enemies);
		Assert.Equal(BattleState.SelectingAction, battle.stateType);
	}

	[Fact]
	public void UntappedAttackHitsOnceByTheFormula() {
		Enter();
		Use(attack);
		// With its only member used, the party's turn passes to the enemy.
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.WaitingForEnemyTurn, 10f));
		// baseAttack 10 with the formula's ±10% jitter, against no defense.
		Assert.InRange(30 - HitPoints(scorpion), 9, 11);
		Assert.Equal(1, battle.actionUseCounts[attack]);
		Assert.Equal(battle.starsPerRound - attack.starCost, battle.starCount);
	}

	[Fact]
	public void TapInTheWindowChainsTheFinalHit() {
		Enter();
		Use(attack);
		TapTheStar();
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.WaitingForEnemyTurn, 10f));
		Assert.InRange(30 - HitPoints(scorpion), 18, 22);
	}

	[Fact]
	public void UnblockedStingDealsFullDamage() {
		Enter();
		EndTurn();
		Assert.True(EngineHost.RunUntil(() => HitPoints(garnet.battleChar) < 30, 10f));
		Assert.InRange(30 - HitPoints(garnet.battleChar), 9, 11);
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f));
		Assert.Equal(2 * battle.starsPerRound, battle.starCount);
	}

	[Fact]
	public void TapInTheDefenseWindowBlocksHalfTheDamage() {
		Enter();
		EndTurn();
		TapTheStar();
		Assert.True(EngineHost.RunUntil(() => HitPoints(garnet.battleChar) < 30, 10f));
		Assert.InRange(30 - HitPoints(garnet.battleChar), 5, 6);
	}

	[Fact]
	public void PoisonTicksAtTheRoundsEnd() {
		Enter(scorpionAttacks: false);
		scorpion.AddStatusEffect(typeof(Poison), 2);
		EndTurn();
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f));
		Assert.Equal(30 - GameSettings.instance.poisonDamage, HitPoints(scorpion));
	}

	[Fact]
	public void LastEnemyDownWinsWithXPAndEndsTheEncounter() {
		Enter(scorpionHitPoints: 5);
		Use(attack);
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
		EndTurn();
		Assert.True(EngineHost.RunUntil(() => GUICamera.instance.gameOverScreen.gameObject.activeSelf, 10f));
		Assert.Equal(BattleResult.Loss, battle.battleResult);
		Assert.True(garnet.battleChar.properties.isFallen);
		Assert.Equal(1, battle.numFalls[Character.Garnet]);
	}

	[Fact]
	public void EscapeLeavesTheEncounterForLater() {
		Enter();
		Use(escape);
		Assert.True(EngineHost.RunUntil(() => !battle.battleRunning, 10f));
		Assert.Equal(BattleResult.Escape, battle.battleResult);
		Assert.False(scorpion.gameObject.activeSelf);
		Assert.False(garnet.battleChar.inBattle);
		EngineHost.Run(1f);
		Assert.False(encounterEvent.isComplete);
	}
}

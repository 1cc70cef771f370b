/*
 * Drives BattleCharacter through one battle scene. Each test builds a BattleController with Battle
 * and spawns fighters with fixed base stats through Fighter. It then calls the damage, heal,
 * status effect and death methods directly and checks hit points, raised events and the number
 * shown on screen. Round ends come from calling OnRoundEnded by hand, and EngineHost.Frame or
 * RunUntil advance the engine where an effect needs frames to settle.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The fighters: hit points, damage, healing, status effects and death of BattleCharacter, in a
// level whose BattleController raises the round ends.
public class FightersTests : EngineTest {
	static BattleController Battle() {
		// The scene is woken through its game before the controller is handed out, so fighters
		// spawned afterwards join a running world.
		BattleScene scene = new BattleScene(1);
		WorldScene.Wake(scene.game);
		return scene.battle;
	}

	static BattleCharacter Fighter(string name, int hitPoints, float attack, float defense) {
		BattleCharacter fighter = WorldScene.Fighter<BattleCharacter>(name, null, Vector3.zero);
		// Only the base stats are set, then Reset is called, which the tests rely on to copy them
		// into the current values such as stats.hitPoints.
		fighter.stats.baseHitPoints = hitPoints;
		fighter.stats.baseAttack = attack;
		fighter.stats.baseDefense = defense;
		fighter.stats.Reset();
		fighter.inBattle = true;
		// One frame is run so the new fighter has gone through an engine update before a test
		// touches it.
		EngineHost.Frame();
		return fighter;
	}

	// The text of the damage or heal number on screen, which is then hidden.
	static string TakeShownNumber() {
		// The three colours are tried in this order and the first object found wins; the result is
		// null when none is on screen.
		foreach (string numbers in new[] { "Hit_Numbers_Pink", "Hit_Numbers_Orange", "Hit_Numbers_Green" }) {
			GameObject shown = EngineHost.Find(numbers);
			if (shown != null) {
				string text = shown.GetComponentInChildren<tk2dTextMesh>().text;
				shown.SetActive(false);
				return text;
			}
		}
		return null;
	}

	[Fact]
	public void AHitTakesTheFormulasDamageAndTellsBothSides() {
		Battle();
		BattleCharacter garnet = Fighter("Garnet", 40, 20, 0);
		BattleCharacter enemy = Fighter("Enemy", 50, 5, 5);
		BattleCharacter hitEnemy = null;
		int dealt = -1, taken = -1;
		// Both sides subscribe, so the test can check that the attacker's and the defender's
		// events report the same amount.
		garnet.DealDamageTo += (amount, critical, to) => { dealt = amount; hitEnemy = to; };
		enemy.DamageDealtFrom += (amount, blocked, from, action) => taken = amount;

		DamageResult result = BattleHelper.CalculateDamage(garnet, enemy, 1f);
		// The attacker is passed in the list of damage sources alongside the result.
		enemy.DoDamage(result, false, new List<BattleCharacter> { garnet }, null);

		// Attack 20 ± 2 against defense 5; no luck, no critical hit.
		Assert.InRange(result.damage, 13, 17);
		Assert.False(result.isCritical);
		// With 50 hit points and, say, 15 damage, 35 must remain.
		Assert.Equal(50 - result.damage, enemy.stats.hitPoints);
		Assert.Equal(result.damage, dealt);
		Assert.Equal(result.damage, taken);
		Assert.Same(enemy, hitEnemy);
		Assert.Equal(result.damage.ToString(), TakeShownNumber());
	}

	[Fact]
	public void StatusEffectsTickAtRoundEndsAndWearOff() {
		BattleController battle = Battle();
		BattleCharacter pearl = Fighter("Pearl", 30, 5, 0);
		List<StatusEffect> added = new List<StatusEffect>(), removed = new List<StatusEffect>();
		pearl.StatusEffectAdded += added.Add;
		pearl.StatusEffectRemoved += removed.Add;

		// Poison lasts 2 round ends and Paralyze 1, so only Paralyze should be gone after the
		// first OnRoundEnded.
		pearl.AddStatusEffect(typeof(Poison), 2);
		pearl.AddStatusEffect(typeof(Paralyze), 1);
		Assert.True(pearl.properties.isParalyzed);
		Assert.Equal(2, added.Count);

		battle.OnRoundEnded();
		Assert.False(pearl.properties.isParalyzed);
		// One round end costs 2 hit points, 30 to 28.
		Assert.Equal(28, pearl.stats.hitPoints);
		Assert.IsType<Paralyze>(Assert.Single(removed));

		battle.OnRoundEnded();
		EngineHost.Frame();
		battle.OnRoundEnded();
		// Two more round ends leave only 26, and by then both effects have been removed.
		Assert.Equal(26, pearl.stats.hitPoints);
		Assert.Equal(2, removed.Count);
	}

	[Fact]
	public void FullResistanceKeepsDebuffsOff() {
		Battle();
		BattleCharacter pearl = Fighter("Pearl", 30, 5, 0);
		// A resistance of 100 to the Debuff type is expected to block Paralyze outright.
		pearl.AddStatusEffectTypeResistance(StatusEffectType.Debuff, 100);
		pearl.AddStatusEffect(typeof(Paralyze), 2);
		Assert.False(pearl.properties.isParalyzed);
	}

	[Fact]
	public void HealStopsAtFullAndMinusOneHealsToFull() {
		Battle();
		BattleCharacter amethyst = Fighter("Amethyst", 50, 5, 0);
		List<int> healed = new List<int>();
		amethyst.Healed += healed.Add;
		// 50 minus 30 leaves 20 hit points.
		amethyst.DoDamage(new DamageResult(30, false), false);
		Assert.Equal("30", TakeShownNumber());

		amethyst.Heal(10);
		Assert.Equal(30, amethyst.stats.hitPoints);
		Assert.Equal("+10", TakeShownNumber());
		// An amount of -1 means heal to full: 30 up to 50, shown as +20.
		amethyst.Heal(-1);
		Assert.Equal(50, amethyst.stats.hitPoints);
		Assert.Equal("+20", TakeShownNumber());
		amethyst.Heal(5);
		// The heal at full health still raises Healed, with 0.
		Assert.Equal(new[] { 10, 20, 0 }, healed);
	}

	[Fact]
	public void AKnockoutKillsOnceAndTheDeathSequenceEndsWithDeathComplete() {
		Battle();
		BattleCharacter enemy = Fighter("Enemy", 50, 5, 0);
		int deaths = 0, completes = 0;
		enemy.Death += c => deaths++;
		enemy.DeathComplete += c => completes++;

		// A duration of -1 is passed for the knockout effect.
		enemy.AddStatusEffect(typeof(KnockoutKill), -1);
		enemy.MarkAsDead();

		Assert.True(enemy.stats.isDead);
		Assert.True(enemy.properties.isFallen);
		Assert.False(enemy.properties.isTargetable);
		Assert.Equal(1, deaths);
		Assert.Equal("death", enemy.animator.currentClip.name);
		Assert.Equal(0, completes);
		// DeathComplete is allowed up to 2 seconds of engine time, and Death must not fire again
		// meanwhile.
		Assert.True(EngineHost.RunUntil(() => completes == 1, 2f));
		Assert.Equal(1, deaths);
	}
}

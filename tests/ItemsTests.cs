/*
 * Runs items, loot and status rules through a live battle scene of Steven and Garnet against one
 * enemy in the first room. xUnit builds a new instance for each test, so each test starts from the
 * constructor's fresh scene. Tests first stage catalogue items, prefabs and abilities, then either
 * call Fight to enter battle or wake the level and use items by the outside-battle path. In
 * battle, an item or ability is chosen with scene.Use and the test waits on the battle state;
 * outside, GameController.ActionEffectCompleted marks the end. Tests that need another foe replace
 * the enemy field before Fight, which encounters whatever it holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Items, loot and the battle rules under them. Steven carries the backpack for Garnet; a scorpion
// waits in the first room. Items are the catalogue's (Resources/ItemDatabase), used from the ring in
// battle (BattleScene.Use) or through GameController outside it.
public class ItemsTests : EngineTest {
	readonly BattleScene scene;
	readonly PlayerCharacter steven, garnet;
	readonly Room room;
	BattleCharacter enemy;

	/// <summary>
	/// The heal and damage checks below take 30 as full health for both gems and for the scorpion.
	/// </summary>
	public ItemsTests() {
		scene = new BattleScene(1, Character.Steven, Character.Garnet);
		steven = scene.Member(Character.Steven);
		garnet = scene.Member(Character.Garnet);
		Fighter(garnet).animator.AddClip("healed", 6);
		room = scene.game.roomMap.rooms[0];
		enemy = scene.Enemy(room, "Scorpion");
		// The sting hits on frame 24.
		enemy.animator.AddClip("attack", 36);
	}

	// Before the level wakes, PlayerCharacter.battleChar is not yet set.
	static BattleCharacter Fighter(PlayerCharacter p) {
		return p.GetComponent<BattleCharacter>();
	}

	/// <summary>
	/// Encounters the enemy the field holds at call time and returns Enter's result, which every
	/// caller asserts, so prefabs, abilities and backpack contents must be staged before this call.
	/// </summary>
	bool Fight() {
		scene.Encounter(room, enemy);
		return scene.Enter();
	}

	// The catalogue's item, in the backpack.
	static Consumable Item(string name, int count = 1) {
		// The cast throws InvalidCastException for a catalogue entry that is not a Consumable. The
		// returned object is the one tests pass to scene.Use and GetNumItems, and some tests tune
		// its effect before use.
		Consumable item = (Consumable)ItemDatabase.instance.GetItemByName(name);
		PlayerInventory.instance.AddItem(item, count, false);
		return item;
	}

	Ability Punch() {
		// Adds the loaded Garnet_Punch to Garnet's abilities so it can be chosen on her ring; the
		// thief test borrows only its effect, but the call still adds the plain punch.
		Ability punch = Resources.Load<Ability>("Abilities/Garnet_Punch");
		Fighter(garnet).abilities.Add(punch);
		return punch;
	}

	// The chosen action plays and the player's turn goes on.
	bool Played() {
		// The 2 s wait catches the switch to WaitingForAction, which shows the action started;
		// only then does reaching SelectingAction within 10 s mean it finished and the turn came
		// back. If the first wait times out, && skips the second and the call returns false.
		return EngineHost.RunUntil(() => scene.battle.stateType == BattleState.WaitingForAction, 2f)
			&& EngineHost.RunUntil(() => scene.battle.stateType == BattleState.SelectingAction, 10f);
	}

	static int HitPoints(PlayerCharacter p) {
		// Reads through battleChar, so it is only valid after Fight or WorldScene.Wake has set it.
		return p.battleChar.stats.hitPoints;
	}

	// The level awake outside battle, Garnet's health panel ready to show.
	GemHealthTap AtTheField() {
		// Fetched before Wake and returned so tests can watch its gui appear.
		GemHealthTap tap = garnet.GetComponent<GemHealthTap>();
		WorldScene.Wake(scene.game);
		return tap;
	}

	// An item used from Steven's backpack outside battle, as the explore ring does; one for a single
	// ally goes to the gem whose health panel is tapped. True once it has played.
	bool UseOutside(Consumable item, PlayerCharacter on = null, float maxSeconds = 10f) {
		// The handler is attached before the action is selected so an effect that completes at
		// once is still seen; it stays attached for the rest of the test.
		bool done = false;
		scene.game.ActionEffectCompleted += () => done = true;
		scene.game.HandleOutsideActionSelected(steven, item);
		// With no gem given, as for the whole-party breakfast, no panel is tapped and the item
		// must finish alone within maxSeconds.
		if (on != null) {
			Assert.True(EngineHost.RunUntil(() => on.gemHealthTap.gui != null, 2f));
			on.gemHealthTap.gui.uiItem.SimulateClick();
		}
		return EngineHost.RunUntil(() => done, maxSeconds);
	}

	[Fact]
	public void AHealPotionFromTheBackpackHealsTheGemToFull() {
		// Two potions are stocked so the count check sees exactly one spent, 2 becoming 1, while
		// the heal lifts Garnet from 12 to the full 30.
		Consumable potion = Item("Heal Potion", 2);
		Assert.True(Fight());
		garnet.battleChar.stats.hitPoints = 12;
		scene.Use(steven, potion, garnet.battleChar);
		Assert.True(Played());
		Assert.Equal(30, HitPoints(garnet));
		Assert.Equal(1, PlayerInventory.instance.GetNumItems(potion));
		Assert.True(scene.battle.itemUsed);
	}

	[Fact]
	public void OutsideBattleThePotionHealsItsPercentWhileTheHealthPanelShows() {
		Consumable potion = Item("Heal Potion");
		HealPotionEffect effect = (HealPotionEffect)potion.effect;
		// A percent heal of 25 on a 130 point gem at 50: 25% of 130 is 32.5, kept as 32, so 50 +
		// 32 = 82.
		effect.isPercent = true;
		effect.healAmount = 25;
		Fighter(garnet).stats.baseHitPoints = 130;
		GemHealthTap tap = AtTheField();
		garnet.battleChar.stats.hitPoints = 50;
		bool shown = false;
		// The text is checked inside Healed, so the panel must already be up and updated when the
		// event fires.
		garnet.battleChar.Healed += amount => shown = tap.gui != null && tap.gui.harmonyText.text == "82/130";
		Assert.True(UseOutside(potion, garnet));
		// 25% of 130, rounded down.
		Assert.Equal(82, HitPoints(garnet));
		Assert.True(shown);
		Assert.Equal(0, PlayerInventory.instance.GetNumItems(potion));
	}

	// The start's `tap itemsButton` opens the backpack on Steven's ring.
	[Fact]
	public void TheStartsItemsButtonTapOpensTheBackpack() {
		Item("Heal Potion");
		Assert.True(Fight());
		// Clicking Steven's battle character opens his ring before the named tap reaches the items
		// button.
		steven.battleChar.uiItem.SimulateClick();
		Program.Tap("itemsButton");
		Assert.True(EngineHost.RunUntil(() => PlayerActionSelector.GetActionButtonByName("Heal Potion") != null, 2f));
	}

	// The start's `tap GemGUI Garnet` gives the item to the gem of that shown health panel.
	[Fact]
	public void TheStartsTapOnANamedGemsPanelGivesItTheItem() {
		Consumable potion = Item("Heal Potion");
		AtTheField();
		garnet.battleChar.stats.hitPoints = 12;
		// Started without UseOutside so the test taps the panel by its name rather than through
		// its uiItem.
		scene.game.HandleOutsideActionSelected(steven, potion);
		Assert.True(EngineHost.RunUntil(() => garnet.gemHealthTap.gui != null, 2f));
		Program.Tap("GemGUI Garnet");
		Assert.True(EngineHost.RunUntil(() => HitPoints(garnet) > 12, 5f));
	}

	[Fact]
	public void AnAttackUpItemRaisesTheGemsAttackUnderItsIcon() {
		Consumable item = Item("Attack Up");
		// The icon holder goes on before Fight so the attack-up icon has somewhere to appear.
		WorldScene.Add<BattleCharacterStatusIcons>("StatusIcons", garnet.transform, garnet.transform.position);
		Assert.True(Fight());
		scene.Use(steven, item, garnet.battleChar);
		Assert.True(Played());
		Assert.Equal(1f + GameSettings.instance.attackUpModifier, garnet.battleChar.stats.attackModifier);
		Assert.Contains("gui_attackup_icon", garnet.GetComponentsInChildren<tk2dSprite>().Select(s => s.spriteName));
	}

	[Fact]
	public void CureTakesTheDebuffsAndTheirIconsButLeavesTheBuffs() {
		Consumable cure = Item("Cure");
		WorldScene.Add<BattleCharacterStatusIcons>("StatusIcons", garnet.transform, garnet.transform.position + new Vector3(0f, 50f, 0f));
		Assert.True(Fight());
		garnet.battleChar.AddStatusEffect(typeof(Poison), 3);
		garnet.battleChar.AddStatusEffect(typeof(LuckUp), 3);
		EngineHost.Run(0.5f);
		// The icons stand centred over the gem, 25 apart.
		Assert.Equal(new[] { -12.5f, 12.5f }, garnet.GetComponentsInChildren<StatusIconSprite>().Select(i => i.transform.localPosition.x));
		// Attack Down is added after the layout check, so Cure must also remove a debuff placed
		// after the icons settled.
		garnet.battleChar.AddStatusEffect(typeof(AttackDown), 3);

		scene.Use(steven, cure, garnet.battleChar);
		Assert.True(Played());
		EngineHost.Run(1f);
		// One icon is left and it moves back to the centre, 0; attack back at 1 shows Attack Down
		// went too.
		StatusIconSprite left = Assert.Single(garnet.GetComponentsInChildren<StatusIconSprite>());
		Assert.IsType<LuckUp>(left.effect);
		Assert.Equal(0f, left.transform.localPosition.x);
		Assert.Equal(1f, garnet.battleChar.stats.attackModifier);
		// Still 30 hit points after a round, so the removed Poison never ticked.
		Assert.True(scene.NextRound());
		Assert.Equal(30, HitPoints(garnet));
	}

	[Fact]
	public void ALuckyPunchIsCriticalForHalfAgainInOrange() {
		Ability punch = Punch();
		Assert.True(Fight());
		// The test expects luck 40 to make the punch critical, shown by orange hit numbers whose
		// text must equal the hit points lost from 30.
		garnet.battleChar.stats.baseLuck = 40;
		scene.Use(garnet, punch, enemy);
		Assert.True(EngineHost.RunUntil(() => EngineHost.Find("Hit_Numbers_Orange") != null, 5f));
		int damage = 30 - enemy.stats.hitPoints;
		// Attack 10 with its ±10% jitter, times 1.5.
		Assert.InRange(damage, 14, 17);
		Assert.Equal(damage.ToString(), EngineHost.Find("Hit_Numbers_Orange").GetComponentInChildren<tk2dTextMesh>().text);
	}

	[Fact]
	public void TheBagelSandwichDecoyDrawsTheEnemysAttack() {
		Consumable bagel = Item("Bagel Sandwich");
		BagelSandwichBC decoy = scene.Prefab<BagelSandwichBC>("BagelSandwich");
		// The decoy prefab gets stats, direction controls, a sprite and an idle loop so it can
		// stand among battle.players.
		decoy.stats = decoy.gameObject.AddComponent<CharacterStats>();
		decoy.gameObject.AddComponent<DirectionControls>();
		decoy.animationAdapter.gameObject.AddComponent<tk2dSprite>();
		decoy.animator.AddClip("idle", 4, true);
		// The threat meter and Scorpion_Sting give the enemy a target to be drawn from.
		enemy.gameObject.AddComponent<ThreatMeter>();
		enemy.abilities.Add(Resources.Load<Ability>("Abilities/Scorpion_Sting"));
		Assert.True(Fight());
		GameSettings.instance.threatMeterChance = 1f;
		scene.Use(steven, bagel);
		Assert.True(Played());
		BagelSandwichBC placed = (BagelSandwichBC)scene.battle.players.Find(p => p is BagelSandwichBC);
		// The placed decoy must top the meter and shrug off Paralyze.
		Assert.Same(placed, enemy.threatMeter.GetBiggestThreat());
		placed.AddStatusEffect(typeof(Paralyze), 2);
		Assert.False(placed.properties.isParalyzed);

		Assert.True(scene.NextRound());
		// After the enemy's turn the decoy has lost about one sting, 9 to 11, while Garnet stays
		// at 30.
		Assert.InRange(placed.stats.calculatedHitPoints - placed.stats.hitPoints, 9, 11);
		Assert.Equal(30, HitPoints(garnet));
	}

	[Fact]
	public void PoisonThatEmptiesTheLastEnemyWinsAtTheRoundsEnd() {
		enemy.stats.baseHitPoints = 3;
		Assert.True(Fight());
		// One NextRound ticks the poison once, taking 3 down by poisonDamage; EndTurn then runs
		// the round to its end, where the battle must finish in Victory.
		enemy.AddStatusEffect(typeof(Poison), 5);
		Assert.True(scene.NextRound());
		Assert.Equal(3 - GameSettings.instance.poisonDamage, enemy.stats.hitPoints);
		scene.EndTurn();
		Assert.True(EngineHost.RunUntil(() => !scene.battle.battleRunning, 10f));
		Assert.Equal(BattleResult.Victory, scene.battle.battleResult);
	}

	[Fact]
	public void TheBubbleShieldWrapsItsGemThenBreaksBackIntoThePool() {
		BubbleShieldDisplay prefab = scene.Prefab<BubbleShieldDisplay>("BubbleShield");
		// Each half keeps its last clip, as returnToDefault is off, and gets a Sortable so its
		// order can follow the gem's.
		foreach (AEAnimationControllerTk2dNew half in new[] { prefab.backController, prefab.frontController }) {
			half.gameObject.AddComponent<Sortable>();
			half.returnToDefault = false;
			foreach (string clip in new[] { "intro", "break", "outro" }) {
				half.AddClip(clip, 6);
			}
		}
		WorldScene.Wake(scene.game);
		// Taken from the pool after Wake; setting battleCharacter places it 37.5 above the gem.
		BubbleShieldDisplay bubble = ObjectPool.instance.GetObjectByComponent<BubbleShieldDisplay>("BubbleShield", false);
		bubble.battleCharacter = garnet.battleChar;
		Assert.Equal(garnet.transform.position + new Vector3(0f, 37.5f, 0f), bubble.transform.position);
		// With the gem at order 10, the back half sits at 9 and the front at 11, one on each side
		// of it.
		garnet.battleChar.sortable.sortingOrder = 10;
		Assert.Equal(9, bubble.backSortable.sortingOrder);
		Assert.Equal(11, bubble.frontSortable.sortingOrder);

		bool shown = false, used = false;
		scene.game.StartCoroutine(Then(bubble.Show(), () => shown = true));
		Assert.True(EngineHost.RunUntil(() => shown, 2f));
		// Use starts the front half on "break" at once; when it ends, the bubble is inactive and
		// no longer bound to a gem.
		scene.game.StartCoroutine(Then(bubble.Use(), () => used = true));
		Assert.Equal("break", bubble.frontController.currentClip.name);
		Assert.True(EngineHost.RunUntil(() => used, 2f));
		Assert.False(bubble.gameObject.activeSelf);
		Assert.Null(bubble.battleCharacter);
	}

	[Fact]
	public void StarFruitGivesTwoStars() {
		Consumable fruit = Item("Star Fruit");
		Assert.True(Fight());
		// Counted after Fight so only the fruit's change shows: exactly 2 more.
		int stars = scene.battle.starCount;
		scene.Use(steven, fruit);
		Assert.True(Played());
		Assert.Equal(stars + 2, scene.battle.starCount);
	}

	[Fact]
	public void TheDiscountMakesTheNextAbilityFree() {
		Consumable discount = Item("Discount");
		Ability punch = Punch();
		Assert.True(Fight());
		// The count taken before the Discount must still hold after the punch, so neither the item
		// nor the discounted punch may change it; the punch spends nextActionDiscount from minus
		// the maximum count back to 0.
		int stars = scene.battle.starCount;
		scene.Use(steven, discount);
		Assert.True(Played());
		Assert.Equal(-scene.battle.maxStarCount, scene.battle.nextActionDiscount);
		scene.Use(garnet, punch, enemy);
		Assert.True(EngineHost.RunUntil(() => enemy.stats.hitPoints < 30, 5f));
		Assert.Equal(stars, scene.battle.starCount);
		Assert.Equal(0, scene.battle.nextActionDiscount);
	}

	[Fact]
	public void TogetherBreakfastHealsTheHurtAndPassesOverTheWhole() {
		Consumable breakfast = Item("Together Breakfast");
		((TogetherBreakfast)breakfast.effect).healAmount = 5;
		Assert.True(Fight());
		garnet.battleChar.stats.hitPoints = 12;
		List<int> stevenHealed = new List<int>();
		steven.battleChar.Healed += stevenHealed.Add;
		scene.Use(steven, breakfast);
		Assert.True(Played());
		Assert.Equal(17, HitPoints(garnet));
		Assert.Empty(stevenHealed);
	}

	[Fact]
	public void TogetherBreakfastHealsAHurtStevenAndTheGemsAfterHim() {
		Consumable breakfast = Item("Together Breakfast");
		Assert.True(Fight());
		// With the catalogue's own amount, Steven at 10 and Garnet at 12 both come back to 30.
		steven.battleChar.stats.hitPoints = 10;
		garnet.battleChar.stats.hitPoints = 12;
		scene.Use(steven, breakfast);
		Assert.True(Played());
		Assert.Equal(30, HitPoints(steven));
		Assert.Equal(30, HitPoints(garnet));
	}

	[Fact]
	public void OnTheFieldTogetherBreakfastHealsEveryGemWithItsPanelUp() {
		Consumable breakfast = Item("Together Breakfast");
		GemHealthTap tap = AtTheField();
		garnet.battleChar.stats.hitPoints = 12;
		bool shown = false;
		garnet.battleChar.Healed += amount => shown = tap.gui != null;
		// No gem is passed, so no panel is tapped, yet Garnet's panel must be showing when her
		// heal lands.
		Assert.True(UseOutside(breakfast));
		Assert.Equal(30, HitPoints(garnet));
		Assert.True(shown);
	}

	[Fact]
	public void ADefenseDownTakenAgainLastsTheLongerAndWearsOffBackToWhole() {
		enemy.stats.baseDefense = 10;
		WorldScene.Add<BattleCharacterStatusIcons>("StatusIcons", enemy.transform, enemy.transform.position);
		Assert.True(Fight());
		// Defense Down taken for 1, 2 and then 3 rounds does not stack: the modifier stays 0.5, so
		// defense 10 becomes 5, and it lasts the longest duration, 3 rounds.
		for (int rounds = 1; rounds <= 3; rounds++) {
			enemy.AddStatusEffect(typeof(DefenseDown), rounds);
		}
		Assert.Equal(0.5f, enemy.stats.defenseModifier);
		Assert.Equal(5f, enemy.stats.calculatedDefense);
		Assert.Contains("gui_defensedown_icon", enemy.GetComponentsInChildren<tk2dSprite>().Select(s => s.spriteName));
		Assert.True(scene.NextRound());
		// It holds after two rounds; the third clears it, and a second later its icon is gone.
		Assert.True(scene.NextRound());
		Assert.Equal(0.5f, enemy.stats.defenseModifier);
		Assert.True(scene.NextRound());
		Assert.Equal(1f, enemy.stats.defenseModifier);
		EngineHost.Run(1f);
		Assert.DoesNotContain("gui_defensedown_icon", enemy.GetComponentsInChildren<tk2dSprite>().Select(s => s.spriteName));
	}

	[Fact]
	public void AFallenEnemysLootAndLightBitsEndUpWithSteven() {
		Ability punch = Punch();
		Consumable potion = (Consumable)ItemDatabase.instance.GetItemByName("Heal Potion");
		enemy.stats.baseHitPoints = 5;
		// The loot table drops the potion at chance 100 and always drops bits; the test expects
		// exactly 23 from the minimum and maximum set here.
		LootDropper loot = enemy.gameObject.AddComponent<LootDropper>();
		loot.items.Add(potion);
		loot.chances.Add(100);
		loot.dropBitsChance = 1f;
		loot.minBits = 23;
		loot.maxBits = 24;
		LightBitParticles bits = scene.Prefab<LightBitParticles>("LightBit_ParticleSystem");
		// Ten particles with emission off: the bits arrive in 10 currency updates.
		ParticleSystem particles = bits.gameObject.AddComponent<ParticleSystem>();
		particles.maxParticles = 10;
		particles.enableEmission = false;
		GUICamera gui = scene.game.transform.parent.GetComponentInChildren<GUICamera>(true);
		// Seeded with 0 so zipping each total with the next gives every update's gain, the first
		// included; 3 × 3 + 7 × 2 = 23.
		List<int> totals = new List<int> { 0 };
		PlayerInventory.instance.CurrencyUpdated += totals.Add;
		Assert.True(Fight());

		scene.Use(garnet, punch, enemy);
		Assert.True(EngineHost.RunUntil(() => scene.battle.battleResult == BattleResult.Victory, 10f));
		Assert.True(EngineHost.RunUntil(() => PlayerInventory.instance.GetNumItems(potion) == 1 && totals.Last() == 23, 10f));
		// 23 bits on 10 particles: the first 3 bring 3 each, the other 7 bring 2.
		Assert.Equal(new[] { 3, 3, 3, 2, 2, 2, 2, 2, 2, 2 }, totals.Zip(totals.Skip(1), (a, b) => b - a));
		// The counter on the GUI camera and the saved currency must both read the final 23.
		Assert.Equal("23", gui.currencyCounter.textMesh.text);
		Assert.Equal(23, SaveUtility.GetInt("currency", 0));
	}

	[Fact]
	public void ABrokenShieldLowersDefenseAndCountsTheRoundsWithoutIt() {
		// Built with its shield clips and marked shielded, it replaces the scorpion before Fight
		// and enters with defense modifier 1.5.
		ShieldedBC rock = scene.Enemy<ShieldedBC>(room, "Rock", "shieldBreak", "shieldRebuild", "idle_battle_shield", "idle_hurt_shield", "hit_shield", "death_shield");
		rock.isShielded = true;
		enemy = rock;
		Assert.True(Fight());
		Assert.Equal(1.5f, rock.stats.defenseModifier);

		// As Garnet's Shield Breaker ends.
		rock.PlayShieldBreak();
		// Breaking plays the break clip, brings defense back to 1 and switches the hit clip to
		// plain "hit"; the next round counts one round unshielded.
		Assert.Equal("shieldBreak", rock.animator.currentClip.name);
		Assert.Equal(1f, rock.stats.defenseModifier);
		Assert.Equal("hit", rock.animations.hit);
		Assert.True(scene.NextRound());
		Assert.Equal(1, rock.unshieldedCounter);
	}

	[Fact]
	public void TheThiefStealsAnItemHidesAndDropsItWhenItFalls() {
		Consumable potion = Item("Heal Potion");
		ThiefBC thief = scene.Enemy<ThiefBC>(room, "Chameleon", "invisibleDance");
		thief.animator.AddClip("attack", 60);
		thief.stats.baseHitPoints = 5;
		scene.Prefab<ChameleonTongue>("OrangeChameleonTongue");
		thief.abilities.Add(BattleScene.NewAbility("Steal", scene.Prefab<OrangeChameleonSteal>("Steal"), TargetType.Enemy));
		// A new ability around the punch's effect whose target positions include stealthed
		// characters, so Garnet can still choose the hidden thief.
		Ability punch = BattleScene.NewAbility("Seeing Punch", Punch().effect, TargetType.Enemy);
		BattleScene.Set(punch, "_targetPositionNew", TargetPositionNew.Surface | TargetPositionNew.Stealthed);
		Fighter(garnet).abilities.Add(punch);
		enemy = thief;
		Assert.True(Fight());

		// On its turn the thief takes the only potion and goes stealthed at 0.2 alpha; felling it
		// must give the potion back.
		Assert.True(scene.NextRound());
		Assert.Equal(0, PlayerInventory.instance.GetNumItems(potion));
		Assert.True(thief.properties.isStealthed);
		Assert.Equal(0.2f, (thief.animator as AEAnimationControllerTk2dNew).color.a, 3);

		scene.Use(garnet, punch, thief);
		Assert.True(EngineHost.RunUntil(() => scene.battle.battleResult == BattleResult.Victory, 10f));
		Assert.True(EngineHost.RunUntil(() => PlayerInventory.instance.GetNumItems(potion) == 1, 10f));
	}

	[Fact]
	public void AnXPRewardLevelsTheGemUpAndOffersItsReward() {
		Consumable xp = Item("XP Reward");
		CharacterLevel level = Fighter(garnet).level;
		level.data.xp = 30;
		CharacterLevel.Table table = level.levelTable;
		table.xpToNextLevel.Add(200);
		table.numChoices = 1;
		// The single choice is an Attack +2 stat reward, so taking it moves base attack from 10 to
		// 12.
		table.rewards.Add(new LevelUpReward(1) { type = LevelUpRewardType.Stat, statType = CharacterStatsType.Attack, statValueInt = 2 });
		scene.Prefab<LevelUpFX>("Character_LevelUp").aeAnimation.Build(50, 30f);
		WorldScene.Wake(scene.game);

		bool done = false;
		scene.game.ActionEffectCompleted += () => done = true;
		// Driven by hand rather than through UseOutside so the level-up popup can be answered
		// before completion.
		scene.game.HandleOutsideActionSelected(steven, xp);
		Assert.True(EngineHost.RunUntil(() => garnet.gemHealthTap.gui != null, 2f));
		garnet.gemHealthTap.gui.uiItem.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<LevelUpPopup>() != null, 10f));
		// -1 gives just what the next level needs: 70 of 100.
		Assert.Equal(2, level.level);
		Assert.Equal(0, level.xp);
		Object.FindObjectOfType<LevelUpPopup>().rewardButtons[0].uiItem.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => done, 10f));
		Assert.Equal(12f, garnet.battleChar.stats.baseAttack);
		Assert.Equal(2, level.data.lastRewardLevel);
	}
}

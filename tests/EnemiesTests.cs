/*
 * Every test runs one enemy turn, or two with a new ability handed over between them, and then
 * checks what reached Garnet. Enemy, Give, Effect and Clip build fighters and pooled prefabs
 * before Fight starts the battle, so anything a test changes after Fight lands on the live battle.
 * EnemyTurn hands control to the enemies, and RoundEnds waits until the party's next turn. The
 * hits and added lists are filled by Garnet's events while the turn plays, and Hit and At then
 * check them. Each test builds the whole setup for itself in the constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The ordinary enemies' attacks, each played on the enemy's turn as the battle plays it: Garnet
// (100 hit points, no defense) ends the party's turn, and the enemy-turn state picks each enemy's
// ability and plays its effect from the pool, enemies in the encounter's order. Every fighter has
// base attack 10, so a hit deals 9-11 times its modifier, half when blocked. The red beetle's
// and red bat's effects share tests with their green and indigo kin.
public class EnemiesTests : EngineTest {
	readonly BattleScene scene;
	readonly Room room;
	/// <summary>
	/// Looked up through the party member because the damage and status events and the stats the
	/// tests read are on the BattleCharacter.
	/// </summary>
	readonly BattleCharacter garnet;
	// The hits Garnet takes from the enemies, in order.
	readonly List<(int damage, bool blocked, BattleCharacter from)> hits = new List<(int, bool, BattleCharacter)>();
	/// <summary>
	/// Each status effect put on Garnet, in the order it arrived; the poison, burn and paralyze
	/// tests check the count and the type.
	/// </summary>
	readonly List<StatusEffect> added = new List<StatusEffect>();

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own scene, a Garnet with
	/// 100 hit points and empty hits and added lists.
	/// </summary>
	public EnemiesTests() {
		scene = new BattleScene(1, Character.Garnet);
		room = scene.game.roomMap.rooms[0];
		garnet = scene.Member(Character.Garnet).GetComponent<BattleCharacter>();
		garnet.stats.baseHitPoints = 100;
		// Only the first entry of from is kept, and Hit compares it to the expected attacker by
		// reference.
		garnet.DamageDealtFrom += (damage, blocked, from, action) => hits.Add((damage, blocked, from[0]));
		garnet.StatusEffectAdded += added.Add;
	}

	// An enemy of type T with one ability playing the effect, and blank clips of the given frames.
	T Enemy<T>(string name, ActionEffect effect, int frames, params string[] clips) where T : BattleCharacter {
		// Every clip gets the same frame count, so one number sets how long every animation of
		// this enemy lasts.
		T enemy = scene.Enemy<T>(room, name);
		foreach (string clip in clips) {
			enemy.animator.AddClip(clip, frames);
		}
		// The effect goes on after the clips are added; Give clears the enemy's abilities first,
		// so the enemy ends up with exactly this one.
		Give(enemy, effect);
		return enemy;
	}

	static void Give(BattleCharacter enemy, ActionEffect effect, TargetType targetType = TargetType.Enemy, TargetCount count = TargetCount.Single) {
		// With the list cleared, the enemy-turn state has a single ability to pick, and a test can
		// switch an enemy to its next move just by calling Give again.
		enemy.abilities.Clear();
		enemy.abilities.Add(BattleScene.NewAbility(effect.name, effect, targetType, 0, count));
	}

	T Effect<T>() where T : ActionEffect {
		// The prefab is named after the effect's type, so its name is also the ability name Give
		// uses.
		return scene.Prefab<T>(typeof(T).Name);
	}

	// A pooled blank animation of the given frames.
	AEAnimationTk2dNew Clip(string name, int frames) {
		AEAnimationTk2dNew clip = scene.Prefab<AEAnimationTk2dNew>(name);
		clip.Build(frames, 30f);
		return clip;
	}

	void Fight(params BattleCharacter[] enemies) {
		scene.Encounter(room, enemies);
		// Fails the test at once if the party doesn't get into the battle, rather than leaving the
		// later waits to time out.
		Assert.True(scene.Enter());
	}

	// The party ends its turn; with tap, the first star shown is tapped.
	void EnemyTurn(bool tap = false) {
		scene.EndTurn();
		if (tap) {
			// Asserting the tap fails the test if no star appeared. Only the first star is tapped,
			// which is why in tests with several hits only hit 0 is blocked.
			Assert.True(BattleScene.TapTheStar());
		}
	}

	void RoundEnds() {
		// Waits up to 30 seconds for the party's next SelectingAction, by which point every enemy
		// in the encounter has finished acting.
		Assert.True(EngineHost.RunUntil(() => scene.battle.stateType == BattleState.SelectingAction, 30f));
	}

	void Hit(int i, BattleCharacter from, float modifier, bool blocked) {
		// Blocking halves the modifier before the range is worked out. With modifier 1.5 unblocked
		// the range is ceil(13.5)..ceil(16.5) = 14..17; with 1 blocked it is ceil(4.5)..ceil(5.5)
		// = 5..6; with 1.5 blocked it is 7..9.
		float m = blocked ? modifier * 0.5f : modifier;
		Assert.Same(from, hits[i].from);
		Assert.Equal(blocked, hits[i].blocked);
		Assert.InRange(hits[i].damage, Mathf.CeilToInt(9 * m), Mathf.CeilToInt(11 * m));
	}

	static void At(Vector3 expected, BattleCharacter c) {
		// The tolerance of 0.5 allows for moves that finish slightly off target, and the failure
		// message prints where the character actually stopped.
		Assert.True(Vector3.Distance(expected, c.transform.position) < 0.5f, c.name + " at " + c.transform.position);
	}

	[Fact]
	public void AnglerFishLungesOnceAndTheTappedHitIsBlocked() {
		BattleCharacter fish = Enemy<BattleCharacter>("Blue Angler Fish", Effect<BlueAnglerFishAttack>(), 80, "attack");
		Fight(fish);
		// Recorded after Fight, so this is the fish's battle position; At later checks that it
		// came back there after lunging.
		Vector3 start = fish.transform.position;
		EnemyTurn(tap: true);
		RoundEnds();
		Assert.Single(hits);
		Hit(0, fish, 1f, true);
		At(start, fish);
	}

	[Fact]
	public void AnglerFishBubbleShieldsTheAllyByItsName() {
		Ability punch = Resources.Load<Ability>("Abilities/Garnet_Punch");
		garnet.abilities.Add(punch);
		BattleCharacter jelly = scene.Enemy(room, "Blue Jelly Fish");
		// With 1 hit point, one punch fells the jelly, which is what pops the bubble.
		jelly.stats.baseHitPoints = 1;
		jelly.animator.AddClip("death", 30);
		BattleCharacter fish = Enemy<BattleCharacter>("Blue Angler Fish", Effect<BlueAnglerFishDefendBubble>(), 10, "defendBubble");
		// The same effect is handed over again, now aimed at an ally; the jelly is the only ally
		// the fish has.
		Give(fish, fish.abilities[0].effect, TargetType.Ally);
		BlueAnglerFishBubbleDisplay bubble = scene.Prefab<BlueAnglerFishBubbleDisplay>("BlueJellyFishBubbleDisplay");
		bubble.animator.AddClip("loop", 10, true);
		bubble.animator.AddClip("intro", 50);
		bubble.animator.AddClip("pop", 10);
		bubble.sortable = bubble.animator.gameObject.AddComponent<SortableAEAnimationControllerTk2d>();
		Fight(jelly, fish);
		EnemyTurn();
		RoundEnds();
		// The shield outlasts the round end (it has no round limit).
		Assert.NotNull(jelly.GetComponent<BlueAnglerFishBubble>());
		BlueAnglerFishBubbleDisplay shown = Object.FindObjectOfType<BlueAnglerFishBubbleDisplay>();
		// The display was pooled under the jelly's name, and this check shows the bubble took the
		// display that matches its holder.
		Assert.Equal("BlueJellyFishBubbleDisplay", shown.name);
		Assert.Equal("loop", shown.animator.currentClip.name);
		Assert.Empty(hits);
		// It pops, back to the pool, when its holder falls.
		scene.Use(scene.Member(Character.Garnet), punch, jelly);
		Assert.True(EngineHost.RunUntil(() => jelly.GetComponent<BlueAnglerFishBubble>() == null, 10f));
		Assert.False(shown.gameObject.activeSelf);
	}

	[Fact]
	public void JellyFishShotParalyzesOnlyWhenNotBlocked() {
		BlueJellyFishAttack shot = Effect<BlueJellyFishAttack>();
		shot.projectilePrefab = Clip("BlueJellyFishProjectile", 20).gameObject;
		BattleCharacter first = Enemy<BattleCharacter>("Jelly1", shot, 20, "attack");
		// Both jellies share one effect instance. The tap blocks only the first shot, so only the
		// second one can paralyze.
		BattleCharacter second = Enemy<BattleCharacter>("Jelly2", shot, 20, "attack");
		Fight(first, second);
		EnemyTurn(tap: true);
		Assert.True(EngineHost.RunUntil(() => hits.Count == 1, 10f));
		// Checked as soon as the first, blocked shot lands, before the second can add anything: a
		// blocked shot doesn't paralyze.
		Assert.False(garnet.properties.isParalyzed);
		RoundEnds();
		Hit(0, first, 1f, true);
		Hit(1, second, 1f, false);
		Assert.True(garnet.properties.isParalyzed);
		Assert.IsType<Paralyze>(Assert.Single(added));
	}

	[Fact]
	public void PufferFishPuffsUpToReflectThenShootsDeflated() {
		// The puff clips stand in for the normal ones while the fish is puffed up; the checks on
		// defaultClip show that switch taking place.
		BluePufferFishBC fish = Enemy<BluePufferFishBC>("Blue Puffer Fish", Effect<BluePufferFishPuffUp>(), 30, "puff_intro", "puff_outro", "idle_battle_puff", "idle_hurt_puff", "hit_puff", "death_puff");
		Clip("BluePufferFishProjectile", 20);
		scene.Prefab<Transform>("BluePufferFish_ProjectileFX");
		Fight(fish);
		EnemyTurn();
		RoundEnds();
		Assert.Equal(BluePufferFishState.PuffedUp, fish.state);
		Assert.Single(fish.GetComponentsInChildren<ReflectDamage>());
		Assert.Equal("idle_battle_puff", fish.animator.defaultClip.name);

		Give(fish, Effect<BluePufferFishAttack>());
		EnemyTurn(tap: true);
		RoundEnds();
		Assert.Equal(BluePufferFishState.Default, fish.state);
		Assert.Empty(fish.GetComponentsInChildren<ReflectDamage>());
		Hit(0, fish, 1f, true);
	}

	[Fact]
	public void StarFishShootsThreeProjectilesEachWithItsOwnBlock() {
		BattleCharacter fish = Enemy<BattleCharacter>("Blue Star Fish", Effect<BlueStarFishAttack>(), 20, "attack");
		for (int i = 0; i < 3; i++) {
			// The projectiles last 80, 95 and 110 frames, so they land one after another, each
			// with its own star; only the first star is tapped.
			Clip("BlueStarFishProjectile" + (i + 1), 80 + 15 * i);
		}
		Fight(fish);
		EnemyTurn(tap: true);
		RoundEnds();
		Assert.Equal(3, hits.Count);
		Hit(0, fish, 1f, true);
		Hit(1, fish, 1f, false);
		Hit(2, fish, 1f, false);
	}

	static readonly string[] BeetleClips = { "charge_intro", "charge_loop", "hit_charge", "idle_charge", "dash_intro", "dash_loop", "dash_outro", "stompAttack" };

	[Fact]
	public void BeetlesChargeThenHitAndKnockTheGemOut() {
		// The red beetle's abilities are the green one's under other names.
		GreenBeetle green = Enemy<GreenBeetle>("Green Beetle", Effect<GreenBeetleCharge>(), 40, BeetleClips);
		GreenBeetle red = Enemy<GreenBeetle>("Red Beetle", Effect<RedBeetleCharge>(), 40, BeetleClips);
		Fight(green, red);
		Vector3 start = red.transform.position;
		EnemyTurn();
		RoundEnds();
		Assert.Equal(GreenBeetleState.Charging, green.state);
		Assert.Equal(GreenBeetleState.Charging, red.state);
		Assert.Equal("charge_loop", red.animator.defaultClip.name);

		// Second round: each beetle, now charging, gets its charge attack. The unblocked hits at
		// modifier 1.5 deal 14 to 17 each.
		Give(green, Effect<GreenBeetleChargeAttack>());
		Give(red, Effect<RedBeetleChargeAttack>());
		EnemyTurn();
		RoundEnds();
		Assert.Equal(GreenBeetleState.Idle, green.state);
		Assert.Equal(GreenBeetleState.Idle, red.state);
		Hit(0, green, 1.5f, false);
		Hit(1, red, 1.5f, false);
		Assert.True(garnet.properties.isKnockedOut);
		Assert.All(added, e => Assert.IsType<BeetleKnockout>(e));
		At(start, red);
	}

	[Fact]
	public void BeetlesStompOnTheirHitFrameAndWalkBack() {
		GreenBeetle green = Enemy<GreenBeetle>("Green Beetle", Effect<GreenBeetleStompAttack>(), 40, BeetleClips);
		GreenBeetle red = Enemy<GreenBeetle>("Red Beetle", Effect<RedBeetleStompAttack>(), 40, BeetleClips);
		Fight(green, red);
		Vector3 start = green.transform.position;
		Direction facing = green.direction.direction;
		EnemyTurn(tap: true);
		RoundEnds();
		Hit(0, green, 1f, true);
		Hit(1, red, 1f, false);
		At(start, green);
		Assert.Equal(facing, green.direction.direction);
	}

	[Fact]
	public void ButterflyLatchesOnUntilTappedOff() {
		GreenButterflyBasicAttack latch = Effect<GreenButterflyBasicAttack>();
		// The later hit frames, 120 and 150, come after the presses below, so a single recorded
		// hit shows the butterfly was shaken off before them.
		latch.hitFrames = new List<int> { 40, 120, 150 };
		scene.Prefab<Animator>("Butterfly_TapTap");
		BattleCharacter butterfly = Enemy<BattleCharacter>("Green Butterfly", latch, 200, "attack");
		Fight(butterfly);
		Vector3 start = butterfly.transform.position;
		EnemyTurn();
		// Latched on, it hits on its first hit frame; 10-19 taps shake it off before the later ones.
		Assert.True(EngineHost.RunUntil(() => hits.Count == 1, 10f));
		for (int i = 0; i < 20; i++) {
			WorldScene.Press();
		}
		RoundEnds();
		Hit(0, butterfly, 1f, false);
		Assert.Single(hits);
		At(start, butterfly);
	}

	[Fact]
	public void FlowerHealerHealsAnAllyAndPoisonsAGem() {
		BattleCharacter healer = Enemy<BattleCharacter>("Healer", Effect<GreenFlowerHealerHeal>(), 20, "attack");
		// Re-given with Ally targeting so the heal lands on the poisoner, the healer's only ally.
		Give(healer, healer.abilities[0].effect, TargetType.Ally);
		BattleCharacter poisoner = Enemy<BattleCharacter>("Poisoner", Effect<GreenFlowerHealerPoison>(), 20, "attack");
		Clip("Green_FlowerHealFX", 10).gameObject.AddComponent<ParticleSorter>();
		scene.Prefab<AEAnimationControllerTk2dNew>("Green_FlowerPoisonFX").AddClip("idle", 10, true);
		Fight(healer, poisoner);
		// Set after Fight so the heal starts from 5; ending at 15 means it restored 10.
		poisoner.stats.hitPoints = 5;
		EnemyTurn();
		RoundEnds();
		Assert.Equal(15, poisoner.stats.hitPoints);
		Assert.IsType<Poison>(Assert.Single(added));
		Assert.Empty(hits);
	}

	[Fact]
	public void ShieldedEnemyThrowsAStrawberry() {
		GreenShieldedBasicAttack shot = Effect<GreenShieldedBasicAttack>();
		shot.launchFrame = 10;
		AEAnimationControllerTk2dNew strawberry = scene.Prefab<AEAnimationControllerTk2dNew>("StrawberryProjectile");
		strawberry.gameObject.AddComponent<DirectionControls>();
		strawberry.gameObject.AddComponent<SortableAEAnimationControllerTk2d>();
		strawberry.returnToDefault = false;
		strawberry.AddClip("launch", 30);
		strawberry.AddClip("break", 10);
		BattleCharacter enemy = Enemy<BattleCharacter>("Green Shielded", shot, 30, "attack_shield");
		Fight(enemy);
		EnemyTurn(tap: true);
		RoundEnds();
		Hit(0, enemy, 1f, true);
		Assert.Single(hits);
	}

	static readonly string[] BatClips = { "attack", "attack_flying", "fly", "idle_flying", "hit_flying", "death_flying" };

	[Fact]
	public void BatsSwoopOnceAndTheRedOneBurnsOnlyUnblockedGems() {
		RedBatBasicAttack bite = Effect<RedBatBasicAttack>();
		// A chance of 1 makes the burn certain whenever the bite lands unblocked. The red bat's
		// bite is the one that gets blocked, so added stays empty.
		bite.burnChance = 1f;
		FlyingBC red = Enemy<FlyingBC>("Red Bat", bite, 70, BatClips);
		FlyingBC indigo = Enemy<FlyingBC>("Indigo Bat", Effect<IndigoBatBasicAttack>(), 70, BatClips);
		Fight(red, indigo);
		Vector3 start = indigo.transform.position;
		EnemyTurn(tap: true);
		RoundEnds();
		Hit(0, red, 1f, true);
		Hit(1, indigo, 1f, false);
		Assert.Empty(added);
		At(start, indigo);
	}

	[Fact]
	public void BatsFlyUpThenDiveHalfAgainAsHard() {
		RedBatFlyUpAttack dive = Effect<RedBatFlyUpAttack>();
		// Certain burn: the red bat's dive comes second and isn't blocked, so exactly one Burn is
		// added.
		dive.burnChance = 1f;
		FlyingBC indigo = Enemy<FlyingBC>("Indigo Bat", Effect<IndigoBatFlyUp>(), 70, BatClips);
		FlyingBC red = Enemy<FlyingBC>("Red Bat", Effect<RedBatFlyUp>(), 70, BatClips);
		Fight(indigo, red);
		Vector3 start = red.transform.position;
		EnemyTurn();
		RoundEnds();
		Assert.True(indigo.properties.isFlying && red.properties.isFlying);
		Assert.Equal("idle_flying", red.animator.defaultClip.name);

		Give(indigo, Effect<IndigoBatFlyUpAttack>());
		Give(red, dive);
		EnemyTurn(tap: true);
		RoundEnds();
		Hit(0, indigo, 1.5f, true);
		Hit(1, red, 1.5f, false);
		Assert.IsType<Burn>(Assert.Single(added));
		Assert.False(indigo.properties.isFlying || red.properties.isFlying);
		Assert.Equal("idle_battle", red.animator.defaultClip.name);
		At(start, red);
	}

	[Fact]
	public void MoleBurrowsOutOfReachThenSurfacesUnderTheGem() {
		BuriedBC mole = Enemy<BuriedBC>("Indigo Mole", Effect<IndigoMoleBury>(), 30, "bury", "popup", "hit_buried", "attack", "idle_battle_buried");
		Collider2D body = mole.gameObject.AddComponent<BoxCollider2D>();
		// Burying turns off this collider, so the mole can't be hit; surfacing turns it back on.
		mole.hitTargetColliders.Add(body);
		Fight(mole);
		Vector3 start = mole.transform.position;
		EnemyTurn();
		RoundEnds();
		Assert.True(mole.properties.isUnderground);
		Assert.False(body.enabled);

		IndigoMoleAttack attack = Effect<IndigoMoleAttack>();
		attack.hitFrame = 15;
		Give(mole, attack);
		EnemyTurn(tap: true);
		RoundEnds();
		Hit(0, mole, 1f, true);
		Assert.False(mole.properties.isUnderground);
		Assert.True(body.enabled);
		At(start, mole);
	}

	static readonly string[] ShieldClips = { "attack", "attack_shield", "shieldRebuild", "idle_battle_shield", "idle_hurt_shield", "hit_shield", "death_shield" };

	[Fact]
	public void RockMonstersThrowOnlyWhileShieldedAndRebuildTheShield() {
		Clip("IndigoRockMonsterProjectile", 20);
		Clip("IndigoRockMonsterProjectileBreak", 10);
		ShieldedBC shielded = Enemy<ShieldedBC>("Rock1", Effect<IndigoRockMonsterBasicAttack>(), 40, ShieldClips);
		shielded.isShielded = true;
		// Shares Rock1's effect but starts without a shield, so its throw does nothing. That
		// leaves one hit and no star on screen afterwards.
		ShieldedBC bare = Enemy<ShieldedBC>("Rock2", shielded.abilities[0].effect, 40, ShieldClips);
		ShieldedBC rebuilder = Enemy<ShieldedBC>("Rock3", Effect<IndigoRockMonsterRebuildShield>(), 40, ShieldClips);
		Fight(shielded, bare, rebuilder);
		EnemyTurn(tap: true);
		RoundEnds();
		// The bare one's throw fails: no hit, and no star was left for it.
		Hit(0, shielded, 1f, true);
		Assert.Single(hits);
		Assert.False(bare.isShielded);
		Assert.True(rebuilder.isShielded);
		Assert.Equal(1.5f, rebuilder.stats.defenseModifier);
		Assert.Equal("hit_shield", rebuilder.animations.hit);
		Assert.Null(Object.FindObjectOfType<TapStar>());
	}

	[Fact]
	public void SnakeBitesOnEachHitFrameAndPoisonsUnlessTheLastIsBlocked() {
		OrangeSnakeBasicAttack bite = Effect<OrangeSnakeBasicAttack>();
		// Three bites on three frames with one tap: only the first is blocked. Poison needs the
		// last bite, index 2, to land unblocked.
		bite.hitFrames = new List<int> { 10, 20, 30 };
		bite.poisonChance = 1f;
		BattleCharacter snake = Enemy<BattleCharacter>("Orange Snake", bite, 40, "attack");
		Fight(snake);
		Vector3 start = snake.transform.position;
		EnemyTurn(tap: true);
		RoundEnds();
		Assert.Equal(3, hits.Count);
		Hit(0, snake, 1f, true);
		Hit(2, snake, 1f, false);
		Assert.IsType<Poison>(Assert.Single(added));
		At(start, snake);
	}

	[Fact]
	public void TurtleShellShotLowersDefenseOnlyWhenNotBlocked() {
		OrangeTurtleBasicAttack shot = Effect<OrangeTurtleBasicAttack>();
		shot.projectilePrefab = scene.Prefab<SortableTk2dSprite>("OrangeTurtleProjectile").gameObject;
		WorldScene.Add<tk2dSprite>("sprite", shot.projectilePrefab.transform, Vector3.zero);
		shot.projectileFXPrefab = scene.Prefab<Transform>("OrangeTurtleProjectileFX").gameObject;
		ShieldedBC first = Enemy<ShieldedBC>("Turtle1", shot, 30, ShieldClips);
		ShieldedBC second = Enemy<ShieldedBC>("Turtle2", shot, 30, ShieldClips);
		Fight(first, second);
		EnemyTurn(tap: true);
		Assert.True(EngineHost.RunUntil(() => hits.Count == 1, 10f));
		// After the blocked first shot, defense is still at its starting 1; only the unblocked
		// second shot halves it.
		Assert.Equal(1f, garnet.stats.defenseModifier);
		RoundEnds();
		Hit(0, first, 1f, true);
		Hit(1, second, 1f, false);
		Assert.Equal(0.5f, garnet.stats.defenseModifier);
	}

	[Fact]
	public void ChameleonLashesFromStealthAndShowsItself() {
		scene.Prefab<ChameleonTongue>("OrangeChameleonTongue");
		ThiefBC lasher = Enemy<ThiefBC>("Chameleon", Effect<OrangeChameleonAttack>(), 50, "attack", "invisibleDance");
		// Stealth is set before Fight so the chameleon starts the battle hidden; the attack has to
		// reveal it.
		lasher.properties.isStealthed = true;
		Fight(lasher);
		EnemyTurn(tap: true);
		RoundEnds();
		Hit(0, lasher, 1f, true);
		Assert.Single(hits);
		Assert.False(lasher.properties.isStealthed);
	}

	[Fact]
	public void DragonfliesLowerDefenseBurnAndHealTheirSide() {
		BattleCharacter debuffer = Enemy<BattleCharacter>("Dragonfly1", Effect<OrangeDragonflyDebuff>(), 40, "buff");
		// Aimed at every enemy of the dragonfly; Garnet is the party's only member.
		Give(debuffer, debuffer.abilities[0].effect, TargetType.Enemy, TargetCount.All);
		BattleCharacter burner = Enemy<BattleCharacter>("Dragonfly2", Effect<OrangeDragonflyPoison>(), 40, "buff");
		BattleCharacter healer = Enemy<BattleCharacter>("Dragonfly3", Effect<OrangeDragonflyHeal>(), 40, "buff");
		// Aimed at all allies plus itself, so both the damaged debuffer and the healer get healed.
		Give(healer, healer.abilities[0].effect, TargetType.AllyPlusSelf, TargetCount.All);
		Fight(debuffer, burner, healer);
		debuffer.stats.hitPoints = 5;
		// Both start below full at different levels (5 and 12) and both end at 30, which shows the
		// heal tops them up rather than adding a fixed amount.
		healer.stats.hitPoints = 12;
		EnemyTurn();
		RoundEnds();
		Assert.Equal(0.5f, garnet.stats.defenseModifier);
		// The order matches the encounter: the debuffer acts before the burner.
		Assert.Equal(new[] { typeof(DefenseDown), typeof(Burn) }, added.ConvertAll(e => e.GetType()));
		// -1 heals to full.
		Assert.Equal(30, debuffer.stats.hitPoints);
		Assert.Equal(30, healer.stats.hitPoints);
		Assert.Empty(hits);
	}

	[Fact]
	public void FlyerAndBurrowerGoBackToThePoolGroundedWhenThePartyEscapes() {
		Ability escape = BattleScene.NewAbility("Escape", scene.Prefab<ActionEffect>("EscapeEffect"), TargetType.Self);
		garnet.abilities.Add(escape);
		FlyingBC bat = Enemy<FlyingBC>("Indigo Bat", Effect<IndigoBatFlyUp>(), 20, BatClips);
		BuriedBC mole = Enemy<BuriedBC>("Indigo Mole", Effect<IndigoMoleBury>(), 20, "bury", "idle_battle_buried");
		Collider2D body = mole.gameObject.AddComponent<BoxCollider2D>();
		mole.hitTargetColliders.Add(body);
		Fight(bat, mole);
		EnemyTurn();
		RoundEnds();
		Assert.True(bat.properties.isFlying && mole.properties.isUnderground);
		// Escape ends the battle with the bat still flying and the mole still buried; the checks
		// below show both were put back grounded, with their normal clips and the mole's collider
		// on again.
		scene.Use(scene.Member(Character.Garnet), escape);
		Assert.True(EngineHost.RunUntil(() => !scene.battle.battleRunning, 10f));
		Assert.False(bat.properties.isFlying || mole.properties.isUnderground);
		Assert.True(body.enabled);
		Assert.Equal("idle_battle", bat.animations.idleBattle);
		Assert.Equal("hit", bat.animations.hit);
		Assert.Equal("idle_battle", mole.animations.idleBattle);
	}
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The party's abilities: each is chosen on the ring for its hero, taken from the pool and played
// while the player taps, drags or swipes as the effect asks. The heroes have baseAttack 10, the
// enemies 100 hit points and no turn of their own unless given one.
public class HeroesTests : EngineTest {
	BattleScene scene;
	BattleController battle;
	Room room;
	readonly List<BattleCharacter> enemies = new List<BattleCharacter>();

	// The party (all four unless given) in the first room with its enemies; abilities are given
	// before Enter.
	void Build(int enemyCount = 1, params Character[] party) {
		scene = new BattleScene(1, party.Length > 0 ? party : new[] { Character.Steven, Character.Garnet, Character.Amethyst, Character.Pearl });
		battle = scene.battle;
		room = scene.game.roomMap.rooms[0];
		for (int i = 0; i < enemyCount; i++) {
			BattleCharacter enemy = scene.Enemy(room, "Enemy" + i);
			enemy.stats.baseHitPoints = 100;
			// As the enemy prefabs are made: tagged, with a hit zone on the HitTargets layer.
			enemy.tag = "Enemy";
			GameObject zone = WorldScene.Add<Transform>("HitTarget", enemy.transform, enemy.transform.position).gameObject;
			zone.layer = LayerMask.NameToLayer("HitTargets");
			zone.AddComponent<CircleCollider2D>().radius = 15f;
			zone.AddComponent<HitTarget>();
			enemies.Add(enemy);
		}
	}

	BattleCharacter Hero(Character who) {
		return scene.Member(who).GetComponent<BattleCharacter>();
	}

	// The hero's ability playing the effect (a prefab in the pool), with the clips the effect plays.
	Ability Give(Character who, ActionEffect effect, TargetType type, params string[] clips) {
		Ability ability = BattleScene.NewAbility(effect.name, effect, type);
		Hero(who).abilities.Add(ability);
		foreach (string clip in clips) {
			Hero(who).animator.AddClip(clip, 6);
		}
		return ability;
	}

	void Enter() {
		scene.Encounter(room, enemies.ToArray());
		Assert.True(scene.Enter());
	}

	// Chooses the ability on the ring (tapping its targets) and waits until it starts.
	void Use(Character who, Ability ability, params BattleCharacter[] targets) {
		scene.Use(scene.Member(who), ability, targets);
		Assert.Equal(BattleState.WaitingForAction, battle.stateType);
	}

	void Played(Ability ability, float seconds = 30f) {
		Assert.True(EngineHost.RunUntil(() => battle.actionUseCounts.ContainsKey(ability), seconds));
	}

	int Lost(BattleCharacter c) {
		return c.stats.calculatedHitPoints - c.stats.hitPoints;
	}

	// The effect instance playing now (the pool's prefabs sleep).
	static T Playing<T>() where T : Object {
		return Object.FindObjectOfType<T>();
	}

	// What the player sees of an effect that the effect keeps to itself (e.g. its reticles).
	static T Private<T>(object o, string field) {
		return (T)o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);
	}

	// A drag across the game world, pressed for three frames.
	static void Swipe(Vector3 from, Vector3 to) {
		Camera cam = Camera.main;
		foreach (float k in new[] { 0f, 0.5f, 1f }) {
			EngineHost.SetMouse(cam.WorldToScreenPoint(Vector3.Lerp(from, to, k)), true);
			EngineHost.Frame();
		}
		EngineHost.SetMouse(cam.WorldToScreenPoint(to), false);
		EngineHost.Frame();
	}

	// Garnet alone (100 hit points) against a beetle whose stomp hits half a second into its clip,
	// after a whole block window.
	BattleCharacter Stomped() {
		Build(1, Character.Garnet);
		Hero(Character.Garnet).stats.baseHitPoints = 100;
		GreenBeetleStompAttack stomp = scene.Prefab<GreenBeetleStompAttack>("Stomp");
		stomp.hitFrame = 15;
		enemies[0].animator.AddClip("stompAttack", 20);
		enemies[0].abilities.Add(BattleScene.NewAbility("Stomp", stomp, TargetType.Enemy));
		Enter();
		return Hero(Character.Garnet);
	}

	static GarnetBasicAttack.TimedAttack Hit(string clip, float damageModifier) {
		return new GarnetBasicAttack.TimedAttack { animationName = clip, hitFrame = 2, bonusTime = 0.5f, damageModifier = damageModifier };
	}

	[Fact]
	public void GarnetComboRunsFillersUntilTheFinalHit() {
		Build();
		GarnetBasicAttack combo = scene.Prefab<GarnetBasicAttack>("GarnetBasicAttack");
		combo.gameObject.AddComponent<ActionEffectCamera>();
		combo.initialAttack = Hit("punch1", 1f);
		combo.fillerAttacks = new List<GarnetBasicAttack.TimedAttack> { Hit("punch2", 1f), Hit("punch3", 2f) };
		combo.finalAttack = Hit("punch4", 3f);
		combo.maxAttacks = 5;
		Ability attack = Give(Character.Garnet, combo, TargetType.Enemy, "punch1", "punch2", "punch3", "punch4");
		Enter();
		Use(Character.Garnet, attack, enemies[0]);
		for (int i = 0; i < 4; i++) {
			Assert.True(BattleScene.TapTheStar());
		}
		Played(attack);
		// Initial ×1, the fillers in turn (×1, ×2, ×1), final ×3: 8 times baseAttack 10, ±10%.
		Assert.InRange(Lost(enemies[0]), 72, 88);
	}

	[Fact]
	public void RocketPunchHitsTheLockedTargetAndSplashesAroundIt() {
		Build(3);
		Vector3 a = enemies[0].transform.position;
		enemies[1].transform.position = a + new Vector3(20f, 0f, 0f);
		enemies[2].transform.position = a + new Vector3(-20f, 0f, 0f);
		enemies[2].properties.isUnderground = true;
		GarnetRocketPunch punch = scene.Prefab<GarnetRocketPunch>("GarnetRocketPunch");
		scene.Prefab<GarnetRocketPunchTarget>("GarnetRocketPunchTarget");
		foreach (string fist in new[] { "Garnet_RocketFist_Front", "Garnet_RocketFist_Back" }) {
			scene.Prefab<GarnetRocketFist>(fist).smokeParticles.gameObject.AddComponent<ParticleSystem>();
		}
		scene.Prefab<tk2dSpriteAnimator>("Garnet_RocketPunch_Explosion");
		scene.Prefab<Transform>("Amethyst_SonicBall_SplashFX");
		Ability ability = Give(Character.Garnet, punch, TargetType.Enemy, "rocketPunch_intro", "rocketPunch_idle", "rocketPunch_outro");
		Enter();
		Use(Character.Garnet, ability, enemies[0]);
		// Each moving reticle is tapped while it marks the chosen enemy.
		foreach (string reticle in new[] { "punchTarget1", "punchTarget2" }) {
			Assert.True(EngineHost.RunUntil(() => Playing<GarnetRocketPunch>() is GarnetRocketPunch p && Private<GarnetRocketPunchTarget>(p, reticle).curTarget == enemies[0], 30f));
			WorldScene.Press();
		}
		Played(ability);
		// Two fists ×1.5 on the locked enemy; ×0.5 splash twice on its neighbour, none on the buried one.
		Assert.InRange(Lost(enemies[0]), 28, 34);
		Assert.InRange(Lost(enemies[1]), 10, 12);
		Assert.Equal(0, Lost(enemies[2]));
	}

	[Fact]
	public void ShieldBreakerStoppedInTheSweetSpotSmashesAndLowersDefense() {
		Build();
		GarnetShieldBreaker breaker = scene.Prefab<GarnetShieldBreaker>("GarnetShieldBreaker");
		breaker.impactFrame = 3;
		ShieldBreakerMeter meter = scene.Prefab<ShieldBreakerMeter>("ShieldBreakerMeter");
		meter.animator.AddClip("intro", 4);
		meter.animator.AddClip("idle", 12, true);
		meter.sweetSpotFrames = new List<int> { 4, 5, 6, 7 };
		meter.missFrames = new List<int> { 0, 1, 10, 11 };
		breaker.meterPrefab = meter.gameObject;
		scene.Prefab<ShieldBreakerFX>("ShieldBreakerFX");
		Ability ability = Give(Character.Garnet, breaker, TargetType.Enemy, "shield_break");
		Enter();
		Use(Character.Garnet, ability, enemies[0]);
		Assert.True(EngineHost.RunUntil(() => Playing<ShieldBreakerMeter>() is ShieldBreakerMeter m && m.animator.currentClip.name == "idle" && m.animator.currentAnim.currentFrame == 5, 10f));
		WorldScene.Press();
		Played(ability);
		// Great: a hit ×1 besides the defense down (−0.5) for 3 rounds.
		Assert.InRange(Lost(enemies[0]), 9, 11);
		Assert.Equal(0.5f, enemies[0].stats.defenseModifier);
	}

	[Fact]
	public void AmethystComboHitsEveryTargetWithAStarOnEach() {
		Build(2);
		AmethystBasicAttack whip = scene.Prefab<AmethystBasicAttack>("AmethystBasicAttack");
		whip.initialAttack = new GarnetBasicAttack.TimedAttack { animationName = "whip1", hitFrame = 2, bonusTime = 0.5f, damageModifier = 1f };
		whip.finalAttack = new GarnetBasicAttack.TimedAttack { animationName = "whip2", hitFrame = 2, bonusTime = 0.5f, damageModifier = 2f };
		whip.maxAttacks = 2;
		Ability ability = Give(Character.Amethyst, whip, TargetType.Enemy, "whip1", "whip2");
		BattleScene.Set(ability, "_targetCount", TargetCount.All);
		Enter();
		Use(Character.Amethyst, ability);
		List<TapStar> stars = null;
		Assert.True(EngineHost.RunUntil(() => Playing<AmethystBasicAttack>() is AmethystBasicAttack a && (stars = Private<List<TapStar>>(a, "tapStars")).TrueForAll(s => s.animator.enabled), 10f));
		Assert.Equal(new[] { enemies[0].center, enemies[1].center }, stars.ConvertAll(s => s.transform.position));
		WorldScene.Press();
		// The final hit offers no star of its own.
		Assert.False(BattleScene.TapTheStar());
		Played(ability);
		// Both enemies took the first hit (×1) and the chained final one (×2).
		Assert.All(enemies, e => Assert.InRange(Lost(e), 27, 33));
	}

	[Fact]
	public void PurplePumaWithAllThreeBellsPlaysTheThirdAttackAndLowersAttack() {
		Build();
		AmethystPurplePuma puma = scene.Prefab<AmethystPurplePuma>("AmethystPurplePuma");
		puma.attack3HitFrames = new List<int> { 3, 5 };
		puma.startRoarFrame = 1;
		puma.startJumpFrame = 2;
		puma.endJumpFrame = 3;
		AmethystPurplePumaGUI bells = scene.Prefab<AmethystPurplePumaGUI>("AmethystPurplePumaGUI");
		bells.bellLineSpeed = 200f;
		bells.bellLine.localPosition = new Vector3(-78f, 0f, 0f);
		bells.hitSprite.gameObject.AddComponent<tk2dTintAdapter>();
		Ability ability = Give(Character.Amethyst, puma, TargetType.Enemy, "purplePuma_idle", "purplePuma_transform", "purplePuma_attack3");
		Enter();
		Use(Character.Amethyst, ability, enemies[0]);
		// The player taps whenever the sweeping line is over the bell's target.
		bool pressed = false;
		Assert.True(EngineHost.RunUntil(() => {
			AmethystPurplePumaGUI gui = Playing<AmethystPurplePumaGUI>();
			bool over = gui != null && gui.hitSprite.gameObject.activeSelf && Mathf.Abs(gui.bellLine.localPosition.x - gui.hitSprite.transform.localPosition.x) < 25f;
			EngineHost.SetMouse(Vector3.zero, pressed = over && !pressed);
			return gui != null && gui.numBellsHit == 3;
		}, 20f));
		EngineHost.SetMouse(Vector3.zero, false);
		Played(ability);
		// Hits on both of the third attack's hit frames, then attack down on the last one.
		Assert.InRange(Lost(enemies[0]), 18, 22);
		Assert.Equal(1f + GameSettings.instance.attackDownModifier, enemies[0].stats.attackModifier);
	}

	[Fact]
	public void SpinAttackFilledToTheGoodLineHitsByOneAndAHalf() {
		Build();
		AmethystSpinAttack spin = scene.Prefab<AmethystSpinAttack>("AmethystSpinAttack");
		AmethystSpinAttackGUI bar = scene.Prefab<AmethystSpinAttackGUI>("AmethystSpinAttackGUI");
		bar.tapAmount = 10f;
		bar.goodLine.localPosition = new Vector3(30f, 0f, 0f);
		bar.greatLine.localPosition = new Vector3(50f, 0f, 0f);
		scene.Prefab<Animator>("Butterfly_TapTap");
		Ability ability = Give(Character.Amethyst, spin, TargetType.Enemy, "sonicBall_idle", "sonicBall_transform", "sonicBall_tapped", "sonicBall_attack");
		Enter();
		Use(Character.Amethyst, ability, enemies[0]);
		Assert.True(EngineHost.RunUntil(() => Playing<AmethystSpinAttackGUI>() is AmethystSpinAttackGUI gui && gui.fill.gameObject.activeSelf, 10f));
		// Four taps fill the bar to 40, past the good line; the 3 s timer runs from the first.
		for (int i = 0; i < 4; i++) {
			WorldScene.Press();
		}
		Played(ability);
		Assert.InRange(Lost(enemies[0]), 14, 17);
	}

	[Fact]
	public void SuperWhipSwipesHitEveryEnemyAcrossTheirLineOncePerSwipe() {
		Build(3);
		enemies[2].transform.position += new Vector3(0f, 100f, 0f);
		AmethystSuperWhip whip = scene.Prefab<AmethystSuperWhip>("AmethystSuperWhip");
		whip.whipSounds.Add(AudioClip.Create("whip", 4410, 1, 44100, false));
		Ability ability = Give(Character.Amethyst, whip, TargetType.Enemy, "attack2_idle");
		BattleScene.Set(ability, "_targetCount", TargetCount.All);
		Hero(Character.Amethyst).animator.AddClip("attack1_p1", 24);
		Enter();
		Use(Character.Amethyst, ability);
		Assert.True(EngineHost.RunUntil(() => Hero(Character.Amethyst).animator.currentClip.name == "attack2_idle", 10f));
		// Two swipes from between the first two enemies along their line, past the quarter-second lockout.
		Vector3 from = (enemies[0].transform.position + enemies[1].transform.position) / 2f;
		for (int i = 0; i < 2; i++) {
			Swipe(from, from + new Vector3(60f, 0f, 0f));
			EngineHost.Run(0.3f);
		}
		Played(ability);
		// ×0.75 a swipe on each enemy the line crossed; none on the one above it.
		Assert.InRange(Lost(enemies[0]), 14, 18);
		Assert.InRange(Lost(enemies[1]), 14, 18);
		Assert.Equal(0, Lost(enemies[2]));
	}

	[Fact]
	public void AlexandriteFusionHitsEveryEnemyWithAllThreeGemsAndWeakensTheSurvivors() {
		Build(2);
		AlexandriteFusionAttack fusion = scene.Prefab<AlexandriteFusionAttack>("AlexandriteFusion");
		fusion.hitFrames = new List<int> { 70, 100 };
		fusion.landFrame = 10;
		fusion.roarFrame = 20;
		scene.Prefab<Animator>("Alexandrite_BG1");
		scene.Prefab<Animator>("Alexandrite_BG2");
		AlexandriteGemsDance dance = scene.Prefab<AlexandriteGemsDance>("Alexandrite_GemsDance");
		AlexandriteFuse fuse = scene.Prefab<AlexandriteFuse>("Alexandrite_Fuse");
		foreach (AEAnimationControllerTk2dNew clip in new[] { dance.dance, dance.gems, fuse.alexandrite, fuse.gems, scene.Prefab<AEAnimationControllerTk2dNew>("Alexandrite_Steven") }) {
			clip.AddClip("default", 80);
		}
		scene.Prefab<AEAnimationControllerTk2dNew>("Alexandrite_BigAlexandrite").AddClip("default", 170);
		foreach (Character gem in new[] { Character.Garnet, Character.Amethyst, Character.Pearl }) {
			scene.Prefab<Transform>(gem + "_Alexandrite_Intro");
			Hero(gem).animator.AddClip("revive", 6);
			WorldScene.Add<BattleCharacterStatusIcons>("StatusIcons", Hero(gem).transform, Hero(gem).transform.position);
		}
		Ability ability = BattleScene.NewAbility("Alexandrite Fusion", fusion, TargetType.Enemy, 0, TargetCount.All);
		Hero(Character.Garnet).abilities.Add(ability);
		Enter();
		Use(Character.Garnet, ability);
		Played(ability, 60f);
		// Two hit frames, each by the gems' average attack.
		Assert.All(enemies, e => Assert.InRange(Lost(e), 18, 22));
		Assert.All(enemies, e => Assert.Equal(1f + GameSettings.instance.attackDownModifier, e.stats.attackModifier));
		Assert.All(enemies, e => Assert.Equal(0.5f, e.stats.defenseModifier));
		Assert.All(enemies, e => Assert.Equal("Character", e.animator.sortingLayer));
		Assert.Contains(SocialSystem.unlocked, id => id.EndsWith("_reallyreallygiantwoman"));
	}

	[Fact]
	public void PearlComboStopsOnAReflectingTargetAndTakesItsDamageBack() {
		Build();
		enemies[0].gameObject.AddComponent<ReflectDamage>();
		PearlBasicAttack combo = scene.Prefab<PearlBasicAttack>("PearlBasicAttack");
		combo.gameObject.AddComponent<ActionEffectCamera>();
		combo.initialAttack = new GarnetBasicAttack.TimedAttack { animationName = "stab1", hitFrame = 2, bonusTime = 0.5f, damageModifier = 1f };
		combo.finalAttack = new GarnetBasicAttack.TimedAttack { animationName = "stab2", hitFrame = 2, bonusTime = 0.5f, damageModifier = 1f };
		combo.maxAttacks = 2;
		Ability ability = Give(Character.Pearl, combo, TargetType.Enemy, "stab1", "stab2");
		Enter();
		Use(Character.Pearl, ability, enemies[0]);
		bool starShown = false;
		Assert.True(EngineHost.RunUntil(() => {
			starShown |= Playing<TapStar>() != null && Playing<TapStar>().animator.enabled;
			return battle.actionUseCounts.ContainsKey(ability);
		}, 30f));
		// One hit and no star for a second; half of it came back to Pearl (melee).
		Assert.False(starShown);
		Assert.InRange(Lost(enemies[0]), 9, 11);
		Assert.Equal(Mathf.Max(1, Mathf.RoundToInt(Lost(enemies[0]) * 0.5f)), Lost(Hero(Character.Pearl)));
	}

	[Fact]
	public void FBallVolleyAimedByTheDialHitsOnlyTheChosenEnemy() {
		Build(2);
		PearlFBall fball = scene.Prefab<PearlFBall>("PearlFBall");
		PearlFBallTorso torso = scene.Prefab<PearlFBallTorso>("PearlFBallTorso");
		torso.animator.Build(70, 30f);
		torso.projectileSpawn.localPosition = new Vector3(10f, 0f, 0f);
		PearlFBallGUI dial = scene.Prefab<PearlFBallGUI>("PearlFBallGUI");
		dial.animator.AddClip("intro", 4);
		dial.animator.AddClip("idle", 4, true);
		dial.animator.AddClip("outro", 4);
		scene.Prefab<PearlSpear>("PearlFBallProjectile");
		scene.Prefab<Transform>("Pearl_FBall_Hit_Particle System");
		Ability ability = Give(Character.Pearl, fball, TargetType.Enemy, "fball_intro", "fball_idle");
		Enter();
		// The other enemy stands in the line of fire, halfway to the chosen one.
		Vector3 pivot = Hero(Character.Pearl).transform.position + new Vector3(-20.8f, 18.3f, 0f);
		enemies[1].transform.position = Vector3.Lerp(pivot, enemies[0].transform.position, 0.5f);
		Use(Character.Pearl, ability, enemies[0]);
		PearlFBallGUI gui = null;
		Assert.True(EngineHost.RunUntil(() => (gui = Playing<PearlFBallGUI>()) != null && gui.animator.currentClip.name == "idle", 10f));
		// The player holds the dial and turns it toward the chosen enemy.
		Camera cam = GameCamera.instance.camera;
		EngineHost.SetMouse(cam.WorldToScreenPoint(gui.transform.position + new Vector3(100f, 0f, 0f)), true);
		gui.uiItem.SimulateDown();
		EngineHost.Frame();
		EngineHost.SetMouse(cam.WorldToScreenPoint(gui.transform.position + (enemies[0].transform.position - gui.transform.position).normalized * 100f), true);
		Played(ability);
		EngineHost.SetMouse(Vector3.zero, false);
		// Three spears (×1) on the chosen enemy; they flew through the other one.
		Assert.InRange(Lost(enemies[0]), 27, 33);
		Assert.Equal(0, Lost(enemies[1]));
	}

	// The hologram either flies past the target or stops short of it; either way it lands.
	[Theory]
	[InlineData(750f)]
	[InlineData(20f)]
	public void MesmerizeStoppedInTheThreeTurnSliceEntrancesTheTargetForFourRounds(float hologramDistance) {
		Build();
		PearlMesmerize mesmerize = scene.Prefab<PearlMesmerize>("PearlMesmerize");
		mesmerize.hologramDistance = hologramDistance;
		PearlMesmerizeGUI spinner = scene.Prefab<PearlMesmerizeGUI>("Pearl_MesmerizeGUI");
		spinner.pie2StartAngle0 = 120f;
		spinner.pie2EndAngle0 = 60f;
		spinner.pie3StartAngle0 = 240f;
		spinner.pie3EndAngle0 = 180f;
		scene.Prefab<PearlMesmerizeHologram>("PearlMesmerizeHologram").animator.Build(100, 30f);
		Ability ability = Give(Character.Pearl, mesmerize, TargetType.Enemy);
		Hero(Character.Pearl).animator.AddClip("mesmerize", 20);
		StatusEffect added = null;
		enemies[0].StatusEffectAdded += e => added = e;
		Enter();
		Use(Character.Pearl, ability, enemies[0]);
		// Once the arrow spins at full speed the player presses while it sweeps the 3-turn slice.
		Assert.True(EngineHost.RunUntil(() => Playing<PearlMesmerizeGUI>() != null, 10f));
		EngineHost.Run(1.5f);
		Assert.True(EngineHost.RunUntil(() => Playing<PearlMesmerizeGUI>().arrow.localEulerAngles.z is > 195f and < 215f, 5f));
		EngineHost.SetMouse(Vector3.zero, true);
		EngineHost.Run(0.1f);
		EngineHost.SetMouse(Vector3.zero, false);
		Played(ability);
		Assert.IsType<Mesmerize>(added);
		Assert.Equal(4, added.rounds);
		Assert.True(enemies[0].properties.isKnockedOut);
	}

	[Fact]
	public void SpearThrowPiercesEveryEnemyOnItsLineButTheBuriedOne() {
		Build(4);
		PearlSpearThrow thrower = scene.Prefab<PearlSpearThrow>("PearlSpearThrow");
		scene.Prefab<AEAnimationTk2dNew>("PearlTorsoAnimation").Build(10, 30f);
		PearlSpearThrowGUI aim = scene.Prefab<PearlSpearThrowGUI>("PearlSpearThrowGUI");
		aim.diamondGUI.localPosition = new Vector3(-40f, 0f, 0f);
		aim.arrowAnimator.AddClip("arrow", 4, true);
		WorldScene.Add<Animation>("hand", scene.Prefab<Transform>("PearlSpearThrowGUIHand"), Vector3.zero);
		scene.Prefab<PearlSpear>("PearlSpear");
		Ability ability = Give(Character.Pearl, thrower, TargetType.Enemy, "attack2_ready_throw");
		Hero(Character.Pearl).animator.AddClip("attack2_throw_legs", 8);
		Hero(Character.Pearl).animator.gameObject.AddComponent<BoxCollider2D>();
		Enter();
		// Three enemies stand on the line the spear starts aimed along (22.5° up from Pearl's
		// raised hand); the second of them is buried. The fourth stands off it.
		Vector3 start = Hero(Character.Pearl).transform.position + new Vector3(114.5f, 82.25f, 0f);
		Vector3 along = Quaternion.Euler(0f, 0f, 22.5f) * new Vector3(1f, 0f, 0f);
		for (int i = 0; i < 3; i++) {
			enemies[i].transform.position = start + along * (150f + 100f * i);
		}
		enemies[1].properties.isUnderground = true;
		Use(Character.Pearl, ability, enemies[0]);
		PearlSpearThrowGUI gui = null;
		Assert.True(EngineHost.RunUntil(() => (gui = Playing<PearlSpearThrowGUI>()) != null && !gui.mainAnimation.isPlaying, 10f));
		// Once it is up, the player presses the aim and lets go without turning it.
		EngineHost.Run(0.2f);
		gui.uiItem.SimulateClick();
		Played(ability);
		Assert.InRange(Lost(enemies[0]), 25, 31);
		Assert.Equal(0, Lost(enemies[1]));
		Assert.InRange(Lost(enemies[2]), 25, 31);
		Assert.Equal(0, Lost(enemies[3]));
	}

	[Fact]
	public void OneTapInTheWindowBlocksEveryHitItCoversAndSkipsTheSecondPart() {
		Build(1, Character.Steven, Character.Pearl);
		GreenAmethystBasicAttack whip = scene.Prefab<GreenAmethystBasicAttack>("GreenAmethystBasicAttack");
		foreach (string clip in new[] { "jump", "attack1_p1", "attack1_p2" }) {
			enemies[0].animator.AddClip(clip, 30);
		}
		enemies[0].abilities.Add(BattleScene.NewAbility("Whip", whip, TargetType.Enemy, 0, TargetCount.All));
		List<bool> blocks = new List<bool>();
		Hero(Character.Steven).DamageDealtFrom += (damage, blocked, from, action) => blocks.Add(blocked);
		Hero(Character.Pearl).DamageDealtFrom += (damage, blocked, from, action) => blocks.Add(blocked);
		Enter();
		scene.EndTurn();
		Assert.True(BattleScene.TapTheStar());
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 20f));
		Assert.Equal(new[] { true, true }, blocks);
	}

	[Fact]
	public void ATapJustAfterTheBlockWindowIsTooLateAndTheStompLandsWhole() {
		BattleCharacter garnet = Stomped();
		scene.EndTurn();
		Assert.True(EngineHost.RunUntil(() => Lost(garnet) > 0, 10f));
		EngineHost.Run(0.05f);
		WorldScene.Press();
		Assert.Equal(Language.Get("TOO_LATE", "MENUS,GUI"), Playing<BattleMessage>().negativeTextMesh.text);
		Assert.InRange(Lost(garnet), 9, 11);
	}

	[Fact]
	public void AfterThreeUntappedBlocksTheNextStarHoldsTheGameUntilATapThatBlocks() {
		BattleCharacter garnet = Stomped();
		for (int i = 0; i < 3; i++) {
			scene.EndTurn();
			Assert.Equal(BattleState.WaitingForEnemyTurn, battle.stateType);
			Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f));
		}
		int lost = Lost(garnet);
		scene.EndTurn();
		Assert.True(EngineHost.RunUntil(() => Time.timeScale == 0f, 10f));
		Assert.NotNull(Playing<TutorialHand>());
		EngineHost.Run(2f);
		Assert.Equal(lost, Lost(garnet));
		WorldScene.Press();
		Assert.Equal(1f, Time.timeScale);
		Assert.True(EngineHost.RunUntil(() => Lost(garnet) > lost, 5f));
		Assert.InRange(Lost(garnet) - lost, 5, 6);
	}

	[Fact]
	public void StevensSongsRaiseThePartysAttackAndLuck() {
		Build();
		Ability strong = Resources.Load<Ability>("Abilities/Steven_Ukulele");
		Hero(Character.Steven).abilities.Add(strong);
		Ability lucky = Give(Character.Steven, scene.Prefab<StevenUkuleleLucky>("Steven_Ukulele_Lucky"), TargetType.AllyPlusSelf, "ukulele");
		BattleScene.Set(lucky, "_targetCount", TargetCount.All);
		List<BattleCharacter> party = scene.game.party.ConvertAll(p => p.GetComponent<BattleCharacter>());
		party.ForEach(m => m.stats.baseLuck = 1f);
		Enter();
		Use(Character.Steven, strong);
		Played(strong);
		Assert.All(party, m => Assert.Equal(1f + GameSettings.instance.attackUpModifier, m.stats.attackModifier));
		Assert.True(scene.NextRound());
		Use(Character.Steven, lucky);
		Played(lucky);
		Assert.All(party, m => Assert.Equal(2f, m.stats.calculatedLuck));
	}
}

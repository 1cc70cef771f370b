using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The boss fights, as the game starts them: the party enters the room holding the boss event, the
// event plays its intro (talk is tapped through) and starts the battle, the boss's abilities run on
// its turns, and the end event and the event's Finish follow the win.
public class BossesTests : EngineTest {
	BattleScene scene;
	Room room;
	BattleController battle;

	void Scene(params Character[] party) {
		SocialSystem.ResetAchievements();
		scene = new BattleScene(1, party);
		room = scene.game.roomMap.rooms[0];
		battle = scene.battle;
	}

	// The scene's marker where a foe of the event stands.
	static EnemyDefinition Marker(Component prefab, float x) {
		EnemyDefinition marker = new GameObject("Marker").AddComponent<EnemyDefinition>();
		marker.enemyPrefab = prefab.gameObject;
		marker.direction = Direction.West;
		marker.transform.position = new Vector3(x, 0f, 0f);
		return marker;
	}

	// The room event with its boss's marker and its encounter.
	T Event<T>(Component boss) where T : RoomEvent {
		T e = room.gameObject.AddComponent<T>();
		typeof(T).GetField("bossDefinition").SetValue(e, Marker(boss, 150f));
		typeof(T).GetField("encounter").SetValue(e, BattleScene.NewEncounter());
		room.onEnterRoomEvents.Add(e);
		return e;
	}

	// A line, then a question when answers are given.
	static Conversation Talk(params string[] answers) {
		return BattleScene.NewConversation("HELLO", answers);
	}

	// Wakes the level: the party stands in the boss's room, whose event runs (its talk tapped
	// through) until the battle waits for the player.
	void Enter(float maxSeconds = 20f) {
		WorldScene.Wake(scene.game);
		Assert.True(BattleScene.Talk(() => battle.stateType == BattleState.SelectingAction, maxSeconds));
	}

	// Garnet's punch, which the player gives the boss.
	Ability Punch() {
		BattleCharacter garnet = scene.Member(Character.Garnet).GetComponent<BattleCharacter>();
		garnet.abilities.Add(Resources.Load<Ability>("Abilities/Garnet_Punch"));
		return garnet.abilities[0];
	}

	// What the end events need: the boss's death particles.
	void EndEventProps(BattleCharacter boss) {
		boss.effects.deathParticlePrefab = scene.Prefab<BossDeathParticles>("BossDeathParticles").gameObject;
	}

	static bool HasLight(CharacterColor color) {
		return PlayerGameState.instance.data.lights.Contains(color);
	}

	// A fish or a water ball the whale spits.
	BlueBossProjectile Projectile(string name, BlueBossProjectileType type) {
		BlueBossProjectile p = scene.Prefab<BlueBossProjectile>(name, 0);
		p.type = type;
		p.animator = WorldScene.Add<AEAnimationControllerTk2dNew>("Animator", p.transform, Vector3.zero);
		Placeholder.Fill(p.animator, 1);
		p.sortable = p.animator.gameObject.AddComponent<SortableAEAnimationControllerTk2d>();
		p.direction = p.gameObject.AddComponent<DirectionControls>();
		p.animator.AddClip("launch", 24);
		p.animator.AddClip("blocked", 6);
		p.animator.AddClip("suckUp", 6);
		return p;
	}

	static readonly string[] TailClips = { "idle_main", "hit", "hit_main", "charge_hit", "death", "death_main", "intro", "birthBaby", "attack", "attackBall", "growBack", "growBack_hold", "charge_intro", "charge_loop" };

	// The Indigo boss's rig in the pool (its body of 5 hit points, and three tails of a gem layer
	// over a tail layer) and its room event with the end conditions and cinematic.
	IndigoBossEvent IndigoFight(out BattleCharacterMulti rig) {
		rig = scene.Prefab<BattleCharacterMulti>("IndigoBoss", 0);
		IndigoBossBody body = WorldScene.Fighter<IndigoBossBody>("Body", rig.transform, Vector3.zero, "intro", "birthBaby", "growBack");
		body.animator.GetClipByName("intro").anim.Build(70, 30f);
		body.stats.baseHitPoints = 5;
		Placeholder.Create<EnemyHealthBar>("HealthBar", body.transform, 3);
		rig.battleCharacters.Add(body);
		for (int i = 0; i < 3; i++) {
			IndigoBossTailGem tail = WorldScene.Fighter<IndigoBossTailGem>("Tail" + i, rig.transform, new Vector3(40f * i - 40f, 60f, 0f));
			foreach (Component blank in new Component[] { tail.body, tail.bodyAnimator, tail.tailAnimator, new[] { body.tail1, body.tail2, body.tail3 }[i] }) {
				Object.DestroyImmediate(blank.gameObject);
			}
			tail.body = body;
			tail.bodyAnimator = body.animator;
			tail.tailAnimator = WorldScene.Add<AEAnimationControllerTk2dNew>("Tail", tail.transform, tail.transform.position);
			Placeholder.Fill(tail.tailAnimator, 1);
			foreach (string clip in TailClips) {
				tail.tailAnimator.AddClip(clip, 40, clip.StartsWith("idle"));
				if (!tail.animator.ContainsClip(clip)) {
					tail.animator.AddClip(clip, 40, clip.StartsWith("idle"));
				}
			}
			rig.battleCharacters.Add(tail);
		}
		body.tail1 = (IndigoBossTailGem)rig.battleCharacters[1];
		body.tail2 = (IndigoBossTailGem)rig.battleCharacters[2];
		body.tail3 = (IndigoBossTailGem)rig.battleCharacters[3];
		scene.EnemyPrefab<BattleCharacter>("IndigoScorpion", 6);
		scene.Prefab<MeshRenderer>("Indigo_NPC_Death_Particle", 0).gameObject.AddComponent<ParticleSorter>();
		EndEventProps(body);
		IndigoBossEvent indigo = Event<IndigoBossEvent>(rig);
		indigo.part1 = indigo.part2 = indigo.part3 = Talk();
		indigo.encounter.endConditions = room.gameObject.AddComponent<IndigoBossConditions>();
		indigo.encounter.endEvent = room.gameObject.AddComponent<IndigoBossEndEvent>();
		return indigo;
	}

	// The Orange boss in the pool and its room event; its intro runs to frame 210.
	OrangeBossEvent OrangeFight(out BattleCharacter boss) {
		boss = scene.EnemyPrefab<BattleCharacter>("OrangeBoss", 50, "attackBeam", "attackMeteor");
		boss.animator.AddClip("intro", 210);
		boss.stats.baseHitPoints = 5;
		return Event<OrangeBossEvent>(boss);
	}

	// A question whose right answer is the first of two.
	static Conversation Quiz(string right) {
		return Talk(right, "item_1");
	}

	// The Red boss (20 hit points) in the pool and its room event: its phases end at 12, 6 and 2
	// hit points, the last with three questions.
	RedBossEvent RedFight(out RedBossBC boss) {
		boss = scene.EnemyPrefab<RedBossBC>("RedBoss", 110, "centi_intro", "centi_transform");
		boss.animator.AddClip("colorShift", 30);
		boss.animator.AddClip("dialogueCorrect", 20);
		boss.characterName = "Red Boss";
		boss.stats.baseHitPoints = 20;
		scene.Prefab<Transform>("RedBoss_StevenGlow");
		RedBossEvent red = Event<RedBossEvent>(boss);
		red.healthThresholds = new List<float> { 0.6f, 0.3f, 0.1f };
		red.battleConversations = new List<Conversation> { Quiz("item_5"), Quiz("item_4"), Quiz("item_4"), Quiz("item_7"), Quiz("item_19") };
		red.postConversations = new List<Conversation> { Talk(), Talk(), Talk() };
		red.flashFrames = new List<int> { 100 };
		red.encounter.endConditions = room.gameObject.AddComponent<RedBossConditions>();
		return red;
	}

	// The whale in the pool, with the clips of its closed and open mouth, and its room event.
	BlueBossEvent BlueFight(out BlueBossBC whale) {
		whale = scene.EnemyPrefab<BlueBossBC>("BlueBoss", 60, "intro", "attackFish", "mouthOpen", "suckUp", "mouthClose", "attackParalyze");
		foreach (string clip in new[] { "idle_battle_mouthOpen", "idle_hurt_mouthOpen", "hit_mouthOpen", "death_mouthOpen" }) {
			whale.animator.AddClip(clip, 4, clip.StartsWith("idle"));
		}
		return Event<BlueBossEvent>(whale);
	}

	[Fact]
	public void BlockedFishOpenTheWhalesMouthItsSuckUpClosesItAndItsDefeatGivesTheBlueLight() {
		Scene(Character.Steven, Character.Garnet);
		BlueBossBC whale;
		BlueBossEvent blue = BlueFight(out whale);
		whale.stats.baseHitPoints = 5;
		for (int i = 0; i < 3; i++) {
			whale.fishPositions.Add(WorldScene.Add<Transform>("fish" + i, whale.transform, new Vector3(-30f * i, 80f, 0f)));
		}
		BlueBossFishAttack fish = scene.Prefab<BlueBossFishAttack>("FishAttack");
		whale.abilities.Add(BattleScene.NewAbility("Fish", fish, TargetType.Enemy));
		Projectile("BlueBossFish", BlueBossProjectileType.Fish);
		Projectile("BlueBossWaterBall", BlueBossProjectileType.WaterBall);
		scene.Prefab<tk2dSpriteAnimator>("BlueBossSplash");
		EndEventProps(whale);
		Ability punch = Punch();
		blue.encounter.endEvent = room.gameObject.AddComponent<BlueBossEndEvent>();
		Enter();
		whale = (BlueBossBC)battle.enemies[0];
		float defense = whale.stats.defenseModifier;

		// Three launches at the boss's turn; each one blocked.
		scene.EndTurn();
		for (int i = 0; i < 3; i++) {
			Assert.True(BattleScene.TapTheStar());
		}
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 20f));
		// Only fish come back; water balls splash.
		Assert.NotEmpty(whale.fishList);
		for (int i = 0; i < whale.fishList.Count; i++) {
			Assert.Equal(BlueBossProjectileType.Fish, whale.fishList[i].type);
			Assert.Equal(whale.fishPositions[i].position, whale.fishList[i].transform.position);
		}
		Assert.Equal(BlueBossState.MouthOpen, whale.state);
		Assert.Equal(defense - whale.defenseBonus, whale.stats.defenseModifier);

		// Its next turn sucks the fish back up and closes the mouth.
		whale.abilities[0] = BattleScene.NewAbility("SuckUp", scene.Prefab<BlueBossSuckUp>("SuckUp"), TargetType.Self);
		Assert.True(scene.NextRound());
		Assert.Empty(whale.fishList);
		Assert.Equal(BlueBossState.MouthClosed, whale.state);
		Assert.Equal(defense, whale.stats.defenseModifier);

		// Its defeat: the cinematic plays its death, it goes back to the pool, and the event's end
		// gives the light.
		scene.Use(scene.Member(Character.Garnet), punch, whale);
		Assert.True(EngineHost.RunUntil(() => blue.isComplete, 30f));
		Assert.False(whale.gameObject.activeSelf);
		Assert.True(HasLight(CharacterColor.Blue));
	}

	[Fact]
	public void TheGreenBossBattleEndsOnlyWithTheBossAndAFlawlessWinUnlocksTheAchievement() {
		Scene(Character.Steven, Character.Garnet);
		GreenBossBC boss = scene.EnemyPrefab<GreenBossBC>("GreenBoss", 90, "intro", "attack");
		boss.characterName = "Green Boss";
		boss.stats.baseHitPoints = 5;
		GreenGemBC gem = scene.EnemyPrefab<GreenGemBC>("GreenGem", 6);
		gem.stats.baseHitPoints = 5;
		scene.Prefab<GreenGemDeath>("GreenGemDeath").anim.Build(6, 30f);
		EndEventProps(boss);
		Ability punch = Punch();
		GreenBossEvent green = Event<GreenBossEvent>(boss);
		green.gemDefinitions.Add(Marker(gem, 120f));
		green.gemDefinitions.Add(Marker(gem, 200f));
		green.preBattleConversation = Talk();
		green.postBattleConversation = Talk();
		green.encounter.endConditions = room.gameObject.AddComponent<GreenBossConditions>();
		green.encounter.endEvent = room.gameObject.AddComponent<GreenBossEndEvent>();
		Enter(30f);
		Assert.Equal(3, battle.enemies.Count);
		boss = (GreenBossBC)battle.enemies[0];

		// A gem down is not the end.
		PlayerCharacter garnet = scene.Member(Character.Garnet);
		scene.Use(garnet, punch, battle.enemies[1]);
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f));
		Assert.Equal(2, battle.enemies.Count);
		Assert.True(scene.NextRound());

		// The boss down is, with a gem still standing; nobody fell, so the achievement unlocks.
		scene.Use(garnet, punch, boss);
		Assert.True(BattleScene.Talk(() => green.isComplete, 30f));
		Assert.Equal(BattleResult.Victory, battle.battleResult);
		Assert.Contains(SocialSystem.unlocked, id => id.EndsWith("_bossbeateruppers"));
		Assert.True(HasLight(CharacterColor.Green));
	}

	[Fact]
	public void TheGreenBossTeaseRaisesAGemAndLeavesThePartyToFightIt() {
		Scene(Character.Steven, Character.Garnet);
		GreenBossBC boss = scene.EnemyPrefab<GreenBossBC>("GreenBoss", 90, "intro", "attack");
		GreenGemBC gem = scene.EnemyPrefab<GreenGemBC>("GreenGem", 6);
		GreenBossTeaseEvent tease = Event<GreenBossTeaseEvent>(boss);
		tease.gemDefinition = Marker(gem, 120f);
		tease.preBattleConversation = Talk();
		scene.game.explorationMusic = AudioClip.Create("explore", 4410000, 1, 44100, false);
		Enter(30f);
		// The exploration music faded out for the boss.
		Assert.False(GFAudioManager.instance.IsPlaying("exploreMusic"));
		Assert.IsType<GreenGemBC>(Assert.Single(battle.enemies));
		// The boss ran off and went back to the pool.
		Assert.False(Assert.Single(room.GetComponentsInChildren<GreenBossBC>(true)).gameObject.activeSelf);
	}

	[Fact]
	public void TheIndigoBossRunsInForTheFightAndItsBodysFallEndsItWithTheCinematicTheLightAndTheAchievement() {
		Scene(Character.Steven, Character.Garnet);
		Ability punch = Punch();
		BattleCharacterMulti rig;
		IndigoBossEvent indigo = IndigoFight(out rig);
		Enter(30f);
		rig = Assert.Single(room.GetComponentsInChildren<BattleCharacterMulti>());
		Assert.Equal(rig.battleCharacters, battle.enemies);
		Assert.False(Assert.Single(room.GetComponentsInChildren<BattleCharacter>(true), c => c.name == "IndigoScorpion").gameObject.activeSelf);

		// The body falls with its tails standing: the battle is won, and the cinematic freezes the boss.
		IndigoBossBody body = (IndigoBossBody)battle.enemies[0];
		scene.Use(scene.Member(Character.Garnet), punch, body);
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.Victory, 10f));
		EngineHost.Run(0.5f);
		foreach (IndigoBossTailGem tail in new[] { body.tail1, body.tail2, body.tail3 }) {
			Assert.False(tail.animator.currentAnim.isPlaying || tail.tailAnimator.currentAnim.isPlaying);
		}
		Assert.False(body.animator.currentAnim.isPlaying);
		// The boss's particles flow into the prism over Steven.
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<ParticleAttractor>() != null, 6f));
		Assert.Equal("item_prism", Object.FindObjectOfType<ParticleAttractor>().GetComponent<tk2dSprite>().spriteName);

		Assert.True(EngineHost.RunUntil(() => indigo.isComplete, 20f));
		Assert.True(HasLight(CharacterColor.Indigo));
		Assert.Contains(SocialSystem.unlocked, id => id.EndsWith("_onedownabunchtogo"));
		Assert.False(rig.gameObject.activeSelf);
	}

	[Fact]
	public void AnIndigoTailChargesThenBeamsAndAFallenTailGrowsBackWhenItsTurnsRunOut() {
		Scene(Character.Steven, Character.Garnet);
		Ability punch = Punch();
		BattleCharacterMulti rig;
		IndigoFight(out rig);
		IndigoBossBody body = (IndigoBossBody)rig.battleCharacters[0];
		body.abilities.Add(BattleScene.NewAbility("GrowBack", scene.Prefab<IndigoBossGrowBack>("GrowBack"), TargetType.Self));
		body.tail1.abilities.Add(BattleScene.NewAbility("Charge", scene.Prefab<IndigoBossCharge>("Charge"), TargetType.Self));
		body.tail2.stats.baseHitPoints = 5;
		body.tail2.fallenTurns = 1;
		scene.Prefab<Animator>("IndigoBoss_Charge_FX").gameObject.AddComponent<LinkPosition>();
		IndigoBossChargeAttack beam = scene.Prefab<IndigoBossChargeAttack>("Beam");
		beam.hitFrame = 20;
		Enter(30f);
		body = (IndigoBossBody)battle.enemies[0];

		scene.Use(scene.Member(Character.Garnet), punch, body.tail2);
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f));
		Assert.True(body.tail2.stats.isDead);
		Assert.Equal(1, body.tail2.fallCounter);
		Assert.Equal(2, body.tailCount);

		// The boss's turn: its count runs out, so the tail grows back and rejoins; another tail charges.
		Assert.True(scene.NextRound());
		Assert.Equal(3, body.tailCount);
		Assert.Contains(body.tail2, battle.enemies);
		Assert.Equal(IndigoBossTailState.Charging, body.tail1.state);

		// Charged, it fires its beam at a member: no block, full damage.
		body.tail1.abilities[0] = BattleScene.NewAbility("Beam", beam, TargetType.Enemy);
		Assert.True(scene.NextRound());
		Assert.Equal(IndigoBossTailState.Idle, body.tail1.state);
		Assert.Contains(battle.players, p => p.stats.hitPoints < 30);
	}

	[Fact]
	public void TheOrangeBossStompsInForTheFightAndItsDefeatGivesTheOrangeLight() {
		Scene(Character.Steven, Character.Garnet);
		Ability punch = Punch();
		BattleCharacter boss;
		OrangeBossEvent orange = OrangeFight(out boss);
		WorldScene.Wake(scene.game);
		// The stomp near the intro's end leaves its shake dying away.
		Assert.True(EngineHost.RunUntil(() => GameCamera.instance.screenShaker.intensityDecay == orange.stompShakeDecay, 20f));
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f));
		boss = Assert.Single(battle.enemies);
		Assert.Equal("OrangeBoss", boss.name);

		scene.Use(scene.Member(Character.Garnet), punch, boss);
		Assert.True(EngineHost.RunUntil(() => orange.isComplete, 20f));
		Assert.True(HasLight(CharacterColor.Orange));
	}

	[Fact]
	public void TheOrangeBeamLeavesTheBossMouthAndHitsInFullWithNoStarToBlock() {
		Scene(Character.Steven, Character.Garnet);
		BattleCharacter boss;
		OrangeFight(out boss);
		boss.abilities.Add(BattleScene.NewAbility("Beam", scene.Prefab<OrangeBossBeamAttack>("Beam"), TargetType.Enemy));
		scene.Prefab<AEAnimationTk2dNew>("OrangeBossBeamHead").Build(30, 30f);
		Enter(30f);
		boss = battle.enemies[0];
		// The beam head the pool will hand out.
		AEAnimationTk2dNew head = scene.pool.GetObjectByComponent<AEAnimationTk2dNew>("OrangeBossBeamHead");
		ObjectPool.PoolObject2(head.gameObject);

		scene.EndTurn();
		Assert.True(EngineHost.RunUntil(() => head.gameObject.activeSelf, 5f));
		Assert.Equal(boss.transform.position + new Vector3(-85f, 57.5f, 0f), head.transform.position);
		Assert.False(BattleScene.TapTheStar());
		Assert.Equal(BattleState.SelectingAction, battle.stateType);
		BattleCharacter hit = Assert.Single(battle.players, p => p.stats.hitPoints < 30);
		Assert.InRange(30 - hit.stats.hitPoints, 9, 11);
	}

	[Fact]
	public void EachMeteorHitsItsTargetAndOnlyAnUnblockedOneLowersDefense() {
		Scene(Character.Steven, Character.Garnet);
		BattleCharacter boss;
		OrangeFight(out boss);
		boss.abilities.Add(BattleScene.NewAbility("Meteors", scene.Prefab<OrangeBossMeteorAttack>("Meteors"), TargetType.Enemy, 0, TargetCount.All));
		OrangeBossMeteor meteor = scene.Prefab<OrangeBossMeteor>("OrangeBossMeteor");
		meteor.startDistance = 300f;
		Object.DestroyImmediate(meteor.character.gameObject);
		scene.Prefab<Transform>("OrangeTurtleProjectileFX");
		Enter(30f);

		// Steven, the first target, blocks his meteor; Garnet takes hers.
		scene.EndTurn();
		Assert.True(BattleScene.TapTheStar());
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 20f));
		Assert.InRange(30 - battle.players[0].stats.hitPoints, 5, 6);
		Assert.Equal(1f, battle.players[0].stats.defenseModifier);
		Assert.InRange(30 - battle.players[1].stats.hitPoints, 9, 11);
		Assert.Equal(0.5f, battle.players[1].stats.defenseModifier);
	}

	[Fact]
	public void AfterTheOrangeBossAMeteorThenHealsThenTheTaughtAlexandriteFusionFinishIt() {
		Scene(Character.Steven, Character.Garnet);
		Ability punch = Punch();
		BattleCharacter boss;
		OrangeBossEvent orange = OrangeFight(out boss);
		OrangeBossEndEvent end = room.gameObject.AddComponent<OrangeBossEndEvent>();
		orange.encounter.endEvent = end;
		end.part1 = end.part2 = end.part3 = Talk();
		EndEventProps(boss);
		scene.Member(Character.Steven).GetComponent<BattleCharacter>().animator.AddClip("heal", 24);
		Object.DestroyImmediate(scene.Prefab<OrangeBossMeteor>("OrangeBossMeteor").character.gameObject);
		scene.Prefab<Transform>("OrangeTurtleProjectileFX");
		// The fusion Garnet learns on the spot.
		Ability fusion = BattleScene.NewAbility("Alexandrite Fusion", scene.Prefab<ActionEffect>("Fusion"), TargetType.Enemy, 9);
		CharacterLevel.Table table = scene.Member(Character.Garnet).GetComponent<CharacterLevel>().levelTable;
		table.miscRewardNames.Add("alexandrite");
		table.miscRewards.Add(new LevelUpReward(7) { type = LevelUpRewardType.Ability, ability = fusion });
		Enter(30f);
		BattleCharacter garnet = battle.players[1];
		garnet.AddStatusEffect(typeof(Poison), 3);
		List<StatusEffect> cured = new List<StatusEffect>();
		garnet.StatusEffectRemoved += cured.Add;

		// The boss falls; a meteor leaves Garnet at 1 hit point and cured.
		scene.Use(scene.Member(Character.Garnet), punch, battle.enemies[0]);
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<DialogueTree>() != null, 30f));
		Assert.Equal(1, garnet.stats.hitPoints);
		Assert.IsType<Poison>(Assert.Single(cured));
		// Steven heals half, then all.
		Assert.True(BattleScene.Talk(() => garnet.stats.hitPoints > 1, 10f));
		Assert.Equal(16, garnet.stats.hitPoints);
		Assert.True(BattleScene.Talk(() => garnet.stats.hitPoints == 30, 10f));

		// The fusion is learnt and taught: a tap on a gem, then on the fusion, free of stars.
		Assert.True(BattleScene.Talk(() => Object.FindObjectOfType<TargetCursor>() != null, 10f));
		Assert.Contains(fusion, garnet.abilities);
		Assert.True(ActionSelector.ignoreStarCost);
		garnet.uiItem.SimulateClick();
		PlayerActionSelector.GetActionButtonByName("Alexandrite Fusion").uiItem.SimulateClick();
		Assert.True(EngineHost.RunUntil(() => orange.isComplete, 30f));
		Assert.False(boss.gameObject.activeSelf);
		Assert.False(ActionSelector.ignoreStarCost);
		Assert.True(PlayerActionSelector.canDeselect);
		Assert.True(BattleHelper.showDamagePoints);
		Assert.Equal(0, battle.actionUseCounts[fusion]);
	}

	[Fact]
	public void TheRedBossBurstsInForTheFightAndAHitStopsAtThePhaseFloorInvincible() {
		Scene(Character.Steven, Character.Garnet);
		Ability punch = Punch();
		RedBossBC boss;
		RedFight(out boss);
		Enter(40f);
		boss = (RedBossBC)Assert.Single(battle.enemies);
		// The party ran into formation away from the boss's side.
		Assert.Equal(room.transform.position + new Vector3(-180f, -45f, 0f), battle.players[0].transform.position);

		scene.Use(scene.Member(Character.Garnet), punch, boss);
		Assert.True(EngineHost.RunUntil(() => boss.properties.isInvincible, 10f));
		Assert.Equal(12, boss.stats.hitPoints);
	}

	[Fact]
	public void BelowTheFloorTheRedBossQuizzesAWrongAnswerPassesTheTurnAndARightOneEndsThePhase() {
		Scene(Character.Steven, Character.Garnet);
		Ability punch = Punch();
		RedBossBC boss;
		RedFight(out boss);
		Enter(40f);
		boss = (RedBossBC)battle.enemies[0];
		boss.AddStatusEffect(typeof(Poison), 3);
		List<StatusEffect> cured = new List<StatusEffect>();
		boss.StatusEffectRemoved += cured.Add;

		// Back at the player's turn, the boss turns yellow, drops its debuffs and asks; the wrong
		// answer hands the turn over with the boss still invincible.
		scene.Use(scene.Member(Character.Garnet), punch, boss);
		Assert.True(BattleScene.Talk(() => battle.stateType == BattleState.WaitingForEnemyTurn, 20f, 1));
		Assert.Equal(CharacterColor.Yellow, boss.color);
		Assert.IsType<Poison>(Assert.Single(cured));
		Assert.True(boss.properties.isInvincible);

		// It asks again as the player's next turn ends; the right answer hits it out of invincibility.
		// The round starts with Garnet free to act again.
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 20f));
		Assert.False(scene.Member(Character.Garnet).usedThisRound);
		scene.EndTurn();
		Assert.True(BattleScene.Talk(() => !boss.properties.isInvincible, 20f));
		Assert.NotEqual(CharacterColor.Yellow, boss.color);
		// The next phase holds at its own floor.
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 20f));
		scene.Use(scene.Member(Character.Garnet), punch, boss);
		Assert.True(EngineHost.RunUntil(() => boss.properties.isInvincible, 10f));
		Assert.Equal(6, boss.stats.hitPoints);
	}

	[Fact]
	public void TheRedBossShiftsToAnotherColourAndSpawnsAScorpionAtItsSide() {
		Scene(Character.Steven, Character.Garnet);
		RedBossBC boss;
		RedFight(out boss);
		boss.animator.AddClip("attack_indigo_enemy", 50);
		boss.minionPositions.Add(WorldScene.Add<Transform>("minion", boss.transform, new Vector3(-60f, -20f, 0f)));
		boss.abilities.Add(BattleScene.NewAbility("Shift", scene.Prefab<RedBossColorShift>("Shift"), TargetType.Self));
		scene.EnemyPrefab<BattleCharacter>("RedScorpion", 6);
		Enter(40f);
		boss = (RedBossBC)battle.enemies[0];
		CharacterColor before = boss.color;

		Assert.True(scene.NextRound());
		Assert.NotEqual(before, boss.color);

		boss.abilities[0] = BattleScene.NewAbility("Spawn", scene.Prefab<RedBossIndigoSpawnMinion>("Spawn"), TargetType.Self);
		Assert.True(scene.NextRound());
		Assert.Equal(2, battle.enemies.Count);
		Assert.Equal("RedScorpion", battle.enemies[1].name);
		Assert.Equal(boss.minionPositions[0].position, battle.enemies[1].transform.position);
		Assert.Equal(1, boss.numMinions);
	}

	[Fact]
	public void RightAnswersThroughTheLastPhaseWinTheRedFightAndItsEndingFinishesTheLevel() {
		Scene(Character.Steven, Character.Garnet);
		Ability punch = Punch();
		RedBossBC boss;
		RedBossEvent red = RedFight(out boss);
		RedBossEndEvent end = room.gameObject.AddComponent<RedBossEndEvent>();
		end.unlockLevels = new List<string> { "Levels/Next" };
		red.encounter.endEvent = end;
		Level level = ScriptableObject.CreateInstance<Level>();
		level.scenePath = "Levels/Red";
		PlayerGameState.instance.SetActiveLevel(level);
		TitleScreenController.addRedLight = false;
		EngineHost.RegisterScene(1, "Title", () => { });
		Enter(40f);
		boss = (RedBossBC)battle.enemies[0];

		// Each phase: a hit to its floor, then the quiz answered right; the last asks three times.
		for (int phase = 0; phase < 3; phase++) {
			scene.Use(scene.Member(Character.Garnet), punch, boss);
			Assert.True(BattleScene.Talk(() => boss.color == CharacterColor.Yellow, 20f));
			if (phase < 2) {
				Assert.True(BattleScene.Talk(() => !boss.properties.isInvincible && Object.FindObjectOfType<DialogueTree>() == null, 20f));
				Assert.True(scene.NextRound());
			}
		}
		Assert.True(BattleScene.Talk(() => red.done, 30f));
		Assert.Equal(BattleState.Victory, battle.stateType);

		// The ending: the boss dies in a white fade, the outro plays, and the title follows with the
		// level finished and the next unlocked.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 1, 30f));
		Assert.True(PlayerGameState.instance.data.levels["Levels/Red"].isComplete);
		Assert.Contains("Levels/Next", PlayerGameState.instance.data.unlockedLevels);
		Assert.True(TitleScreenController.addRedLight);
		Assert.True(PauseManager.instance.isEnabled);
	}

	[Fact]
	public void TheWhalesShockHitsDoubleAndParalyzesOnlyWhenNotBlocked() {
		Scene(Character.Garnet);
		BlueBossBC whale;
		BlueFight(out whale);
		whale.abilities.Add(BattleScene.NewAbility("Shock", scene.Prefab<BlueBossParalyze>("Shock"), TargetType.Enemy));
		scene.Prefab<AEAnimationTk2dNew>("BlueBossElectricProjectile").Build(60, 30f);
		BattleCharacter garnet = scene.Member(Character.Garnet).GetComponent<BattleCharacter>();
		garnet.stats.baseHitPoints = 60;
		Enter();

		scene.EndTurn();
		Assert.True(BattleScene.TapTheStar());
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 20f));
		Assert.InRange(60 - garnet.stats.hitPoints, 9, 11);
		Assert.False(garnet.properties.isParalyzed);
		Assert.True(scene.NextRound());
		Assert.InRange(60 - garnet.stats.hitPoints, 27, 33);
		Assert.True(garnet.properties.isParalyzed);
	}
}

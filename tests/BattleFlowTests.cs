using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The battle flow (issue 6): the party enters a room whose encounter starts the battle; actions
// and enemy turns play their effects from the pool, and the battle ends in victory, loss or escape.
// Garnet fights alone (baseAttack 10, no defense) against a scorpion whose attack opens a block window.
public class BattleFlowTests {
	GameController game;
	BattleController battle;
	EncounterEvent encounterEvent;
	PlayerCharacter garnet;
	BattleCharacter scorpion;
	Ability attack;
	Ability escape;

	static void Set(object o, string field, object value) {
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
	}

	static GameObject Inactive(string name) {
		GameObject g = new GameObject(name);
		g.SetActive(false);
		return g;
	}

	static T Child<T>(GameObject parent, string name) where T : Component {
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		return typeof(T) == typeof(Transform) ? (T)(Component)g.transform : g.AddComponent<T>();
	}

	static T Prefab<T>(ObjectPool pool, string name, int depth = 2) where T : Component {
		T c = Inactive(name).AddComponent<T>();
		Placeholder.Fill(c, depth);
		pool.objectPrefabs.Add(c.gameObject);
		return c;
	}

	static BattleCharacter Fighter(string name, int hitPoints, params string[] clips) {
		GameObject g = Inactive(name);
		g.AddComponent<DirectionControls>();
		g.AddComponent<MovementControls>();
		CharacterLevel level = g.AddComponent<CharacterLevel>();
		level.levelTable.xpToNextLevel.Add(100);
		BattleCharacter bc = g.AddComponent<BattleCharacter>();
		GameObject animator = new GameObject("animator");
		animator.transform.SetParent(g.transform, false);
		bc.animator = animator.AddComponent<AEAnimationControllerTk2dNew>();
		Placeholder.Fill(bc.animator, 1);
		Placeholder.Fill(bc, 2);
		bc.characterName = name;
		bc.stats.baseHitPoints = hitPoints;
		bc.stats.baseAttack = 10;
		foreach (string clip in new[] { "idle", "idle_battle", "idle_hurt", "hit", "activate", "death", "run_side", "jump" }) {
			bc.animator.AddClip(clip, 4, clip.StartsWith("idle"));
		}
		foreach (string clip in clips) {
			bc.animator.AddClip(clip, 6);
		}
		return bc;
	}

	static Ability NewAbility(string name, ActionEffect effect, TargetType targetType) {
		Ability a = ScriptableObject.CreateInstance<Ability>();
		a.name = name;
		Set(a, "_effect", effect);
		Set(a, "_targetType", targetType);
		Set(a, "_canUseInBattle", true);
		return a;
	}

	// Builds the scene and enters the room: the encounter starts the battle, which waits for the
	// player's first action.
	void Enter(int garnetHitPoints = 30, int scorpionHitPoints = 30, bool scorpionAttacks = true) {
		EngineHost.Reset(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "battle-tests"));
		ActionEffect.noTapAttemptsDefense = ActionEffect.noTapAttemptsOffense = 0;
		if (GameSettings.instance == null) {
			ScriptableObject.CreateInstance<GameSettings>();
		}
		ObjectPool pool = Placeholder.Create<ObjectPool>("ObjectPool");
		foreach (string banner in new[] { "AttackText", "DefendText", "BattleText" }) {
			Prefab<AEAnimationTk2dNew>(pool, banner).Build(10, 30f);
		}
		foreach (string numbers in new[] { "Hit_Numbers_Pink", "Hit_Numbers_Orange", "Hit_Numbers_Green" }) {
			GameObject g = Inactive(numbers);
			new GameObject("text").AddComponent<tk2dTextMesh>().transform.SetParent(g.transform, false);
			pool.objectPrefabs.Add(g);
		}
		Prefab<tk2dTextMesh>(pool, "GUILabel");
		Prefab<TargetCursor>(pool, "TargetCursor");
		Prefab<TapStar>(pool, "Gui_Star_Tap");
		Prefab<BattleMessage>(pool, "BattleMessage");

		AmethystBasicAttack combo = Prefab<AmethystBasicAttack>(pool, "Combo");
		combo.initialAttack = new TimedAttack { animationName = "attack1", hitFrame = 2, bonusTime = 0.5f, damageModifier = 1f };
		combo.finalAttack = new TimedAttack { animationName = "attack2", hitFrame = 2, bonusTime = 0.5f, damageModifier = 1f };
		combo.maxAttacks = 2;
		attack = NewAbility("Whip", combo, TargetType.Enemy);
		Set(attack, "_starCost", 1);
		escape = NewAbility("Escape", Prefab<ActionEffect>(pool, "EscapeEffect"), TargetType.Self);
		IndigoScorpionBasicAttack sting = Prefab<IndigoScorpionBasicAttack>(pool, "Sting");
		sting.hitFrame = 4;

		GameObject gui = Inactive("GUICamera");
		GUICamera guiCamera = gui.AddComponent<GUICamera>();
		guiCamera.anchorUpperCenter = Child<Transform>(gui, "anchorUpperCenter");
		guiCamera.anchorMiddleCenter = Child<Transform>(gui, "anchorMiddleCenter");
		guiCamera.anchorLowerCenter = Child<Transform>(gui, "anchorLowerCenter");
		guiCamera.battleGUI = Child<BattleGUI>(gui, "battleGUI");
		Placeholder.Fill(guiCamera.battleGUI, 2);
		guiCamera.gameOverScreen = Child<PauseScreen>(gui, "gameOverScreen");
		guiCamera.gameOverScreen.gameObject.SetActive(false);
		guiCamera.battleGUI.stevenGUI.starCountText.text = "0";
		gui.SetActive(true);
		GameObject cam = Inactive("GameCamera");
		cam.AddComponent<Camera>();
		cam.AddComponent<tk2dCamera>();
		cam.AddComponent<Shaker>();
		Placeholder.Fill(cam.AddComponent<GameCamera>(), 3);
		cam.SetActive(true);

		garnet = Fighter("Garnet", garnetHitPoints, "attack1", "attack2").gameObject.AddComponent<PlayerCharacter>();
		garnet.character = Character.Garnet;
		scorpion = Fighter("Scorpion", scorpionHitPoints, "attack");
		scorpion.xpReward = 30;
		if (scorpionAttacks) {
			scorpion.abilities.Add(NewAbility("Sting", sting, TargetType.Enemy));
		}
		scorpion.transform.position = new Vector3(150, 0, 0);

		GameObject level = Inactive("Level");
		game = level.AddComponent<GameController>();
		battle = level.AddComponent<BattleController>();
		Placeholder.Fill(battle, 1);
		game.battleController = battle;
		game.party.Add(garnet);
		game.roomMap = new GameObject("RoomMap").AddComponent<RoomMap>();
		Room room = Inactive("Room").AddComponent<Room>();
		room.roomMap = game.roomMap;
		game.roomMap.startRoom = room;
		encounterEvent = room.gameObject.AddComponent<EncounterEvent>();
		encounterEvent.encounter = new Encounter { playBattleMusic = false, playBattleStartSound = false, drawWeaponVOSounds = new List<string>() };
		encounterEvent.encounter.battleChars.Add(scorpion);
		room.onEnterRoomEvents.Add(encounterEvent);
		garnet.gameObject.SetActive(true);
		scorpion.gameObject.SetActive(true);
		level.SetActive(true);
		room.gameObject.SetActive(true);
		Assert.True(EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f));
	}

	// What SelectingActionState does with the ring's choice, then a tap on the scorpion.
	void Use(Ability ability) {
		battle.ChangeState(BattleState.SelectingTargets, garnet, ability);
		if (ability.targetType == TargetType.Enemy) {
			scorpion.uiItem.SimulateDown();
		}
	}

	void EndTurn() {
		GUICamera.instance.battleGUI.endTurnButton.uiItem.SimulateClick();
	}

	// Taps once the effect's tap star shows.
	static void TapTheStar() {
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<TapStar>() != null && Object.FindObjectOfType<TapStar>().animator.enabled, 10f));
		EngineHost.SetMouse(Vector3.zero, true);
		EngineHost.Frame();
		EngineHost.SetMouse(Vector3.zero, false);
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

using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A level ready for battle (WorldScene's level, still asleep): the pool holds the standard prefabs
// (Stock), the game's data assets are loaded, and the action ring waits for taps on the party. An
// encounter put in a room starts its battle when the party enters that room.
public class BattleScene {
	public readonly GameController game;
	public readonly BattleController battle;
	public readonly ObjectPool pool;
	public readonly ActionSelector ring;

	static List<GameObject> _stock;

	public BattleScene(int roomCount, params Character[] party) {
		if (GameSettings.instance == null) {
			Resources.Load<GameSettings>("GameSettings");
		}
		ActionEffect.noTapAttemptsDefense = ActionEffect.noTapAttemptsOffense = 0;
		BattleHelper.useCriticalDamage = true;
		game = WorldScene.Level(roomCount, party);
		battle = game.battleController;
		pool = game.transform.parent.GetComponentInChildren<ObjectPool>(true);
		// The battle HUD's panel for each member after the leader.
		BattleGUI hud = game.transform.parent.GetComponentInChildren<GUICamera>(true).battleGUI;
		for (int i = 1; i < party.Length; i++) {
			GemGUI panel = WorldScene.Add<GemGUI>("GemGUI" + i, hud.transform, Vector3.zero);
			Placeholder.Fill(panel, 3);
			hud.gemGUIs.Add(panel);
		}
		pool.objectPrefabs.AddRange(Stock());
		if (ItemDatabase.instance == null) {
			Resources.Load<ItemDatabase>("ItemDatabase");
		}
		Transform selector = WorldScene.Add<PlayerActionSelector>("PlayerActionSelector", game.transform.parent, Vector3.zero).transform;
		ring = WorldScene.Add<ActionSelector>("ring", selector, Vector3.zero);
		ring.descriptionPrefab = new GameObject("bubble");
		ring.descriptionPrefab.SetActive(false);
		Placeholder.Fill(ring.descriptionPrefab.AddComponent<ActionDescriptionBubble>(), 2);
		Placeholder.Fill(ring, 2);
		ring.star.gameObject.AddComponent<LinkToSortableTk2d>();
		ring.selectionConeLink.sortable = null;
		selector.GetComponent<PlayerActionSelector>().actionSelector = ring;
	}

	public PlayerCharacter Member(Character who) {
		return game.party.Find(p => p.character == who);
	}

	// A prefab in the pool, its serialized references filled; it takes the place of a standard one of that name.
	public T Prefab<T>(string name, int depth = 2) where T : Component {
		T c = Make<T>(name, depth);
		pool.objectPrefabs.RemoveAll(p => p.name == name);
		pool.objectPrefabs.Add(c.gameObject);
		return c;
	}

	// A prefab (kept over scene loads), registered under its name for the assets that refer to it.
	static T Make<T>(string name, int depth = 2) where T : Component {
		GameObject g = new GameObject(name);
		g.SetActive(false);
		Object.DontDestroyOnLoad(g);
		T c = typeof(T) == typeof(Transform) ? (T)(Component)g.transform : g.AddComponent<T>();
		Placeholder.Fill(c, depth);
		EngineHost.RegisterAsset(g);
		return c;
	}

	// The standard prefabs, made once for the engine's world: banners (English and localised), hit numbers, labels, cursors,
	// the tap star, the projectile target and the tutorial hand, messages, Steven's question mark,
	// loot drops and their names, the terms popup and its pages, the gem death and health
	// panel, the ring's buttons, the item and status sprites, the effects of the party's and the
	// scorpion's abilities (Resources/Abilities) and of the items (ItemDatabase), the dialogue box
	// and the level-up menu.
	public static List<GameObject> Stock() {
		if (_stock != null && _stock[0]) {
			return _stock;
		}
		List<Component> made = new List<Component>();
		foreach (string banner in new[] { "AttackText", "DefendText", "BattleText", "AttackText_Localized", "DefendText_Localized", "BattleText_Localized" }) {
			AEAnimationTk2dNew text = Make<AEAnimationTk2dNew>(banner);
			text.Build(10, 30f);
			made.Add(text);
		}
		foreach (string numbers in new[] { "Hit_Numbers_Pink", "Hit_Numbers_Orange", "Hit_Numbers_Green" }) {
			made.Add(WorldScene.Add<tk2dTextMesh>("text", Make<Transform>(numbers), Vector3.zero).transform.parent);
		}
		made.Add(Make<tk2dTextMesh>("GUILabel"));
		made.Add(Make<TargetCursor>("TargetCursor"));
		TapStar star = Make<TapStar>("Gui_Star_Tap");
		star.particlePrefab = Make<ParticleSystem>("Star_Particles").gameObject;
		made.Add(star);
		made.Add(star.particlePrefab.transform);
		// A message goes back to the pool when its own SelfDestruct's time is up.
		SelfDestruct life = Make<SelfDestruct>("BattleMessage", 0);
		life.destructType = SelfDestructType.Pool;
		BattleMessage message = life.gameObject.AddComponent<BattleMessage>();
		Placeholder.Fill(message, 2);
		made.Add(message);
		made.Add(Make<Transform>("Steven_QuestionMark"));
		made.Add(Make<LootDrop>("ItemDrop"));
		made.Add(Make<ItemDropDescription>("ItemDrop_Description"));
		made.Add(Make<ToUPPPopup>("ToU_PP_Popup"));
		made.Add(Make<ToUPPText>("ToU_PP_Text"));
		made.Add(Make<GemDeath>("Gem_Death"));
		made.Add(Make<GemGUI>("GemGUI", 3));
		made.Add(Make<ActionButton>("ActionButton"));
		made.Add(Make<tk2dSprite>("GameSpriteSprite").gameObject.AddComponent<tk2dTintAdapter>());
		made.Add(Make<ProjectileTarget>("Projectile_Target"));
		made.Add(Make<TutorialHand>("TutorialHand"));
		made.Add(Make<tk2dSprite>("GUISprite"));
		made.Add(Make<StatusIconSprite>("StatusIconSprite"));
		TreasureChestItem chestItem = Make<TreasureChestItem>("TreasureChest_Item");
		chestItem.itemSprite.gameObject.AddComponent<Animator>();
		chestItem.itemSprite.gameObject.AddComponent<tk2dAnimationAdapter>();
		made.Add(chestItem);

		GarnetBasicAttack punch = Make<GarnetBasicAttack>("Garnet_Punch");
		punch.initialAttack = new GarnetBasicAttack.TimedAttack { animationName = "attack1", bonusTime = 0.5f, damageModifier = 1f };
		punch.finalAttack = new GarnetBasicAttack.TimedAttack { animationName = "attack2", bonusTime = 0.5f, damageModifier = 1f };
		punch.maxAttacks = 2;
		AmethystBasicAttack whip = Make<AmethystBasicAttack>("Amethyst_Whip");
		PearlBasicAttack spear = Make<PearlBasicAttack>("Pearl_Spear");
		whip.initialAttack = spear.initialAttack = new GarnetBasicAttack.TimedAttack { animationName = "attack1", bonusTime = 0.5f, damageModifier = 1f };
		whip.finalAttack = spear.finalAttack = new GarnetBasicAttack.TimedAttack { animationName = "attack2", bonusTime = 0.5f, damageModifier = 1f };
		whip.maxAttacks = spear.maxAttacks = 2;
		made.AddRange(new Component[] { punch, whip, spear, Make<StevenUkuleleStrong>("Steven_Ukulele") });
		punch.gameObject.AddComponent<ActionEffectCamera>();
		spear.gameObject.AddComponent<ActionEffectCamera>();
		IndigoScorpionBasicAttack sting = Make<IndigoScorpionBasicAttack>("Scorpion_Sting");
		sting.hitFrame = 24;
		made.Add(sting);

		made.Add(Make<HealPotionEffect>("Item_HealPotion"));
		made.Add(Make<CureItemEffect>("Item_Cure"));
		made.Add(Make<ReviveGemItemEffect>("Item_ReviveGem"));
		made.Add(Make<StarPointItemEffect>("Item_StarPoint"));
		made.Add(Make<StarFruitActionEffect>("Item_StarFruit"));
		made.Add(Make<StarPointDiscountEffect>("Item_Discount"));
		made.Add(Make<XPRewardItemEffect>("Item_XPReward"));
		AddStatusEffectItemEffect status = Make<AddStatusEffectItemEffect>("Item_AttackUp");
		status.statusEffectType = "AttackUp";
		status.numTurns = 2;
		made.Add(status);
		made.Add(Make<BagelSandwichItemEffect>("Item_BagelSandwich"));
		made.Add(Make<TogetherBreakfast>("Item_TogetherBreakfast"));
		made.Add(Make<PuzzleGemEffect>("Item_PuzzleGem"));
		// The dialogue box of cut scenes, with four answer buttons.
		DialogueTree box = Make<DialogueTree>("DialogueTree");
		for (int i = 0; i < 4; i++) {
			tk2dUIItem choice = WorldScene.Add<tk2dUIItem>("choice" + i, box.transform, Vector3.zero);
			WorldScene.Add<tk2dTextMesh>("text", choice.transform, Vector3.zero);
			box.choiceButtons.Add(choice);
		}
		made.Add(box);
		// The level-up menu, with a reward button for each of up to three choices.
		LevelUpPopup levelUp = Make<LevelUpPopup>("LevelUp_Menu");
		for (int i = 0; i < 3; i++) {
			LevelUpRewardButton button = WorldScene.Add<LevelUpRewardButton>("reward" + i, levelUp.transform, Vector3.zero);
			button.animName = "pick";
			Placeholder.Fill(button, 2);
			levelUp.rewardButtons.Add(button);
		}
		made.Add(levelUp);
		return _stock = made.ConvertAll(c => c.gameObject);
	}

	// An enemy standing in the room, 150 units east of its centre and then further apart.
	public BattleCharacter Enemy(Room room, string name, params string[] clips) {
		return Enemy<BattleCharacter>(room, name, clips);
	}

	public T Enemy<T>(Room room, string name, params string[] clips) where T : BattleCharacter {
		Vector3 at = room.transform.position + new Vector3(150f + 60f * room.GetComponentsInChildren<BattleCharacter>(true).Length, 0f, 0f);
		return WorldScene.Fighter<T>(name, room.transform, at, clips);
	}

	// An enemy's prefab in the pool (asleep), with its health bar and blank clips of the given frames.
	public T EnemyPrefab<T>(string name, int frames, params string[] clips) where T : BattleCharacter {
		Transform shelf = new GameObject("shelf").transform;
		shelf.gameObject.SetActive(false);
		T bc = WorldScene.Fighter<T>(name, shelf, Vector3.zero);
		Placeholder.Create<EnemyHealthBar>("HealthBar", bc.transform, 3);
		foreach (string clip in clips) {
			bc.animator.AddClip(clip, frames);
		}
		bc.gameObject.SetActive(false);
		bc.transform.parent = null;
		pool.objectPrefabs.Add(bc.gameObject);
		return bc;
	}

	// The room's encounter against the enemies.
	public EncounterEvent Encounter(Room room, params BattleCharacter[] enemies) {
		EncounterEvent e = room.gameObject.AddComponent<EncounterEvent>();
		e.encounter = NewEncounter(enemies);
		room.onEnterRoomEvents.Add(e);
		return e;
	}

	// An encounter against the enemies, without music or start sound.
	public static Encounter NewEncounter(params BattleCharacter[] enemies) {
		Encounter e = new Encounter { playBattleMusic = false, playBattleStartSound = false, drawWeaponVOSounds = new List<string>() };
		e.battleChars.AddRange(enemies);
		return e;
	}

	// Steven's line; with answers, then his question that offers them.
	public static Conversation NewConversation(string text, params string[] answers) {
		Conversation c = ScriptableObject.CreateInstance<Conversation>();
		c.lines.Add(new Conversation.Line { speaker = "STEVEN", text = text });
		if (answers.Length > 0) {
			c.lines.Add(new Conversation.Line { speaker = "STEVEN", text = "WHICH", choices = new List<string>(answers) });
		}
		return c;
	}

	public static Ability NewAbility(string name, ActionEffect effect, TargetType targetType, int starCost = 0, TargetCount targetCount = TargetCount.Single) {
		Ability a = ScriptableObject.CreateInstance<Ability>();
		a.name = name;
		Set(a, "_effect", effect);
		Set(a, "_targetType", targetType);
		Set(a, "_canUseInBattle", true);
		Set(a, "_starCost", starCost);
		Set(a, "_targetCount", targetCount);
		return a;
	}

	public static void Set(object o, string field, object value) {
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
	}

	// Wakes the level; with an encounter in the first room the battle starts and waits for the
	// player's first action. False if it doesn't come.
	public bool Enter() {
		WorldScene.Wake(game);
		return EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 10f);
	}

	// As the player does it: a tap on the caster opens the ring, a tap on the action's button (an
	// item's under the items button) chooses it, and taps on the targets aim it.
	public void Use(PlayerCharacter caster, IAction action, params BattleCharacter[] targets) {
		caster.battleChar.uiItem.SimulateClick();
		if (action is Item) {
			PlayerActionSelector.GetItemsButton().uiItem.SimulateClick();
			// The items fly in before they take taps, and an item's first tap shows its description.
			EngineHost.RunUntil(() => PlayerActionSelector.GetActionButtonByName(action.actionName) != null && PlayerActionSelector.GetActionButtonByName(action.actionName).uiItem.enabled, 2f);
			PlayerActionSelector.GetActionButtonByName(action.actionName).uiItem.SimulateClick();
		}
		PlayerActionSelector.GetActionButtonByName(action.actionName).uiItem.SimulateClick();
		foreach (BattleCharacter target in targets) {
			target.uiItem.SimulateDown();
		}
	}

	public void EndTurn() {
		GUICamera.instance.battleGUI.endTurnButton.uiItem.SimulateClick();
	}

	// Ends the turn; true once the enemies have acted and the next round waits for the player.
	public bool NextRound() {
		EndTurn();
		return EngineHost.RunUntil(() => battle.stateType == BattleState.WaitingForEnemyTurn, 5f)
			&& EngineHost.RunUntil(() => battle.stateType == BattleState.SelectingAction, 30f);
	}

	// Runs frames until done, tapping through the dialogue box on the way; a question gets the
	// answer of that index. False if done doesn't come.
	public static bool Talk(System.Func<bool> done, float maxSeconds, int answer = 0) {
		return EngineHost.RunUntil(() => {
			DialogueTree box = Object.FindObjectOfType<DialogueTree>();
			if (box != null && box.choiceButtons[answer].gameObject.activeSelf) {
				box.choiceButtons[answer].SimulateClick();
			} else if (box != null && box.tapArea.enabled) {
				box.tapArea.SimulateClick();
			}
			return done();
		}, maxSeconds);
	}

	// Taps once the effect's tap star shows its window (its animator has left the default state for
	// the star's clip); false if it doesn't.
	public static bool TapTheStar() {
		TapStar star = null;
		if (!EngineHost.RunUntil(() => (star = Object.FindObjectOfType<TapStar>()) != null && star.animator.enabled && !star.animator.GetCurrentAnimatorStateInfo(0).IsName(""), 10f)) {
			return false;
		}
		WorldScene.Press();
		return true;
	}
}

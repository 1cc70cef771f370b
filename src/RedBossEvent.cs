/*
 * Runs the red boss encounter: a long intro cutscene, a multi-phase battle, and the hooks that
 * move the battle between phases. Awake turns the fractional health thresholds into hit-point
 * values and builds one pair of battle-state handlers per phase. Prepare places the pooled boss
 * and subscribes to its damage events. Enter plays the cutscene, dialogue and transformation, then
 * starts the battle with the current phase's states. HandleDamageDealt holds the boss's hit points
 * at the active phase's threshold, and NextState advances battleStateIndex, which both the damage
 * clamp and the battle controller read.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;
using System.Collections;

[ExecuteInEditMode]
public class RedBossEvent : RoomEvent
{
    public EnemyDefinition bossDefinition;
    public Encounter encounter;

    public Conversation conversationPart1;
    public Conversation conversationPart2;
    public List<Conversation> battleConversations;
    public List<Conversation> postConversations;
    
    /// <summary>
    /// Fractions of the boss prefab's calculated hit points at which each phase ends. Awake reads
    /// at least three of them.
    /// </summary>
    public List<float> healthThresholds;
    private List<int> _healthThresholds;
    public AudioClip introSound;
    public AudioClip transformSound;
    public AudioClip bossMusic;

    public List<int> flashFrames;

    /// <summary>
    /// One dictionary per phase, mapping battle states to the handlers that replace the
    /// controller's defaults. battleStateIndex selects the active phase.
    /// </summary>
    private List<Dictionary<BattleState, IBattleState>> battleStates;
    private int battleStateIndex;

    private RedBossBC _redBoss;
    private StevenBC _steven;
    private List<PlayerCharacter> _players;
    private Shaker _cameraShaker;
    private bool _done;

    /// <summary>
    /// Set only in play mode by Awake, so instance returns the last event awakened while playing.
    /// </summary>
    private static RedBossEvent _instance;

    private void Awake()
    {
        // Because of ExecuteInEditMode, Awake also runs in the editor. Returning here keeps the
        // static instance and the phase lists from being built outside play mode.
        if (!Application.isPlaying)
            return;

        _instance = this;
        
        // Calculate the health thresholds...
        _healthThresholds = new List<int>();
        // Each threshold is rounded up. For example, with 200 calculated hit points and a fraction
        // of 0.25, the phase ends at 50 hit points.
        int count = healthThresholds.Count;
        for (int i = 0; i < count; ++i) {
            _healthThresholds.Add(Mathf.CeilToInt(bossDefinition.enemyPrefab.GetComponent<BattleCharacter>().stats.calculatedHitPoints * healthThresholds[i]));
        }

        // Build our list of battle states...
        battleStates = new List<Dictionary<BattleState, IBattleState>>() {
            new Dictionary<BattleState, IBattleState>() {
                { BattleState.WaitingForEnemyTurn, new RedBossWaitingForEnemyTurnState(
                    new List<Conversation>() {battleConversations[0]}, postConversations[0], _healthThresholds[0], new List<string>() {"item_5"}) },
                { BattleState.SelectingAction, new RedBossSelectingActionState(
                    new List<Conversation>() {battleConversations[0]}, postConversations[0], _healthThresholds[0], new List<string>() {"item_5"}) }
            },
            new Dictionary<BattleState, IBattleState>() {
                { BattleState.WaitingForEnemyTurn, new RedBossWaitingForEnemyTurnState(
                    new List<Conversation>() {battleConversations[1]}, postConversations[1], _healthThresholds[1], new List<string>() {"item_4"}) },
                { BattleState.SelectingAction, new RedBossSelectingActionState(
                    new List<Conversation>() {battleConversations[1]}, postConversations[1], _healthThresholds[1], new List<string>() {"item_4"}) }
            },
            new Dictionary<BattleState, IBattleState>() {
                { BattleState.WaitingForEnemyTurn, new RedBossWaitingForEnemyTurnState(
                    new List<Conversation>() {battleConversations[2], battleConversations[3], battleConversations[4]}, postConversations[2], _healthThresholds[2],
                    new List<string>() {"item_4", "item_7", "item_19"}, true) },
                { BattleState.SelectingAction, new RedBossSelectingActionState(
                    new List<Conversation>() {battleConversations[2], battleConversations[3], battleConversations[4]}, postConversations[2], _healthThresholds[2],
                    new List<string>() {"item_4", "item_7", "item_19"}, true) }
            }
        };
        // The three phases require at least five battleConversations, three postConversations and
        // three thresholds. The third phase gets three conversations, three item names and an
        // extra true flag, and both of its handlers receive them. Starting at phase 0 matches the
        // states that Enter passes to the battle controller.
        battleStateIndex = 0;
    }

    public override void Init(GameController gameController, Room room)
    {
        base.Init(gameController, room);
    
        _cameraShaker = GameCamera.instance.screenShaker;

        // Reset on each Init, so done reports only a Done call made since the event was set up.
        _done = false;
    }
    
    public override void Prepare()
    {
        // Dips the exploration music while the room is prepared; Enter later fades it out fully.
        GFAudioManager.instance.FadeTo("exploreMusic", 0.25f, 2f);

        _redBoss = ObjectPool.instance.GetObjectByComponent<RedBossBC>(bossDefinition.enemyPrefab.name);
        _redBoss.transform.parent = _room.transform;

        _redBoss.direction.direction = bossDefinition.direction;
        _redBoss.transform.position = bossDefinition.transform.position;
        
        // Subscribing here means every hit on the boss is checked against the current phase
        // threshold.
        _redBoss.DamageDealt += HandleDamageDealt;

        // The as cast gives null if the leader's battle character is not a StevenBC. The glow and
        // prism in Enter are placed using _steven.
        _steven = _gameController.leader.battleChar as StevenBC;
        _players = _gameController.party;
     
        _room.roomMap.sortManager.sortList.Add(_redBoss.sortable);

        encounter.battleChars.Add(_redBoss);
    }
    
    void HandleDamageDealt(int amount, bool blocked)
    {
        // Once hit points fall to or below the active threshold, they are raised back to it and
        // the boss becomes invincible, so one large hit cannot skip a phase. For example, with a
        // threshold of 50, a hit that drops the boss to 30 leaves it at 50. After the last phase
        // the index is past the list, and no clamp applies.
        if (battleStateIndex < _healthThresholds.Count && _redBoss.stats.hitPoints <= _healthThresholds[battleStateIndex]) {
            _redBoss.stats.hitPoints = _healthThresholds[battleStateIndex];
            _redBoss.properties.isInvincible = true;
        }
    }
    
    public override IEnumerator Enter()
    {
        GFAudioManager.instance.FadeOut("exploreMusic", 2f);

        // Followers stop following so they can be sent to formation positions.
        int len = GameController.instance.party.Count;
        for (int i = 1; i < len; ++i) {
            GameController.instance.party[i].follow.enabled = false;
        }
        
        // The leader goes 180 units from the room's position, on the side away from the enemy, and
        // 45 units down. On the West side, offsetModifier mirrors each formation offset in x, so
        // an offset of (20, 10, 0) becomes (-20, 10, 0).
        Vector3 leaderPosition = GameController.instance.curRoom.transform.position + new Vector3(encounter.enemySide == Direction.East ? -180f : 180f, -45, 0f);
        Vector3 offsetModifier = Vector3.one;
        if (encounter.enemySide == Direction.West)
            offsetModifier.x = -1;
            
        // CancelRunTo clears any run in progress before each new RunTo. Enter does not wait on the
        // join and goes on after a fixed two seconds.
        CoroutineJoin coroutineJoin = new CoroutineJoin();
        GameController.instance.leader.battleChar.movement.CancelRunTo();
        coroutineJoin.Add(GameController.instance.leader.battleChar.movement.RunTo(leaderPosition, encounter.enemySide));

        len = GameController.instance.partyBC.Count;
        for (int i = 1; i < len; ++i) {
            GameController.instance.partyBC[i].movement.CancelRunTo();
            coroutineJoin.Add(GameController.instance.partyBC[i].movement.RunTo(leaderPosition + Vector3.Scale(BattleController.instance.partyFormation.offsets[i - 1], offsetModifier), encounter.enemySide));
        }
        StartCoroutine(coroutineJoin.Start(this));

        yield return new WaitForSeconds(2f);

        GFAudioManager.instance.PlayClip(introSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
        
        _cameraShaker.StartShaking(new Vector3(4f, 4f, 0f), false);

        yield return new WaitForSeconds(1.4f);
        
        _redBoss.gameObject.SetActive(true);
        _redBoss.animator.Play("centi_intro", false, true, false);

        AEAnimationTk2d anim = _redBoss.animator.currentAnim;
        
        // Frames 38, 57 and 85 of centi_intro time the shake stops and the zoom. The zoom to 0.8
        // lasts seven animation frames.
        while (anim.currentFrame < 38) {
            yield return null;
        }
        
        _cameraShaker.StopShake();
        
        while (anim.currentFrame < 57) {
            yield return null;
        }
                
        Tweener tween = HOTween.To(GameCamera.instance, anim.frameDuration * 7, 
            new TweenParms().Prop("zoom", 0.8f).Ease(EaseType.EaseOutCubic));
        
        yield return StartCoroutine(tween.WaitForCompletion());

        _cameraShaker.StartShaking(false);
                
        while (anim.currentFrame < 85) {
            yield return null;
        }
        
        _cameraShaker.StopShake();
        
        while (anim.isPlaying) {
            yield return null;
        }
        
        GFAudioManager.instance.PlayClip(bossMusic, "battle_music", 1, true, 0.2f, 0, GFAudioManager.MUSIC_GROUP);

        // Every party member, the leader included, plays its activation animation as the boss
        // music starts.
        len = _players.Count;
        for (int i = 0; i < len; ++i) {
            _players[i].battleChar.PlayActivate();
        }
        GFAudioManager.instance.PlayClip("sfx_battle_team_activate", 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
                
        // A random voice line is picked from the encounter's list, if it has any, and loaded from
        // the Audio/SFX resources path.
        if (encounter.drawWeaponVOSounds.Count > 0) {
            GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + encounter.drawWeaponVOSounds[Random.Range(0, encounter.drawWeaponVOSounds.Count)], GFAudioManager.SFX_GROUP, string.Empty);
        }

        yield return new WaitForSeconds(2f);

        if (conversationPart1 != null) {
            yield return StartCoroutine(DialogueTree.Play(conversationPart1));
        }

        yield return new WaitForSeconds(0.5f);

        // The glow at Steven's position stays until the transformation animation finishes, then
        // goes back to the pool.
        GameObject glow = ObjectPool.instance.GetObjectForType("RedBoss_StevenGlow", false, _steven.transform.position + new Vector3(-2, 22, 0));
        
        _redBoss.animator.Play("centi_transform", false, true, false);
        anim = _redBoss.animator.currentAnim;
        // HandleOnEnterFrame flashes the screen on flashFrames during centi_transform. It is
        // unsubscribed once the animation stops playing.
        anim.OnEnterFrame += HandleOnEnterFrame;

        _cameraShaker.StartShaking(new Vector3(2f, 2f, 0), true);
        
        GFAudioManager.instance.PlayClip(transformSound, 1f, false, 0, 128, GFAudioManager.SFX_GROUP);
        
        yield return new WaitForSeconds(1.25f);
        
        // A pooled generic sprite is turned into the prism, sorted just behind Steven on the
        // Character layer, scaled to 1.3, and raised 50 units relative to where it spawned.
        tk2dTintAdapter prismSprite = ObjectPool.instance.GetObjectForType("GameSpriteSprite", false, _steven.center).GetComponent<tk2dTintAdapter>();
        prismSprite.sprite.SetSprite("item_prism");
        prismSprite.sprite.GetComponent<Renderer>().sortingLayerName = "Character";
        prismSprite.sprite.SortingOrder = _steven.animator.sortingOrder - 1;
        prismSprite.sprite.scale = new Vector3(1.3f, 1.3f, 1f);
        
        tween = HOTween.To(
            prismSprite.transform, 1f, new TweenParms()
                .Prop("position", new Vector3(0, 50f, 0f), true)
                .Ease(EaseType.EaseOutCubic)
        );
        
        yield return StartCoroutine(tween.WaitForCompletion());

        yield return new WaitForSeconds(0.25f);
        
        // Moving the prism to the Effects layer lets it draw over the characters as it flies
        // toward the boss.
        prismSprite.GetComponent<Renderer>().sortingLayerName = "Effects";
        
        // The target is 52 units ahead of the boss in the direction it faces, and 45 units up.
        // This tween is not awaited, so the frame wait below runs alongside it.
        tween = HOTween.To(
            prismSprite.transform, 1.5f, new TweenParms()
                .Prop("position", _redBoss.transform.position + new Vector3(52f * _redBoss.direction.directionVector.x, 45f, 0f))
                .Ease(EaseType.EaseOutCubic)
        );
        
        while (anim.currentFrame < 100) {
            yield return null;
        }
        
        ((AEAnimationControllerTk2dNew)_redBoss.animator).tintColor = new Color(1f, 1f, 1f, 0);
        
        // At frame 100 the boss tint drops to transparent and fades back to white over 15 frames.
        // The prism fades in over the same duration.
        tween = HOTween.To(_redBoss.animator, anim.frameDuration * 15, new TweenParms().Prop("tintColor", Color.white));
        
        prismSprite.tintColor = new Color(1f, 1f, 1f, 0f);
        HOTween.To(prismSprite, tween.duration, new TweenParms().Prop("tintColor", Color.white));
        
        // Setting the default clip makes the boss return to its battle idle when centi_transform
        // ends.
        _redBoss.animator.defaultClip = _redBoss.animator.GetClipByName("idle_battle");
        
        yield return StartCoroutine(tween.WaitForCompletion());
        
        // Tint and scale are reset before pooling, so the sprite has its default look when the
        // pool hands it out again.
        prismSprite.tintColor = Color.clear;
        prismSprite.sprite.scale = Vector3.one;
        ObjectPool.PoolObject2(prismSprite.gameObject);
        prismSprite = null;

        while (anim.isPlaying) {
            yield return null;
        }
        
        anim.OnEnterFrame -= HandleOnEnterFrame;
        // A decay of 0.95 lets the transformation shake die away.
        _cameraShaker.intensityDecay = 0.95f;
        
        ObjectPool.PoolObject2(glow);
        
        // The boss tint fades to transparent while the camera zoom returns to 1; only the zoom
        // tween is awaited.
        HOTween.To(_redBoss.animator, 0.75f, new TweenParms().Prop("tintColor", new Color(1f, 1f, 1f, 0), false).Ease(EaseType.Linear));
        tween = HOTween.To(
            GameCamera.instance, 0.75f, new TweenParms()
                .Prop("zoom", 1f)
                .Ease(EaseType.EaseOutCubic)
        );
        
        yield return StartCoroutine(tween.WaitForCompletion());
        
        yield return new WaitForSeconds(1f);

        if (conversationPart2 != null) {
            yield return StartCoroutine(DialogueTree.Play(conversationPart2));
        }

        // The battle begins with the current phase's states. NextState installs the later phases.
        _gameController.battleController.Init(_gameController.party, encounter, _gameController, battleStates[battleStateIndex]);
        yield return StartCoroutine(_gameController.battleController.BeginBattle());
        
        GFAudioManager.instance.PlayClip(_gameController.explorationMusic, "exploreMusic", 1f, true, 0f, 0,  GFAudioManager.MUSIC_GROUP);

        for (int i = 1; i < len; ++i) {
            _gameController.party[i].follow.enabled = true;
        }
    }
    
    private void HandleOnEnterFrame(int frame)
    {
        if (flashFrames.Contains(frame)) {
            GameCamera.instance.screenFlasher.FlashScreen(0.1f, Color.white);
        }
    }

    void OnDestroy()
    {
        if (_room == null)
            _room = GetComponentInParent<Room>();

        if (_room != null && _room.onEnterRoomEvents.Contains(this))
            _room.onEnterRoomEvents.Remove(this);
        
        if (bossDefinition != null)
            DestroyImmediate(bossDefinition.gameObject);
    }

    /// <summary>
    /// Moving past the last phase gives the battle controller its default states back. For example,
    /// going from index 2 to 3 with three phases selects the defaults. Because HandleDamageDealt
    /// reads the same index, the next threshold applies straight away.
    /// </summary>
    public void NextState()
    {
        ++battleStateIndex;
        
        if (battleStateIndex < battleStates.Count)
            _gameController.battleController.SetBattleState(battleStates[battleStateIndex]);
        else
            _gameController.battleController.SetDefaultBattleStates();

    }
    
    /// <summary>
    /// Marks the event as done. Init clears the flag again.
    /// </summary>
    public void Done()
    {
        _done = true;
    }
    
    public bool done
    {
        get { return _done; }
    }
    
    public static RedBossEvent instance
    {
        get { return _instance; }
    }
}

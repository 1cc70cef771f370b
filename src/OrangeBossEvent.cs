/*
 * Stages the orange boss's entrance cutscene and then its battle. Init caches the camera shaker
 * and cinema bars, and Prepare takes the boss from the object pool, places it from its definition,
 * and adds it to the room's sort list and to the encounter. Enter then runs the timed sequence:
 * footstep shakes, the intro animation with frame-driven shakes, music changes, and the battle.
 * Finish adds the orange light to the player's game state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class OrangeBossEvent : RoomEvent
{
    public EnemyDefinition bossDefinition;
    public AudioClip walkSound;
    public AudioClip roarSound;
    public AudioClip battleMusic;
    public Encounter encounter;
    
    /// <summary>
    /// Number of shakes before the boss appears. With the default of 2, the loop shakes twice, 1.25
    /// seconds apart, and one more shake follows, so three steps are felt before the intro
    /// animation starts.
    /// </summary>
    public int numPreSteps = 2;
    public Vector3 stepIntensity = new Vector3(0, 4, 0);
    public Vector3 roarIntensity = new Vector3(0, 3, 0);
    public Vector3 stompIntensity = new Vector3(0, 10, 0);
    
    /// <summary>
    /// Intro-animation frames on which HandleOnEnterFrame fires a short footstep shake. Frames are
    /// matched exactly, so each listed frame must be one the animation actually enters.
    /// </summary>
    public List<int> stepFrames = new List<int>() {25, 55, 85, 115};
    public int roarStartFrame = 151;
    public int roarEndFrame = 194;
    public int stompFrame = 200;
    
    /// <summary>
    /// Assigned to the shaker's intensityDecay when the stomp starts its continuous shake.
    /// </summary>
    public float stompShakeDecay = 0.97f;
    
    private BattleCharacter _orangeBoss;
    private Shaker _cameraShaker;
    private CinemaBars _cinemaBars;

    public override void Init(GameController gameController, Room room)
    {
        base.Init(gameController, room);

        _cameraShaker = GameCamera.instance.screenShaker;
        _cinemaBars = GUICamera.instance.cinemaBars;
    }
    
    public override void Prepare()
    {
        // The pool is looked up by the prefab's name, so the pool key must match that name. Enter
        // activates the boss once the footsteps have played.
        _orangeBoss = ObjectPool.instance.GetObjectByComponent<BattleCharacter>(bossDefinition.enemyPrefab.name);
        _orangeBoss.transform.parent = _room.transform;

        _orangeBoss.direction.direction = bossDefinition.direction;
        _orangeBoss.transform.position = bossDefinition.transform.position;
        
        // Registering the animator's Sortable lets the room's sort manager order the boss against
        // the other sprites.
        _room.roomMap.sortManager.sortList.Add(_orangeBoss.animator.GetComponent<Sortable>());

        // Adding the boss to the encounter is what puts it into the battle that Enter starts.
        encounter.battleChars.Add(_orangeBoss);
    }
    
    public override IEnumerator Enter()
    {
        GFAudioManager.instance.FadeOut("exploreMusic", 2f);
        
        yield return new WaitForSeconds(1f);
        
        _cinemaBars.Show();
        
        yield return new WaitForSeconds(_cinemaBars.duration + 0.5f);

        int preStepCount = 0;
        
        while (preStepCount < numPreSteps) {
            _cameraShaker.Shake(0.25f, stepIntensity, true, 1f);

            ++preStepCount;
            
            yield return new WaitForSeconds(1.25f);
        }
        
        _cameraShaker.Shake(0.25f, stepIntensity, true, 1f);

        yield return new WaitForSeconds(0.2083333f);
        
        _orangeBoss.gameObject.SetActive(true);
        _orangeBoss.animator.Play("intro", false, true, false);

        AEAnimationTk2d anim = _orangeBoss.animator.currentAnim;

        // Footstep and stomp shakes are driven by the intro animation's frames through this
        // handler, not by timers, which keeps them in step with the animation.
        anim.OnEnterFrame += HandleOnEnterFrame;
        
        GFAudioManager.instance.PlayClip(walkSound, 1f, false, 0, 128, GFAudioManager.SFX_GROUP);
        
        // Polling every frame until roarStartFrame lines the roar sound up with the roar pose.
        while (anim.currentFrame < roarStartFrame) {
            yield return null;
        }
        
        GFAudioManager.instance.PlayClip(roarSound, 1f, false, 0, 128, GFAudioManager.SFX_GROUP);
        
        // Roar...
        while (anim.currentFrame < roarStartFrame) {
            yield return null;
        }
        
        // The continuous roar shake runs from roarStartFrame until StopShake at roarEndFrame.
        _cameraShaker.StartShaking(roarIntensity, false);
        
        while (anim.currentFrame < roarEndFrame) {
            yield return null;
        }

        _cameraShaker.StopShake();
        
        while (anim.isPlaying) {
            yield return null;
        }
        
        yield return new WaitForSeconds(1.5f);
        
        GFAudioManager.instance.PlayClip(battleMusic, "battle_music", 1, true, 0f, 0, GFAudioManager.MUSIC_GROUP);

        yield return new WaitForSeconds(2f);
        
        _cinemaBars.Hide();
        
        // Index 0 is skipped, so the leader keeps control while the other party members stop
        // following for the battle. The same range is re-enabled after BeginBattle returns.
        int len = _gameController.party.Count;
        for (int i = 1; i < len; ++i) {
            _gameController.party[i].follow.enabled = false;
        }

        // Init must come before BeginBattle. The yield holds the event until the battle coroutine
        // ends, and then exploration music restarts under the exploreMusic key that was faded out
        // at the start.
        _gameController.battleController.Init(_gameController.party, encounter, _gameController);
        yield return StartCoroutine(_gameController.battleController.BeginBattle());

        GFAudioManager.instance.PlayClip(_gameController.explorationMusic, "exploreMusic", 1f, true, 0f, 0,  GFAudioManager.MUSIC_GROUP);

        for (int i = 1; i < len; ++i) {
            _gameController.party[i].follow.enabled = true;
        }
    }
    
    private void HandleOnEnterFrame(int frame)
    {
        if (stepFrames.Contains(frame)) {
            _cameraShaker.Shake(0.25f, stepIntensity, true, 1f);
        }
        else if (frame == stompFrame) {
            _cameraShaker.StartShaking(stompIntensity, false);
            _cameraShaker.intensityDecay = stompShakeDecay;
        }
    }

    public override void Finish()
    {
        base.Finish();
        
        PlayerGameState.instance.AddLight(CharacterColor.Orange, true);
    }
    
    /// <summary>
    /// Removes this event from the parent room's enter list, looking the room up when Init never
    /// ran, and destroys the boss definition object with it.
    /// </summary>
    void OnDestroy()
    {
        if (_room == null)
            _room = GetComponentInParent<Room>();

        if (_room != null && _room.onEnterRoomEvents.Contains(this))
            _room.onEnterRoomEvents.Remove(this);
                
        if (bossDefinition != null)
            DestroyImmediate(bossDefinition.gameObject);
    }
}

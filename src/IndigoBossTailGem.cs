/*
 * Drives one boss part drawn by two animation controllers, animator and tailAnimator, which are
 * given the same clip names so they play in step, while bodyAnimator on the main body sets the
 * timing they sync to. Each public Play method stops the running sequence and stores a coroutine
 * and its finish callback in curSequence and finishSequence. It then runs the coroutine on
 * BattleController's instance. A charge spawns pooled FX and sets the Charging state. The attack
 * that follows retires the FX, flickers the beam and returns the state to Idle. MarkAsDead starts
 * a fall counter that UpdateFalls counts down.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// Charging is set by PlayChargeSequence. It returns to Idle at the end of the attack, in
/// FinishAttack, in Reset and in MarkAsDead. While Charging, a hit plays charge_hit instead of hit.
/// </summary>
public enum IndigoBossTailState { Idle, Charging }

public class IndigoBossTailGem : BattleCharacter {

    /// <summary>
    /// The body's stats decide whether this part skips its death sequence and whether it shows its
    /// hurt idle.
    /// </summary>
    public IndigoBossBody body;
    public AEAnimationControllerTk2d tailAnimator;
    /// <summary>
    /// The body's current clip name and playback time are read so that this part's clips start in
    /// phase with the body.
    /// </summary>
    public AEAnimationControllerTk2d bodyAnimator;
    public tk2dSlicedSprite beamSprite;
    public Transform beamHitSprite;
    public Transform gemPart;
    public Transform gem;
    /// <summary>
    /// Value the fall counter is set to in MarkAsDead; UpdateFalls then lowers it by one per call.
    /// </summary>
    public int fallenTurns = 4;
    public float attackAngleOffset = 0;
    /// <summary>
    /// Applied relative to gemPart. Its x is negated when facing West.
    /// </summary>
    public Vector3 chargeFXOffset = Vector3.zero;

    private IndigoBossTailState _state;
    /// <summary>
    /// Holds a pooled FX instance from PlayChargeSequence until the attack ends or FinishAttack or
    /// MarkAsDead returns it to the pool.
    /// </summary>
    private Animator _chargeFX;
    private int _fallCounter;

    protected Tweener tintTween;

    protected override void Awake() {
        base.Awake();

        // The beam starts hidden; the attack shows it only between frames 17 and 37 of its clip.
        if(beamSprite != null) {
            beamSprite.gameObject.SetActive(false);
        }
    }

    #region Hit Stuff

    /// <summary>
    /// Picks the hit clip in priority order: hit_main if the body is itself playing hit, else
    /// charge_hit while Charging, else hit. Both controllers get the same name.
    /// </summary>
    protected override IEnumerator PlayHitSequence() {
        // Disabled so neither controller falls back to its default clip mid-sequence; FinishHit
        // turns it back on.
        animator.returnToDefault = false;
        tailAnimator.returnToDefault = false;

        if(bodyAnimator.currentClip.name.Equals("hit")) {
            animator.Play("hit_main", true, true);
            tailAnimator.Play("hit_main", true, true);
        }
        else if(_state == IndigoBossTailState.Charging) {
            animator.Play("charge_hit", true, true);
            tailAnimator.Play("charge_hit", true, true);
        }
        else {
            animator.Play("hit", true, true);
            tailAnimator.Play("hit", true, true);
        }

        FlashHit();

        if(effects.hitParticlePrefab != null) {
            // Particles spawn at the centre of the animator's Collider2D bounds, so the animator
            // object needs that component.
            GameObject hitParticles = ObjectPool.instance.GetObjectForType(effects.hitParticlePrefab.name, false, animator.GetComponent<Collider2D>().bounds.center);
            // The particle system is turned 270 or 90 degrees about Y to face the way the
            // character faces.
            if(direction.direction == Direction.East) {
                hitParticles.transform.localRotation = Quaternion.Euler(0, 270, 0);
            }
            else {
                hitParticles.transform.localRotation = Quaternion.Euler(0, 90, 0);
            }
        }

        AEAnimationTk2d anim = animator.currentAnim;
        // Only the main animator's clip is polled; the tail plays a clip of the same name.
        while(anim.isPlaying) {
            yield return null;
        }

        // Holds the sequence until the body's loop restarts, so the idle that follows starts on
        // the body's loop boundary.
        yield return BattleController.instance.StartCoroutine(ReturnToIdle());

        StopCurrentSequence();
    }

    /// <summary>
    /// Shared by the birth, attack and attack-ball finishes. When the body is in idle_battle, both
    /// default clips restart at the body's current time. For example, if the body is at 0.4s, both
    /// parts resume at 0.4s and loop in phase.
    /// </summary>
    protected override void FinishHit() {
        animator.returnToDefault = true;
        tailAnimator.returnToDefault = true;
        if(bodyAnimator.currentClip.name.Equals("idle_battle")) {
            animator.PlayFromTime(animator.defaultClip.name, bodyAnimator.currentAnim.currentTime);
            tailAnimator.PlayFromTime(tailAnimator.defaultClip.name, bodyAnimator.currentAnim.currentTime);
        }
    }

    #endregion

    #region Death Stuff

    protected override IEnumerator PlayDeathSequence() {
        // When the body is dead, this part's death clip, sound and particles are all skipped.
        if(body.stats.isDead) { //if the body died, just leave!
            yield break;
        }

        animator.returnToDefault = false;
        tailAnimator.returnToDefault = false;

        animator.Play("death", false, true);
        tailAnimator.Play("death", false, true);

        // Random.Range with int bounds excludes the upper bound, so the index is always within the
        // list.
        if(sounds.deathSounds.Count > 0) {
            GFAudioManager.instance.PlayClip(sounds.deathSounds[UnityEngine.Random.Range(0, sounds.deathSounds.Count)], 1.0f, false, 0.0f, 128, GFAudioManager.SFX_GROUP);
        }

        AEAnimationTk2d anim = animator.currentAnim;

        // The looping hurt pulse is stopped first so it cannot overwrite the fade tint below.
        if(hurtTween != null) {
            hurtTween.Kill();
            hurtTween = null;
        }

        //clean up color tween if it exists
        if(_curTintTween != null) {
            // Every queued tint tween is killed from the last one back and the list is emptied
            // before the death fade takes over the tint.
            while(_tintTweens.Count > 0) {
                _tintTweens[_tintTweens.Count - 1].tween.Kill();
                _tintTweens.RemoveAt(_tintTweens.Count - 1);
            }

            _curTintTween = null;
        }

        ((animator as AEAnimationControllerTk2dNew)).tintColor = new Color(1, 1, 1, 0);
        ((tailAnimator as AEAnimationControllerTk2dNew)).tintColor = new Color(1, 1, 1, 0);
        // Both tints go from transparent white to opaque white over the death clip's length, so
        // the part whitens as the clip plays.
        HOTween.To((animator as AEAnimationControllerTk2dNew), anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));
        HOTween.To((tailAnimator as AEAnimationControllerTk2dNew), anim.duration, new TweenParms().Prop("tintColor", Color.white).Ease(EaseType.Linear));

        while(anim.isPlaying) {
            yield return null;
        }

        if(effects.deathParticlePrefab != null) {
            // The pooled particles are drawn at the animator's sorting order.
            ParticleSorter ps = ObjectPool.instance.GetObjectForType(effects.deathParticlePrefab.name, false, animator.GetComponent<Collider2D>().bounds.center).GetComponent<ParticleSorter>();
            ps.sortingOrder = animator.sortingOrder;
        }
        
        StopCurrentSequence();
    }

    /// <summary>
    /// Kills any death tween, then hides both controllers' objects.
    /// </summary>
    protected override void FinishDeath() {
        if(deathTween != null) {
            deathTween.Kill();
            deathTween = null;
        }

        animator.gameObject.SetActive(false);
        tailAnimator.gameObject.SetActive(false);
    }

    #endregion

    #region Baby Stuff

    public void PlayBirthBaby() {
        if(ignoreSequences) { return; }

        StopCurrentSequence();

        curSequence = PlayBirthBabySequence();
        finishSequence = new FinishSequence(FinishBirthBaby);
        BattleController.instance.StartCoroutine(curSequence);
    }

    protected IEnumerator PlayBirthBabySequence() {
        animator.returnToDefault = false;
        tailAnimator.returnToDefault = false;

        animator.Play("birthBaby", false, true);
        tailAnimator.Play("birthBaby", false, true);

        // Waits on both controllers, since either clip may still be running.
        while(animator.currentAnim.isPlaying || tailAnimator.currentAnim.isPlaying) {
            yield return null;
        }

        yield return BattleController.instance.StartCoroutine(ReturnToIdle());

        StopCurrentSequence();
    }

    protected void FinishBirthBaby() {
        FinishHit();
    }

    #endregion

    #region Attack Stuff

    /// <summary>
    /// PlayAttackSequence calls Play on _chargeFX at frame 10, so a charge must already have
    /// created it.
    /// </summary>
    public void PlayAttack() {
        if(ignoreSequences) { return; }

        StopCurrentSequence();

        curSequence = PlayAttackSequence();
        finishSequence = new FinishSequence(FinishAttack);
        BattleController.instance.StartCoroutine(curSequence);
    }

    protected IEnumerator PlayAttackSequence() {
        animator.returnToDefault = false;
        tailAnimator.returnToDefault = false;

        animator.Play("attack", false, true);
        tailAnimator.Play("attack", false, true);
        
        //handle charge stuff
        AEAnimationTk2d anim = animator.currentAnim;
        // At frame 10 the charge FX switches to its Outro.
        while(anim.currentFrame < 10) {
            yield return null;
        }

        _chargeFX.Play("Outro");

        // The beam appears at frame 17.
        while(anim.currentFrame < 17) {
            yield return null;
        }

        //turn on the laser beam and trail end point
        if(beamSprite != null) { beamSprite.gameObject.SetActive(true); }
        if(beamHitSprite != null) { beamHitSprite.gameObject.SetActive(true); }

        //wait until attack is complete, scale the laser beam (hokey, but whatever)
        int prevFrame = anim.currentFrame;
        // Until frame 37, each new animation frame flips the beam's y scale and spins the impact
        // sprite to a random angle, which makes them flicker.
        while(anim.currentFrame < 37) {
            yield return null;
            
            if(anim.currentFrame != prevFrame) {
                prevFrame = anim.currentFrame;

                //flip the sprite?
                Vector3 scale = beamSprite.scale;
                // A y scale of 1 becomes 0.85; any other value becomes 1, so the scale alternates
                // frame by frame.
                scale.y = scale.y == 1 ? 0.85f : 1;
                beamSprite.scale = scale;
                
                //rotate beamHitSprite
                beamHitSprite.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f));
            }
        }

        //turn off the laser beam and trail end points
        if(beamSprite != null) { beamSprite.gameObject.SetActive(false); }
        if(beamHitSprite != null) { beamHitSprite.gameObject.SetActive(false); }

        while(anim.isPlaying) {
            yield return null;
        }

        // The FX is nulled after pooling so FinishAttack and MarkAsDead do not pool it a second
        // time.
        ObjectPool.PoolObject2(_chargeFX.gameObject, false);
        _chargeFX = null;
        // Restoring idle_main as the default ends the charge loop that FinishCharge set.
        animator.defaultClip = animator.GetClipByName("idle_main");
        tailAnimator.defaultClip = animator.GetClipByName("idle_main");
        _state = IndigoBossTailState.Idle;

        yield return BattleController.instance.StartCoroutine(ReturnToIdle());

        StopCurrentSequence();
    }

    /// <summary>
    /// Repeats the end-of-attack cleanup. Every step is null-guarded or idempotent, so running it
    /// after a completed attack changes nothing.
    /// </summary>
    protected void FinishAttack() {
        if(beamSprite != null) {
            beamSprite.gameObject.SetActive(false);
        }

        if(beamHitSprite != null) {
            beamHitSprite.gameObject.SetActive(false);
        }

        if(_chargeFX != null) {
            ObjectPool.PoolObject2(_chargeFX.gameObject, false);
            _chargeFX = null;
        }

        animator.defaultClip = animator.GetClipByName("idle_main");
        tailAnimator.defaultClip = animator.GetClipByName("idle_main");
        _state = IndigoBossTailState.Idle;

        FinishHit();
    }

    #endregion

    #region Attack Ball Stuff

    public void PlayAttackBall() {
        if(ignoreSequences) { return; }

        StopCurrentSequence();

        curSequence = PlayAttackBallSequence();
        finishSequence = new FinishSequence(FinishAttackBall);
        BattleController.instance.StartCoroutine(curSequence);
    }

    protected IEnumerator PlayAttackBallSequence() {
        animator.returnToDefault = false;
        tailAnimator.returnToDefault = false;

        animator.Play("attackBall", false, true);
        tailAnimator.Play("attackBall", false, true);

        AEAnimationTk2d anim = animator.currentAnim;
        while(anim.isPlaying) {
            yield return null;
        }

        yield return BattleController.instance.StartCoroutine(ReturnToIdle());

        StopCurrentSequence();
    }

    protected void FinishAttackBall() {
        FinishHit();
    }

    #endregion

    #region Grow Back Stuff

    public void PlayGrowBack() {
        if(ignoreSequences) { return; }

        StopCurrentSequence();

        curSequence = PlayGrowBackSequence();
        finishSequence = new FinishSequence(FinishGrowBack);
        BattleController.instance.StartCoroutine(curSequence);
    }

    /// <summary>
    /// Only the tail is shown while growing back. Its tint fades from opaque to transparent white
    /// with an ease-in over the clip's duration.
    /// </summary>
    protected IEnumerator PlayGrowBackSequence() {
        animator.gameObject.SetActive(false);
        tailAnimator.gameObject.SetActive(true);

        tailAnimator.Play("growBack", false, true);
        
        AEAnimationTk2d anim = tailAnimator.currentAnim;
        (tailAnimator as AEAnimationControllerTk2dNew).tintColor = Color.white;
        tintTween = HOTween.To(tailAnimator as AEAnimationControllerTk2dNew, anim.duration, new TweenParms().Prop("tintColor", new Color(1, 1, 1, 0)).Ease(EaseType.EaseInQuad));
        // Both the clip and the tint tween must finish before the sequence ends.
        while(anim.isPlaying || !tintTween.isComplete) {
            yield return null;
        }
        
        StopCurrentSequence();
    }

    /// <summary>
    /// Killing the tween leaves the tint at its last value, so it is forced to the transparent end
    /// value. The main animator is then re-enabled and both parts join idle_main at the body's
    /// time.
    /// </summary>
    protected void FinishGrowBack() {
        if(tintTween != null) {
            tintTween.Kill();
            tintTween = null;

            (tailAnimator as AEAnimationControllerTk2dNew).tintColor = new Color(1, 1, 1, 0);
        }

        animator.gameObject.SetActive(true);
        animator.PlayFromTime("idle_main", bodyAnimator.currentAnim.currentTime);
        tailAnimator.PlayFromTime("idle_main", bodyAnimator.currentAnim.currentTime);
    }

    #endregion
    
    #region Grow Back Hold Stuff

    public void PlayGrowBackHold() {
        if(ignoreSequences) { return; }

        StopCurrentSequence();

        curSequence = PlayGrowBackHoldSequence();
        BattleController.instance.StartCoroutine(curSequence);
    }

    /// <summary>
    /// Leaves returnToDefault unchanged, unlike the other sequences.
    /// </summary>
    protected IEnumerator PlayGrowBackHoldSequence() {
        animator.Play("growBack_hold", false, true);
        tailAnimator.Play("growBack_hold", false, true);

        AEAnimationTk2d anim = animator.currentAnim;
        while(anim.isPlaying) {
            yield return null;
        }
        StopCurrentSequence();
    }

    #endregion

    #region Charge Stuff

    public void PlayCharge() {
        if(ignoreSequences) { return; }

        StopCurrentSequence();

        curSequence = PlayChargeSequence();
        finishSequence = new FinishSequence(FinishCharge);
        BattleController.instance.StartCoroutine(curSequence);
    }

    /// <summary>
    /// For example, chargeFXOffset (0.5, 1, 0) facing West becomes (-0.5, 1, 0) from gemPart,
    /// mirroring the FX placement.
    /// </summary>
    protected IEnumerator PlayChargeSequence() {
        _state = IndigoBossTailState.Charging;

        _chargeFX = ObjectPool.instance.GetObjectForType("IndigoBoss_Charge_FX", false, Vector3.zero, false).GetComponent<Animator>();
        LinkPosition linkPos = _chargeFX.GetComponent<LinkPosition>();
        linkPos.linkTo = gemPart;
        linkPos.offset = chargeFXOffset;
        linkPos.offset.x *= direction.direction == Direction.West ? -1 : 1;
        _chargeFX.gameObject.SetActive(true);
        _chargeFX.Play("Intro");
        
        animator.Play("charge_intro", false, true);
        tailAnimator.Play("charge_intro", false, true);

        AEAnimationTk2d anim = animator.currentAnim;
        while(anim.isPlaying) {
            yield return null;
        }
        StopCurrentSequence();
    }

    /// <summary>
    /// Making charge_loop the default keeps both parts looping it until the attack or MarkAsDead
    /// restores idle_main.
    /// </summary>
    protected void FinishCharge() {
        animator.defaultClip = animator.GetClipByName("charge_loop");
        tailAnimator.defaultClip = animator.GetClipByName("charge_loop");
        animator.PlayDefault();
        tailAnimator.PlayDefault();
    }
    #endregion
    
    /// <summary>
    /// The parts flash white and then switch back to their original material after the given
    /// duration. The enumerator field is cleared afterwards.
    /// </summary>
    protected override IEnumerator FlashHitSequence(float duration) {
        (animator as AEAnimationControllerTk2dNew).SetTintColor(Color.white);
        (tailAnimator as AEAnimationControllerTk2dNew).SetTintColor(Color.white);

        yield return new WaitForSeconds(duration);

        (animator as AEAnimationControllerTk2dNew).UseOriginalMaterial();
        (tailAnimator as AEAnimationControllerTk2dNew).UseOriginalMaterial();

        flashHitEnumerator = null;
    }
    
    /// <summary>
    /// Reads the body's hit points, not this part's. At 25% or below, the hurt pulse is created
    /// only once. It is a tint tween from clear to hurtTintColor lasting 0.75s each way, with yo-yo
    /// loops where -1 means endless.
    /// </summary>
    protected override void UpdateIdleState() {
        if(body.stats.hitPointsPercent <= 0.25f) {
            animator.defaultClip = animator.GetClipByName(!inBattle ? animations.idle : animations.idleHurt);
            if(hurtTween == null) {
                (animator as AEAnimationControllerTk2dNew).tintColor = Color.clear;
                hurtTween = HOTween.To(animator, 0.75f, new TweenParms().Prop("tintColor", hurtTintColor).Ease(EaseType.EaseInOutSine).Loops(-1, LoopType.Yoyo));
            }
        }
        else {
            // Above 25%, the idle choice is idle out of battle, then the paralyzed idle, then the
            // battle idle.
            animator.defaultClip = animator.GetClipByName(!inBattle ? animations.idle : properties.isParalyzed ? animations.idleBattleParalyzed : animations.idleBattle);
            
            if(hurtTween != null) {
                hurtTween.Kill();
                hurtTween = null;
            }

            // A paused tint tween is restarted from its start colour; otherwise the original
            // material comes back.
            if(_curTintTween != null && _curTintTween.tween.isPaused) {
                (animator as AEAnimationControllerTk2dNew).tintColor = _curTintTween.from;
                _curTintTween.tween.Restart();
            }
            else {
                (animator as AEAnimationControllerTk2dNew).UseOriginalMaterial();
            }
        }
    }

    /// <summary>
    /// Puts the tail's materials, defaults and clips back to idle_main and clears the charge state
    /// and fall counter.
    /// </summary>
    public override void Reset() {
        base.Reset();

        (tailAnimator as AEAnimationControllerTk2dNew).ResetMaterials();
        tailAnimator.returnToDefault = true;
        animator.defaultClip = animator.GetClipByName("idle_main");
        tailAnimator.defaultClip = tailAnimator.GetClipByName("idle_main");
        animator.PlayDefault();
        tailAnimator.PlayDefault();
        _state = IndigoBossTailState.Idle;
        _fallCounter = 0;
    }

    /// <summary>
    /// Dying while charging returns the FX to the pool and drops the charge_loop default. This
    /// keeps a later attack or hit from acting on a charge that no longer exists.
    /// </summary>
    public override void MarkAsDead() {
        base.MarkAsDead();

        if(_state == IndigoBossTailState.Charging && _chargeFX != null) {
            ObjectPool.PoolObject2(_chargeFX.gameObject, false);
            _chargeFX = null;
        }

        if(_state == IndigoBossTailState.Charging) {
            animator.defaultClip = animator.GetClipByName("idle_main");
            tailAnimator.defaultClip = animator.GetClipByName("idle_main");
            _state = IndigoBossTailState.Idle;
        }

        _fallCounter = fallenTurns;
    }

    /// <summary>
    /// Counts down to zero and stays there. With fallenTurns at 4, four calls bring the counter
    /// from 4 to 0.
    /// </summary>
    public void UpdateFalls() {
        if(_fallCounter > 0) {
            --_fallCounter;
        }
    }
    
    #region Helper Methods
    
    /// <summary>
    /// Waits for the body animator to come back to frame 0. The checks run only after the first
    /// yield, so at frame 0 it returns at once. It also gives up when this part dies or the body
    /// leaves idle_battle, which would otherwise never reach frame 0.
    /// </summary>
    private IEnumerator ReturnToIdle() {
        while(bodyAnimator.currentAnim.currentFrame != 0) {
            yield return null;
            if(stats.isDead) {
                yield break;
            }
            else if(!bodyAnimator.currentClip.name.Equals("idle_battle")) {
                yield break;
            }
        }
    }
    
    #endregion
    
    #region Properties

    public IndigoBossTailState state {
        get { return _state; }
    }

    public int fallCounter {
        get { return _fallCounter; }
    }

    #endregion
}

/*
 * A battle character with a shield that adds defenseBonus to its defense modifier and switches its
 * hit, idle and death animation names and its hurt sound. SetShielded flips the state, and the
 * break and rebuild sequences call it before playing their animations. Each ended round counts a
 * turn counter down while the character is unshielded. While shielded, every hit also plays a
 * pooled shield overlay alongside the normal hit sequence.
 */
using System.Collections;
using UnityEngine;

public class ShieldedBC : BattleCharacter
{
    public bool isShielded;
    /// <summary>
    /// Added to stats.defenseModifier while shielded, for example 0.5 on top of whatever modifier
    /// the character already has.
    /// </summary>
    public float defenseBonus = 0.5f;
    public int numTurnsUnshielded = 2;

    public AudioClip shieldSound;
    public AudioClip breakSound;
    public AudioClip rebuildSound;
    public AudioClip hurtSound;
    public AudioClip hurtShieldedSound;

    protected AEAnimationTk2dNew shieldOverlay;
    protected IEnumerator shieldOverlayEnumerator;

    protected int _unshieldedCounter = 0;

    public int unshieldedCounter
    {
        get { return _unshieldedCounter; }
    }

    void Start()
    {
        if (isShielded)
        {
            // A character that starts shielded gets its bonus here, because SetShielded returns
            // early when the state does not change.
            stats.defenseModifier += defenseBonus;
        }
        UpdateIdleState();
    }
    void OnEnable()
    {
        if (BattleController.instance != null)
        {
            // Subscribed in OnEnable and removed in OnDisable, so a disabled character stops
            // counting rounds.
            BattleController.instance.RoundEnded += HandleRoundEnded;
        }
    }
    void OnDisable()
    {
        if (BattleController.instance != null)
        {
            BattleController.instance.RoundEnded -= HandleRoundEnded;
        }
    }

    public void SetShielded(bool newIsShielded, bool force = false)
    {
        // Without force, setting the current state again returns early, so the defense bonus is
        // not added or removed a second time.
        if (!force && newIsShielded == isShielded)
        {
            return;
        }
        
        isShielded = newIsShielded;

        if (isShielded)
        {
            animations.idleBattle = "idle_battle_shield";
            animations.idleBattleParalyzed = "idle_battle_shield";
            animations.idleHurt = "idle_hurt_shield";
            animations.hit = "hit_shield";
            animations.hitParalyzed = "hit_shield";
            animations.death = "death_shield";

            if (hurtShieldedSound != null)
            {
                sounds.hurtSounds.Clear();
                sounds.hurtSounds.Add(hurtShieldedSound);
            }
            stats.defenseModifier += defenseBonus;
        }
        else
        {
            animations.idleBattle = "idle_battle";
            animations.idleBattleParalyzed = "idle_battle";
            animations.idleHurt = "idle_hurt";
            animations.hit = "hit";
            animations.hitParalyzed = "hit";
            animations.death = "death";

            if (hurtSound != null)
            {
                sounds.hurtSounds.Clear();
                sounds.hurtSounds.Add(hurtSound);
            }
            stats.defenseModifier -= defenseBonus;

            // The countdown restarts at every loss of the shield. With the default of 2 it reads 1
            // and then 0 after two ended rounds, and it keeps going down until the shield is back.
            _unshieldedCounter = numTurnsUnshielded;
        }

        UpdateIdleState();
    }

    void HandleRoundEnded()
    {
        if (!isShielded)
        {
            _unshieldedCounter--;
        }
    }
    
    public void PlayShieldBreak()
    {
        if (ignoreSequences)
        {
            return;
        }

        StopCurrentSequence(true);

        // finishSequence is set together with curSequence, and the coroutine runs on
        // BattleController.instance rather than on this object.
        curSequence = PlayShieldBreakSequence();
        finishSequence = FinishShieldBreak;
        BattleController.instance.StartCoroutine(curSequence);
    }
    protected IEnumerator PlayShieldBreakSequence()
    {
        // The state, stats and animation names switch before the break animation starts.
        SetShielded(false);

        animator.Play("shieldBreak", false, true);
        GFAudioManager.instance.PlayClip(breakSound, 1, false, 0, 128, GFAudioManager.SFX_GROUP);

        var anim = animator.currentAnim;
        // The sequence lasts as long as the break animation and then stops itself.
        while (anim.isPlaying)
        {
            yield return null;
        }

        StopCurrentSequence(true);
    }
    protected void FinishShieldBreak()
    {
        
    }

    public void PlayShieldRebuild()
    {
        if (ignoreSequences)
        {
            return;
        }

        StopCurrentSequence(true);

        curSequence = PlayShieldRebuildSequence();
        finishSequence = FinishShieldRebuild;
        BattleController.instance.StartCoroutine(curSequence);
    }
    protected IEnumerator PlayShieldRebuildSequence()
    {
        SetShielded(true);

        animator.Play("shieldRebuild", false, true);
        GFAudioManager.instance.PlayClip(rebuildSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);

        var anim = animator.currentAnim;
        while (anim.isPlaying)
        {
            yield return null;
        }

        StopCurrentSequence(true);
    }
    protected void FinishShieldRebuild()
    {
        
    }

    protected override IEnumerator PlayHitSequence()
    {
        if (isShielded)
        {
            // A hit while an overlay is running stops that overlay's coroutine. shieldOverlay is
            // still set, so the new coroutine reuses the same object and restarts it from frame 0.
            if (shieldOverlayEnumerator != null)
            {
                BattleController.instance.StopCoroutine(shieldOverlayEnumerator);
            }
            shieldOverlayEnumerator = ShowShieldOverlay();
            BattleController.instance.StartCoroutine(shieldOverlayEnumerator);
        }
        
        curSequence = base.PlayHitSequence();
        yield return BattleController.instance.StartCoroutine(curSequence);
    }
    protected IEnumerator ShowShieldOverlay()
    {
        if (shieldOverlay == null)
        {
            // The overlay is taken from the pool at the center of the character's 2D collider.
            shieldOverlay = ObjectPool.instance.GetObjectForType("ShieldOverlay", false, animator.GetComponent<Collider2D>().bounds.center).GetComponent<AEAnimationTk2dNew>();
        }
        
        shieldOverlay.GoToAndPlay(0);
        GFAudioManager.instance.PlayClip(shieldSound, 1f, false, 0, 128, GFAudioManager.SFX_GROUP);

        while (shieldOverlay.isPlaying)
        {
            yield return null;
        }

        // The overlay goes back to the pool and both fields are cleared, so the next hit fetches a
        // new one.
        ObjectPool.PoolObject2(shieldOverlay.gameObject);
        shieldOverlay = null;

        shieldOverlayEnumerator = null;
    }

    public override void Reset()
    {
        base.Reset();

        // force makes the shielded animation names, hurt sound and defense bonus apply again after
        // base.Reset, even when isShielded is already true.
        SetShielded(true, true);

        animator.PlayDefault(true);
    }
}

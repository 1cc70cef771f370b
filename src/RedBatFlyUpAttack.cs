using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Swoop from the air, like the basic bat attack but stronger and landing first.
/// </summary>
public class RedBatFlyUpAttack : ActionEffect
{
    public AudioClip attackSound;

    private FlyingBC flyingBC;
    private Vector3 startPosition;
    private BattleCharacter _target;
    private TapStar tapStar;
    private ProjectileTarget projectileTarget;

    public float damageModifier = 1.5f;
    public float burnChance = 0.5f;
    public int burnTurns = 3;

    public RedBatFlyUpAttack()
    {
    }

    public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
    {
        base.Init(caster, targets, battleController, action);

        // The caster must be a FlyingBC, or Play fails on a null reference.
        flyingBC = _caster as FlyingBC;
        _target = _targets[0];
        startPosition = _caster.transform.position;
        tapStar = ObjectPool.instance.GetObjectForType("Gui_Star_Tap", false, Vector3.zero, false).GetComponent<TapStar>();
        projectileTarget = (ProjectileTarget) ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target", false);
    }

    public override IEnumerator Play()
    {
        // Note: Uses the first frame timer to ensure it appears on time and "dies down" by the time the player can actually tap.
        float timeToHit = _caster.animator.GetClipByName("attack_flying").anim.frameDuration * 32f;
        GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
        projectileTarget.transform.position = _target.transform.position;
        projectileTarget.Show();

        // Flying is switched off before the clip so the attack plays from the grounded state.
        flyingBC.SetIsFlying(false, false);
        _caster.animator.Play("attack_flying", false, true, false);
        // Reads the clip's own animation, not currentAnim as in the basic attack.
        AfterEffectAnimation anim = _caster.animator.currentClip.anim;
        while(anim.currentFrame < 12)
            yield return null;
        // Note: Play audio for lift off.
        GFAudioManager.instance.PlayClip(attackSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
        while(anim.currentFrame < 24)
            yield return null;
        // Note: Swoop down at target.
        Holoville.HOTween.Tweener tweener = Holoville.HOTween.HOTween.To(_caster.transform, anim.frameDuration * 8f, 
                                                                         new Holoville.HOTween.TweenParms().Prop("position", _target.transform.position + new Vector3(0f, -20f)).Ease(Holoville.HOTween.EaseType.EaseInCubic));
        // Note: When to start the defense time.
        float blockStartTime = tweener.duration - ActionEffect.DEFENSE_TIME;
        while(tweener.position < blockStartTime)
            yield return null;
        // Note: The point in which the animation already carried on past when the block star should've appeared.
        float overflow = tweener.position - blockStartTime;
        // Note: Start the bonus check for however much into the timer we were before we were to start showing the star.
        StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
        // Note: If it needs blocking, show the star.
        if(checkForBonusTap)
        {
            // Note: Make sure the star follows through to the end of the defense time on the next rendered frame.
            // And that the overflow from overshooting blockStartTime is taken off
            tapStar.Show(_target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
        }
        // Note: Wait for the tween to finish.
        while(!tweener.isComplete)
            yield return null;
        // Note: Burn the target dependent on whether the hit was blocked or not.
        HitTarget(_caster, _target, damageModifier, true, true);
        projectileTarget.Hide();
        // Burn only after an unblocked hit, at burnChance per hit.
        if(!lastHitBlocked && UnityEngine.Random.value <= burnChance)
        {
            _target.AddStatusEffect(typeof(Burn), burnTurns, string.Empty);
        }
        while(anim.currentFrame < 41)
            yield return null;
        // Note: Rise back to starting position.
        Holoville.HOTween.HOTween.To(_caster.transform, anim.frameDuration * 26f, 
                                     new Holoville.HOTween.TweenParms().Prop("position", startPosition).Ease(Holoville.HOTween.EaseType.EaseInOutSine));
        while(anim.isPlaying)
            yield return null;
        _caster.animator.PlayDefault(true);
    }

    protected override void EarlyBonusTap()
    {
        base.EarlyBonusTap();

        if(_target.properties.canBlock)
        {
            ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage", false).Show(BattleMessageType.Negative, "TOO_EARLY", _target.center);
        }
    }

    protected override void LateBonusTap()
    {
        base.LateBonusTap();

        if(_target.properties.canBlock)
        {
            ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage", false).Show(BattleMessageType.Negative, "TOO_LATE", _target.center);
        }
    }

    protected override void Reset() {
        base.Reset();

        ObjectPool.PoolObject2(tapStar.gameObject, false);
        tapStar = null;
    }
}

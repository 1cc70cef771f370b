using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Boss shot that can paralyze; blocking is skipped for targets already paralyzed.
/// </summary>
public class RedBossBlueAttack : ActionEffect
{
    public AudioClip attackSound;
    public float attackSoundDelay;
    private RedBossBC redBoss;
    private BattleCharacter target;
    private AEAnimationControllerTk2dNew projectile;
    private TapStar tapStar;
    private ProjectileTarget projectileTarget;

    public float damageModifier = 1f;
    public float paralyzeChance = 1f;
    public int numTurns = 2;

    public RedBossBlueAttack()
    {
    }

    public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
    {
        base.Init(caster, targets, battleController, action);

        redBoss = _caster as RedBossBC;
        target = _targets[0];
        projectile = ObjectPool.instance.GetObjectByComponent<AEAnimationControllerTk2dNew>("RedBossBlueProjectile", false);
        // Starts 118 units ahead of the boss in the way it faces and 52 above.
        projectile.transform.position = redBoss.transform.position + new Vector3(redBoss.direction.directionVector.x * 118f, 52f);
        tapStar = ObjectPool.instance.GetObjectByComponent<TapStar>("Gui_Star_Tap", false);
        projectileTarget = (ProjectileTarget) ObjectPool.instance.GetObjectByComponent<ProjectileTarget>("Projectile_Target", false);
    }

    public override IEnumerator Play()
    {
        // Note: Uses the first frame timer to ensure it appears on time and "dies down" by the time the player can actually tap.
        float timeToHit = 47f * _caster.animator.GetClipByName("attack_blue").anim.frameDuration;
        timeToHit += projectile.currentAnim.frameDuration * 10;
        GFAudioManager.instance.PlayClip(GameSettings.instance.starAppearSound, 1f, false, timeToHit + GameSettings.instance.starAppearStartOffset, 128, GFAudioManager.SFX_GROUP);
        projectileTarget.transform.position = target.transform.position;
        projectileTarget.Show();
        redBoss.animator.Play("attack_blue", false, true, false);
        GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
        projectile.gameObject.SetActive(true);
        projectile.PlayDefault(true);
        AEAnimationTk2d anim = redBoss.animator.currentAnim;
        while(anim.currentFrame < 47)
            yield return null;
        // Note: Send the projectile at the target.
        Holoville.HOTween.Tweener tween = Holoville.HOTween.HOTween.To(projectile.transform, projectile.currentAnim.frameDuration * 10f, 
            new Holoville.HOTween.TweenParms().Prop("position", target.center).Ease(Holoville.HOTween.EaseType.Linear));
        // Note: When to start the defense time.
        float blockStartTime = tween.duration - ActionEffect.DEFENSE_TIME;
        while(tween.position < blockStartTime)
            yield return null;
        // Note: The point in which the animation already carried on past when the block star should've appeared.
        float overflow = tween.position - blockStartTime;
        // Note: If the target can't block, we don't want to catch the tap for it.
        if(!target.properties.isParalyzed)
        {
            // Note: Start the bonus check for however much into the timer we were before we were to start showing the star.
            StartBonusCheck(ActionEffect.DEFENSE_TIME - overflow, true);
            // Note: If it needs blocking, show the star.
            if(checkForBonusTap)
            {
                // Note: Make sure the star follows through to the end of the defense time on the next rendered frame.
                // And that the overflow from overshooting blockStartTime is taken off
                tapStar.Show(target, ActionEffect.DEFENSE_TIME - overflow, this, TapStarType.Defensive);
            }
        }
        // Note: Wait for the tween to finish.
        yield return StartCoroutine(tween.WaitForCompletion());
        // Note: Paralyze the target dependent on whether the hit was blocked or not.
        HitTarget(_caster, target, damageModifier, true, true);
        projectile.gameObject.SetActive(false);
        projectileTarget.Hide();
        if(!lastHitBlocked && UnityEngine.Random.value <= paralyzeChance)
        {
            // One extra turn is added to numTurns, as with mesmerize.
            target.AddStatusEffect(typeof(Paralyze), numTurns + 1, string.Empty);
        }
        // Note: Wait for the animation to complete.
        while(anim.isPlaying)
            yield return null;
    }

    protected override void EarlyBonusTap()
    {
        base.EarlyBonusTap();
        if(target.properties.canBlock)
        {
            ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage", false).Show(BattleMessageType.Negative, "TOO_EARLY", target.center);
        }
    }

    protected override void LateBonusTap()
    {
        base.LateBonusTap();
        if(target.properties.canBlock)
        {
            ObjectPool.instance.GetObjectByComponent<BattleMessage>("BattleMessage", false).Show(BattleMessageType.Negative, "TOO_LATE", target.center);
        }
    }

    protected override void Reset()
    {
        base.Reset();
        // The projectile target is only hidden, not pooled, here.
        ObjectPool.PoolObject2(projectile.gameObject, false);
        projectile = null;
        ObjectPool.PoolObject2(tapStar.gameObject, false);
        tapStar = null;
    }
}

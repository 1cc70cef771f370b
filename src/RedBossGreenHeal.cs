/*
 * Heals the first target by healAmount during the red boss's green attack clip, alongside a pooled
 * effect shown at the boss. Init places the effect and Reset pools it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RedBossGreenHeal : ActionEffect
{
    public AudioClip attackSound;
    public float attackSoundDelay;
    private RedBossBC redBoss;
    private BattleCharacter target;
    private AEAnimationControllerTk2dNew healFX;
    /// <summary>
    /// Passed unchanged to target.Heal.
    /// </summary>
    public int healAmount = -1;

    public RedBossGreenHeal()
    {
    }

    public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
    {
        base.Init(caster, targets, battleController, action);

        redBoss = _caster as RedBossBC;
        // Only the first entry of the targets list is used; an empty list would throw here.
        target = _targets[0];
        healFX = ObjectPool.instance.GetObjectByComponent<AEAnimationControllerTk2dNew>("RedBossGreenHealFX", false);
        healFX.transform.position = redBoss.transform.position;
    }

    public override IEnumerator Play()
    {
        base.StartCoroutine(base.Play());
        redBoss.animator.Play("attack_green", false, true, false);
        GFAudioManager.instance.PlayClip(attackSound, 1f, false, attackSoundDelay, 128, GFAudioManager.SFX_GROUP);
        healFX.gameObject.SetActive(true);
        healFX.PlayDefault(true);
        // Captured after Play, so the frame checks follow the attack_green clip.
        AEAnimationTk2d anim = redBoss.animator.currentAnim;
        while(anim.currentFrame < 23)
            yield return null;
        // Note: Heal the target.
        target.Heal(healAmount);
        while(anim.isPlaying)
            yield return null;
    }

    protected override void Reset()
    {
        base.Reset();

        // The effect is pooled and its reference cleared so Reset does not reuse it.
        ObjectPool.PoolObject2(healFX.gameObject, false);
        healFX = null;
    }
}

/*
 * Plays the flying caster's fly-up sequence with a sound, and Play ends when that sequence does;
 * Init sets flyingBC, which is null for a caster that is not a FlyingBC.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RedBatFlyUp : ActionEffect
{
    public AudioClip flyUpSound;

    private FlyingBC flyingBC;

    public RedBatFlyUp()
    {
    }

    public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
    {
        base.Init(caster, targets, battleController, action);

        flyingBC = _caster as FlyingBC;
    }

    public override IEnumerator Play()
    {
        base.StartCoroutine(base.Play());
        flyingBC.PlayFlyUp();
        GFAudioManager.instance.PlayClip(flyUpSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
        yield return base.StartCoroutine(flyingBC.WaitForCurrentSequence());
    }
}

/*
 * Gives the red boss a random new color from a fixed list after a half-second pause, playing its
 * color shift and ending when that sequence completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RedBossColorShift : ActionEffect
{
    public AudioClip attackSound;
    public float attackSoundDelay;
    private RedBossBC redBoss;
    private static List<CharacterColor> characterColorList = new List<CharacterColor>{
        CharacterColor.Blue,
        CharacterColor.Green,
        CharacterColor.Indigo,
        CharacterColor.Orange,
        CharacterColor.Red
    };

    public RedBossColorShift()
    {
    }

    public override void Init(BattleCharacter caster, List<BattleCharacter> targets, BattleController battleController, IAction action)
    {
        base.Init(caster, targets, battleController, action);
        redBoss = _caster as RedBossBC;
    }

    public override IEnumerator Play()
    {
        base.StartCoroutine(base.Play());
        yield return new WaitForSeconds(0.5f);
        // Range excludes the maximum, so the index is 0 to 4.
        int newIndex = UnityEngine.Random.Range(0, characterColorList.Count);
        // A roll matching the current color moves to the next entry, wrapping at the end. Example:
        // Red at 4 gives 5, then 0, Blue. The color after the current one is therefore chosen with
        // chance 2/5.
        if(characterColorList[newIndex].Equals(redBoss.color))
        {
            ++newIndex;
            if(newIndex >= characterColorList.Count)
            {
                newIndex = 0;
            }
        }
        redBoss.PlayColorShift(characterColorList[newIndex]);
        // Run on the battle controller, which keeps the wait going.
        yield return _battleController.StartCoroutine(redBoss.WaitForCurrentSequence());
    }
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

/// <summary>
/// Class modelling the BagelSandwich item action effect.
/// </summary>
public class BagelSandwichItemEffect : ItemActionEffect
{
	// Offset of where the bagelSandwich goes with respect to the main room
	public Vector3 roomOffset = Vector3.zero;
	
	// Extra threat for enemy threat meters if bacelSandwich
	public int threatOnAdd = 1000;

    /// <summary>
    /// Plays the item effect
    /// </summary>
    public override IEnumerator Play()
    {
        yield return StartCoroutine(base.Play());

        if (_battleController == null)
        {
            yield return StartCoroutine(PlayOutOfBattle());
        }
        else
        {
            yield return StartCoroutine(PlayInBattle());
        }

        yield return StartCoroutine(CloseBackpack());
    }

    /// <summary>
    /// Plays the in battle behaviour.
    /// </summary>
    private IEnumerator PlayInBattle()
    {
        itemSprite.gameObject.SetActive(false);

        BagelSandwichBC bagelSandwich = ObjectPool.instance.GetObjectByComponent<BagelSandwichBC>("BagelSandwich", false);
        // Spawns 32 units above and 20 units ahead of the leader, in the leader's facing
        // direction.
        bagelSandwich.transform.position = GameController.instance.leader.transform.position + new Vector3(20f * GameController.instance.leader.battleChar.direction.directionVector.x, 32f, 0f);
        // Faces the same way as the first player; needs at least one player in the battle
        // controller.
        bagelSandwich.direction.direction = _battleController.players[0].direction.direction;
        bagelSandwich.gameObject.SetActive(true);

        // Tween bagel sandwich into combat room
        Tweener tween = HOTween.To(bagelSandwich.transform, 1.383f, new TweenParms().Prop("position", GameController.instance.curRoom.transform.position + roomOffset).Ease(EaseType.EaseOutSine));

        // Add bagelSandwich as an additional player
        _battleController.AddSecondaryPlayer(bagelSandwich);

        // Increase threat for all enemy threat meters
        int len = _battleController.enemies.Count;
        // Added after AddSecondaryPlayer so enemies immediately prefer the new ally; enemies
        // without a threat meter are skipped.
        for (int i = 0; i < len; i++)
        {
            if (_battleController.enemies[i].threatMeter != null)
            {
                _battleController.enemies[i].threatMeter.AddThreat(bagelSandwich, threatOnAdd);
            }
        }

        // The ally joins the battle and gains threat before its entry tween finishes; only the
        // wait comes last.
        yield return StartCoroutine(tween.WaitForCompletion());
    }

    /// <summary>
    /// Plays the out of battle behaviour.
    /// </summary>
    private IEnumerator PlayOutOfBattle()
    {
        yield break;
    }
}

/*
 * A battle character that can become stealthy by fading its animator color to stealthAlpha and
 * back, and that keeps the items it steals. The stealth sequences set properties.isStealthed at
 * once and tween the alpha over the length of the animation. A hit clears stealth instantly, and
 * death scatters every stolen item as loot before the base death finish runs.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThiefBC : BattleCharacter
{
    public float stealthAlpha = 0.2f;

    public AudioClip stealthActivateSound;
    public AudioClip stealthDeactivateSound;

    protected Tweener stealthTween;

    private List<Item> stolenItems = new List<Item>();
    
    public void PlayStealthActivate()
    {
        if (ignoreSequences)
        {
            return;
        }

        StopCurrentSequence(true);

        curSequence = PlayStealthActivateSequence();
        finishSequence = FinishStealthActivate;
        BattleController.instance.StartCoroutine(curSequence);
    }
    protected IEnumerator PlayStealthActivateSequence()
    {
        // The flag flips at the start, before the fade, so it is already true while the character
        // is still fully visible.
        properties.isStealthed = true;
        animator.Play("invisibleDance", false, true);

        var anim = animator.currentAnim;
        GFAudioManager.instance.PlayClip(stealthActivateSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);

        Color newColor = (animator as AEAnimationControllerTk2dNew).color;
        newColor.a = stealthAlpha;
        // Fades only the alpha, to stealthAlpha (0.2 by default), linearly over the duration of
        // the current animation.
        stealthTween = HOTween.To(animator, anim.duration, new TweenParms().Prop("color", newColor).Ease(EaseType.Linear));

        yield return BattleController.instance.StartCoroutine(stealthTween.WaitForCompletion());
        stealthTween = null;

        StopCurrentSequence(true);
    }
    protected void FinishStealthActivate()
    {
        // If the sequence is stopped mid-fade, completing the tween snaps the alpha to its target
        // instead of leaving it partway.
        if (stealthTween != null)
        {
            stealthTween.Complete();
            stealthTween = null;
        }
    }

    public void PlayStealthDeactivate()
    {
        if (ignoreSequences)
        {
            return;
        }

        StopCurrentSequence(true);

        curSequence = PlayStealthDeactivateSequence();
        finishSequence = FinishStealthDeactivate;
        BattleController.instance.StartCoroutine(curSequence);
    }
    protected IEnumerator PlayStealthDeactivateSequence()
    {
        properties.isStealthed = false;
        animator.Play("invisibleDance", false, true);

        var anim = animator.currentAnim;
        GFAudioManager.instance.PlayClip(stealthDeactivateSound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);

        Color newColor = (animator as AEAnimationControllerTk2dNew).color;
        newColor.a = 1f;
        stealthTween = HOTween.To(animator, anim.duration, new TweenParms().Prop("color", newColor).Ease(EaseType.Linear));

        yield return BattleController.instance.StartCoroutine(stealthTween.WaitForCompletion());
        stealthTween = null;

        StopCurrentSequence(true);
    }
    protected void FinishStealthDeactivate()
    {
        if (stealthTween != null)
        {
            stealthTween.Complete();
            stealthTween = null;
        }
    }

    protected override IEnumerator PlayHitSequence()
    {
        // A hit ends stealth with no fade: alpha is set straight to 1 before the base hit sequence
        // runs.
        if (properties.isStealthed)
        {
            properties.isStealthed = false;

            Color newColor = (animator as AEAnimationControllerTk2dNew).color;
            newColor.a = 1;
            (animator as AEAnimationControllerTk2dNew).color = newColor;
        }

        curSequence = base.PlayHitSequence();
        yield return BattleController.instance.StartCoroutine(curSequence);
    }

    protected override void FinishDeath()
    {
        if (stolenItems.Count > 0)
        {
            // Items drop to alternating sides: the first with flip 1, the second with -1, the
            // third with 1 again.
            int flip = 1;

            int count = stolenItems.Count;
            for (int i = 0; i < count; i++)
            {
                DropItem(stolenItems[i], flip);
                flip = -flip;
            }
        }

        base.FinishDeath();
    }
    private void DropItem(Item item, int flip)
    {
        LootDrop drop = ObjectPool.instance.GetObjectByComponent<LootDrop>("ItemDrop");

        Vector3 offset = new Vector3(center.x, transform.position.y, 0);
        // The launch angle in radians is random between 0.4π and π; the flip -1 case adds 0.6π,
        // which gives a range of π to 1.6π.
        float angle = Random.Range(Mathf.PI * 0.4f, Mathf.PI);
        if (flip == -1)
        {
            angle += Mathf.PI * 0.6f;
        }
        float arcHeight = Random.Range(10f, 60f);

        // Uses the character's sorting order, so the drop draws in the same layer as the
        // character.
        drop.sortable.SetSortingOrder(animator.sortingOrder);
        drop.item = item;
        drop.Drop(offset, angle, arcHeight);
    }

    public void AddItem(Item item)
    {
        stolenItems.Add(item);
    }

    public override void Reset()
    {
        base.Reset();

        // Clears the stolen items and stealth and restores full alpha, so a reused character
        // starts visible with nothing to drop.
        stolenItems.Clear();
        properties.isStealthed = false;
        Color newColor = (animator as AEAnimationControllerTk2dNew).color;
        newColor.a = 1;
        (animator as AEAnimationControllerTk2dNew).color = newColor;
    }
}

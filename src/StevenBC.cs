/*
 * A battle character with three animation sequences (a shrug, holding up an item and closing the
 * backpack), plus a queue that shows item drop descriptions one at a time. Each Play method stops
 * the current sequence, registers a coroutine and its finish callback on the base class, and runs
 * the coroutine on BattleController.instance. The finish callbacks return the pooled objects that
 * this class took out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StevenBC : BattleCharacter
{
    /// <summary>
    /// World offset of the question mark from the character's position.
    /// </summary>
    public Vector3 questionMarkOffset = new Vector3(-2, 42, 0);

    public List<string> confusedSounds;

    private List<Item> itemDescriptionQueue = new List<Item>();

    private IEnumerator itemDescriptionSequence;
    private Transform questionMark;
    private Item holdingItem;
    private tk2dSprite itemSprite;
    
    public void PlayShrug()
    {
        if (ignoreSequences)
        {
            return;
        }

        StopCurrentSequence(true);

        curSequence = PlayShrugSequence();
        finishSequence = FinishShrug;
        BattleController.instance.StartCoroutine(curSequence);
    }
    protected IEnumerator PlayShrugSequence()
    {
        animator.Play("shrug", false, true);

        // Picks one clip name at random from confusedSounds, and skips playing while a clip tagged
        // stevenConfused is still playing, so shrugs never stack the sound.
        if (confusedSounds.Count > 0 && !GFAudioManager.instance.IsPlaying("stevenConfused"))
        {
            GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + confusedSounds[Random.Range(0, confusedSounds.Count)], GFAudioManager.SFX_GROUP, "stevenConfused");
        }

        var anim = animator.currentAnim;
        // The question mark appears once the shrug reaches frame 4, and then the sequence waits
        // for the animation to end.
        while (anim.currentFrame < 4)
        {
            yield return null;
        }

        questionMark = ObjectPool.instance.GetObjectForType("Steven_QuestionMark", false).transform;
        questionMark.position = transform.position + questionMarkOffset;

        while (anim.isPlaying)
        {
            yield return null;
        }

        StopCurrentSequence(true);
    }
    private void FinishShrug()
    {
        if (questionMark != null)
        {
            ObjectPool.PoolObject2(questionMark.gameObject);
            questionMark = null;
        }

        animator.PlayDefault(true);
    }

    public void PlayHoldUpItem(Item item)
    {
        if (ignoreSequences)
        {
            return;
        }
        // Stored before the sequence starts, because the coroutine reads it once the animation
        // reaches frame 6.
        holdingItem = item;

        StopCurrentSequence(true);

        curSequence = PlayHoldUpItemSequence();
        finishSequence = FinishHoldUpItem;
        BattleController.instance.StartCoroutine(curSequence);
    }
    protected IEnumerator PlayHoldUpItemSequence()
    {
        // Keeps the animator from going back to its default clip, so the pose is held while the
        // item is shown; PlayCloseBackpackSequence turns this back on.
        animator.returnToDefault = false;

        animator.Play("cbbp_itemSelect", false, true);

        var anim = animator.currentAnim;
        while (anim.currentFrame < 6)
        {
            yield return null;
        }

        itemSprite = ObjectPool.instance.GetObjectByComponent<tk2dSprite>("GameSpriteSprite");
        itemSprite.GetComponent<Renderer>().sortingLayerName = "UI";
        itemSprite.SetSprite(holdingItem.spriteName);
        itemSprite.scale = new Vector3(0.75f, 0.75f, 1);

        Vector3 offset = new Vector3(20, 47, 0);
        // The x offset is mirrored for a character facing the other way: a zIndexFactor below zero
        // turns 20 into -20.
        offset.x = offset.x * (animator.zIndexFactor < 0 ? -1 : 1);

        itemSprite.transform.position = transform.position + offset;
        // After the sprite is shown the sequence waits forever, so it stays current until another
        // Play call stops it.
        itemSprite.gameObject.SetActive(true);

        while (true) yield return null;
    }
    private void FinishHoldUpItem()
    {
        if (itemSprite != null)
        {
            ObjectPool.PoolObject2(itemSprite.gameObject);
            itemSprite = null;
        }

        holdingItem = null;
    }

    public void PlayCloseBackpack()
    {
        if (ignoreSequences)
        {
            return;
        }

        StopCurrentSequence(true);

        curSequence = PlayCloseBackpackSequence();
        finishSequence = FinishCloseBackpack;
        BattleController.instance.StartCoroutine(curSequence);
    }
    protected IEnumerator PlayCloseBackpackSequence()
    {
        animator.returnToDefault = true;

        animator.Play("cbbp_outro", false, true);

        var anim = animator.currentClip.anim;
        while (anim.isPlaying)
        {
            yield return null;
        }

        StopCurrentSequence(true);
    }
    private void FinishCloseBackpack()
    {
        animator.PlayDefault(false);
    }

    /// <summary>
    /// Adds the item to the queue and starts the drain coroutine only when none is running, so
    /// items queued during a display wait their turn.
    /// </summary>
    public void QueueItemDrop(Item item)
    {
        itemDescriptionQueue.Add(item);
        if (itemDescriptionSequence == null)
        {
            itemDescriptionSequence = CheckItemDescriptionQueue();
            StartCoroutine(itemDescriptionSequence);
        }
    }
    private IEnumerator CheckItemDescriptionQueue()
    {
        // Takes items oldest first. Each description is a pooled object placed at the character's
        // center and parented to it, and the next one appears only after the current one
        // deactivates itself.
        while (itemDescriptionQueue.Count > 0)
        {
            Item curItem = itemDescriptionQueue[0];
            itemDescriptionQueue.RemoveAt(0);

            ItemDropDescription itemDescription = ObjectPool.instance.GetObjectByComponent<ItemDropDescription>("ItemDrop_Description", true);
            itemDescription.nameText.text = Language.Get(curItem.itemNameKey, "ITEMS,ABILITIES,ACHIEVEMENTS");
            itemDescription.transform.position = center;
            itemDescription.transform.parent = transform;
            
            while (itemDescription.gameObject.activeSelf)
            {
                yield return null;
            }
        }

        // Cleared after the queue empties, so the next QueueItemDrop starts a new coroutine.
        itemDescriptionSequence = null;
    }
}

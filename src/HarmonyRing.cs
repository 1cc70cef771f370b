/*
 * Shows a character's harmony as a circular mask whose angle follows the hit-point percentage. The
 * angle is re-read every frame instead of through events. FlashRing pulses both fill halves to a
 * color at the same time with a looping HOTween sequence. The sequence clears itself when it
 * finishes, and WaitForFlashCompletion lets a coroutine wait for that.
 */
using UnityEngine;
using System.Collections;

using Holoville.HOTween;

public class HarmonyRing : MonoBehaviour
{
    public tk2dSprite harmonyBG;
    public tk2dSprite harmonyFillLeft;
    public tk2dSprite harmonyFillRight;
    public Transform harmonyFill;
    public RadialMask radialMask;

    /// <summary>
    /// Non-null only while a flash is running. FlashComplete resets it to null.
    /// </summary>
    private Sequence _flashSequence;

    private PlayerCharacter _playerCharacter;

    private void OnDisable()
    {
        // Finishes any flash and restores the background sprite and the fill, so the ring shows
        // normally when enabled again.
        if (_flashSequence != null) _flashSequence.Complete();

        harmonyBG.SetSprite("gui_action_harmony_bg");
        harmonyFill.gameObject.SetActive(true);
    }
	
    public void FlashRing(Color color, int count = 2)
    {
        if (_flashSequence != null) _flashSequence.Complete();

        // count * 2 yoyo loops give count flashes out and back. Both tweens are inserted at time 0
        // so the left and right halves change together.
        _flashSequence = new Sequence(new SequenceParms().
                                                        Loops(count * 2, LoopType.Yoyo).
                                                        OnComplete(FlashComplete));

        _flashSequence.Insert(0, HOTween.To(harmonyFillLeft, 0.2f, new TweenParms().
                                                                    Prop("color", color).
                                                                    Ease(EaseType.Linear)));

        _flashSequence.Insert(0, HOTween.To(harmonyFillRight, 0.2f, new TweenParms().
                                                                    Prop("color", color).
                                                                    Ease(EaseType.Linear)));

        _flashSequence.Play();
    }

    /// <summary>
    /// Yields each frame until the current flash clears the field. It ends immediately if no flash
    /// is running.
    /// </summary>
    public IEnumerator WaitForFlashCompletion()
    {
        while (_flashSequence != null)
        {
            yield return null;
        }
    }

    private void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (_playerCharacter == null) return;

        // Maps hit points to degrees: 50 percent gives a 180-degree mask.
        radialMask.angle = 360 * _playerCharacter.battleChar.stats.hitPointsPercent;
    }

    private void FlashComplete()
    {
        _flashSequence = null;
    }

    public PlayerCharacter playerCharacter
    {
        get
        {
            return _playerCharacter;
        }
        set
        {
            if (value == _playerCharacter) return;
            // Refreshes right away, so the mask is correct before the next Update.
            _playerCharacter = value;
            Refresh();
        }
    }
}

/*
 * Runs a three-round timing minigame. A bell line sweeps back and forth, and the player clicks
 * while it overlaps a randomly placed hit sprite. Each round fills one of three bell slots with a
 * success or a wrong sprite. On a hit, the next round uses a smaller hit sprite. PlayBellRounds is
 * the coroutine that drives the whole game, and numBellsHit gives the score after it ends.
 * OnDisable restores the slots, the hit sprite and the line position, so the GUI can be shown
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;

public class AmethystPurplePumaGUI : MonoBehaviour
{
    /// <summary>
    /// Hit sprite names go from large to small; hitSpriteIndex selects the current one.
    /// </summary>
    private static List<string> hitSprites = new List<string>() { "purplepuma_gui_hitlarge", "purplepuma_gui_hitmedium", "purplepuma_gui_hitsmall" };

    public Animator animator;
    public Transform bellLine;
    public tk2dSprite hitSprite;
    public tk2dSprite bellFillLeft;
    public tk2dSprite bellFillCenter;
    public tk2dSprite bellFillRight;
    public List<AudioClip> bellSounds;
    public AudioClip finalBellSound;

    public float bellLineSpeed = 1.0f;

    /// <summary>
    /// The bell line's starting local position, captured in Awake so OnDisable can put the line
    /// back there after the sweep tween has moved it.
    /// </summary>
    private Vector3 bellLineOrigin;
    private int hitSpriteIndex;
    /// <summary>
    /// The left, center and right fill slots, indexed by round number (0 to 2).
    /// </summary>
    private List<tk2dSprite> bellFillSprites;
    private int _numBellsHit;

    private void Awake()
    {
        bellFillSprites = new List<tk2dSprite>() { bellFillLeft, bellFillCenter, bellFillRight };
        bellLineOrigin = bellLine.localPosition;
    }

    private void OnDisable()
    {
        bellFillLeft.gameObject.SetActive(false);
        bellFillCenter.gameObject.SetActive(false);
        bellFillRight.gameObject.SetActive(false);

        hitSpriteIndex = 0;
        // Resets to the largest hit sprite so the next game starts at full size.
        hitSprite.SetSprite(hitSprites[hitSpriteIndex]);
        hitSprite.gameObject.SetActive(false);

        bellLine.localPosition = bellLineOrigin;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        animator.Play("Outro");
    }

    /// <summary>
    /// Yields until all three rounds, the outro and the deactivation are done. Any caller that
    /// reads numBellsHit should wait for it to finish first.
    /// </summary>
    public IEnumerator PlayBellRounds()
    {
        _numBellsHit  = 0;

        Vector3 newPos = bellLine.localPosition;
        newPos.x = 78;

        // Speed-based looping yoyo, so bellLineSpeed is in units per second and the line bounces
        // between its current x and 78 until it is killed.
        Tweener tween = HOTween.To(bellLine, bellLineSpeed, new TweenParms().
                                                            Prop("localPosition", newPos).
                                                            Loops(-1, LoopType.Yoyo).
                                                            SpeedBased());

        int hitCount = 0;

        while (hitCount < 3)
        {
            // Halved here, so curSize.x holds half the sprite width and is used both to keep the
            // sprite inside ±80.5 and as the hit tolerance.
            Vector3 curSize = hitSprite.GetBounds().size;
            curSize.x *= 0.5f;
            // For example, a 20-wide sprite gives a half width of 10 and a placement range of
            // -70.5 to 70.5.
            float minX = -(80 + 0.5f) + curSize.x;
            float maxX = (80 + 0.5f) - curSize.x;

            newPos = hitSprite.transform.localPosition;
            newPos.x = UnityEngine.Random.Range(minX, maxX);
            hitSprite.transform.localPosition = newPos;

            hitSprite.gameObject.SetActive(true);

            // Waits at least one frame, then polls until there is a click made while the game is
            // not paused. Clicks while paused are ignored.
            while (true)
            {
                yield return null;
                if (!PauseManager.instance.isPaused && Input.GetMouseButtonDown(0))
                {
                    break;
                }
            }

            // Pause the tween
            tween.Pause();

            // A hit means the line's x lies within the hit sprite's center ± its half width. With
            // the sprite at 30 and half width 10, any line x from 20 to 40 counts.
            if (bellLine.localPosition.x >= hitSprite.transform.localPosition.x - curSize.x &&
                bellLine.localPosition.x <= hitSprite.transform.localPosition.x + curSize.x)
            {
                // Yes!
                _numBellsHit++;

                bellFillSprites[hitCount].SetSprite("purplepuma_gui_bellfill");
                bellFillSprites[hitCount].gameObject.SetActive(true);

                // Plays the clip matching this hit's order (the first hit plays bellSounds[0]),
                // but only if the list has that many clips.
                if (bellSounds.Count > _numBellsHit - 1)
                {
                    // Play sound
                    GFAudioManager.instance.PlayClip(bellSounds[_numBellsHit - 1],
                                                            1.0f,
                                                            false,
                                                            0.0f,
                                                            128,
                                                            GFAudioManager.SFX_GROUP);
                }

                tk2dTintAdapter adapter = hitSprite.GetComponent<tk2dTintAdapter>();
                adapter.tintColor = new Color(1, 1, 1, 0);

                // Six 0.06-second yoyo legs make a 0.36-second blink, the same length as the pause
                // on a miss.
                Tweener blinkTween = HOTween.To(adapter, 0.06f, new TweenParms().
                                                            Prop("tintColor", Color.white).
                                                            Loops(6, LoopType.Yoyo).
                                                            Ease(EaseType.Linear));

                yield return StartCoroutine(blinkTween.WaitForCompletion());

                hitSpriteIndex++;
                // Advances to a smaller sprite only if another round follows. After the third hit
                // the index reaches 3, which is past the end of the three-name list.
                if (hitCount + 1 < 3)
                    hitSprite.SetSprite(hitSprites[hitSpriteIndex]);
            }
            else
            {
                bellFillSprites[hitCount].SetSprite("purplepuma_gui_wrong");
                bellFillSprites[hitCount].gameObject.SetActive(true);

                yield return new WaitForSeconds(0.36f);
            }

            // Restarts the sweep that was paused while this round's result was shown.
            tween.Play();

            hitCount++;
        }

        tween.Kill();

        yield return new WaitForSeconds(0.25f);

        // Play sound
        GFAudioManager.instance.PlayClip(finalBellSound,
                                        1.0f,
                                        false,
                                        0.0f,
                                        128,
                                        GFAudioManager.SFX_GROUP);

        animator.Play("Outro");

        yield return new WaitForSeconds(0.25f);

        gameObject.SetActive(false);
    }

    public int numBellsHit
    {
        get
        {
            return _numBellsHit;
        }
    }
}

/*
 * Runs a timed tapping meter. Each tap lengthens a fill bar, and the bar shrinks steadily over
 * time. The countdown only starts at the first tap, and when it ends the bar's end position is
 * compared with the good and great lines to give a rating. RunTapMeter is the coroutine that
 * drives this; the Tapped event fires on each counted tap, and rating holds the result once the
 * coroutine ends.
 */
using UnityEngine;
using System.Collections;

using Holoville.HOTween;

public class AmethystSpinAttackGUI : MonoBehaviour
{
    public Animator animator;
    public tk2dSlicedSprite bar;
    public tk2dSlicedSprite fill;
    public tk2dSprite timerSprite;
    public Transform goodLine;
    public Transform greatLine;
    public float reductionRate;
    public float tapAmount;
    public AudioClip tapSound;

    public float duration = 3.0f;

    /// <summary>
    /// The fill's authored width, captured in Awake before the fill is zeroed. It is the cap for
    /// tapping.
    /// </summary>
    private float maxFillWidth;

    private AmethystSpinAttackRating _rating;

    private void Awake()
    {
        maxFillWidth = fill.dimensions.x;
        fill.dimensions = new Vector2(0, fill.dimensions.y);
        fill.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        fill.color = Color.white;
        fill.dimensions = new Vector2(0, fill.dimensions.y);
        fill.gameObject.SetActive(false);


        // Restores the timer bar to its full 100-wide scale for the next run.
        timerSprite.scale = new Vector3(100, 4, 1);
        timerSprite.gameObject.SetActive(false);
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
    /// The fill loses reductionRate units per second, gains tapAmount per tap up to maxFillWidth,
    /// and never drops below zero.
    /// </summary>
    public IEnumerator RunTapMeter()
    {
        float fillX = 0;

        bool firstTap = false;

        fill.gameObject.SetActive(true);
        timerSprite.gameObject.SetActive(true);

        float timer = duration;

        while (timer > 0)
        {
            Vector2 newDimensions = fill.dimensions;
            newDimensions.x = Mathf.Max(0, newDimensions.x - (reductionRate * Time.deltaTime));

            // Mobile
            bool isTap = false;

            // On Android and iOS, a touch that began this frame counts as a tap. On every other
            // platform, a left mouse press counts. Input made while paused never counts.
            if (Application.platform == RuntimePlatform.Android ||
                Application.platform == RuntimePlatform.IPhonePlayer)
            {
                foreach(Touch touch in Input.touches)
                {
                    if (!PauseManager.instance.isPaused &&
                        touch.phase == TouchPhase.Began) 
                    {
                        isTap = true;
                        break;
                    }
                }
            }
            else
            {
                if (!PauseManager.instance.isPaused && Input.GetMouseButtonDown(0)) isTap = true;
            }

            // Dely timer until first tap
            if (isTap)
            {
                if (!firstTap) firstTap = true;

                newDimensions.x = Mathf.Min(maxFillWidth, newDimensions.x + tapAmount);
                OnTapped();

                GFAudioManager.instance.PlayClip(tapSound,
                                                1.0f,
                                                false,
                                                0.0f,
                                                128,
                                                GFAudioManager.SFX_GROUP);
            }
            fill.dimensions = newDimensions;

            // The bar's right end in local space. It is compared against the line positions both
            // for the color and for the final rating.
            fillX = fill.transform.localPosition.x + fill.dimensions.x;

            if (fillX >= greatLine.localPosition.x)
                fill.color = Color.red;
            else if (fillX >= goodLine.localPosition.x)
                fill.color = Color.yellow;
            else
                fill.color = Color.white;

            // Update timer
            if (firstTap)
            {
                // Once the first tap has happened, the timer shrinks the bar proportionally. With
                // duration 3 and 1.5 seconds left, the scale x is 50.
                timer -= Time.deltaTime;
                timerSprite.scale = new Vector3(100 * (timer / duration), 4, 1);
            }

            yield return null;
        }

        timerSprite.gameObject.SetActive(false);

        // Uses fillX from the last frame of the loop: at or past greatLine is Great, at or past
        // goodLine is Good, and anything else is Bad.
        _rating = fillX >= greatLine.localPosition.x ? AmethystSpinAttackRating.Great :
                fillX >= goodLine.localPosition.x ? AmethystSpinAttackRating.Good : AmethystSpinAttackRating.Bad;
    }

    protected void OnTapped()
    {
        if (Tapped != null) Tapped();
    }

    public event System.Action Tapped;

    public AmethystSpinAttackRating rating
    {
        get
        {
            return _rating;
        }
    }
}

/*
 * Shows a floating battle message of one of five types. Setting type runs Refresh, which hides all
 * five text meshes, picks the matching mesh and animator, sets the self-destruct time and reveals
 * that one mesh. Each Show overload sets the type, optionally text and position, and then
 * activates the object. Activation triggers OnEnable, which plays the side animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleMessage : MonoBehaviour
{
    /// <summary>
    /// Static, so the flag is shared by every instance and successive messages alternate sides no
    /// matter which object shows them.
    /// </summary>
    static bool showLeft = true;

    /// <summary>
    /// Language keys looked up in the "MENUS,GUI" group. One is picked at random each time a
    /// positive message is shown with a position.
    /// </summary>
    static List<string> positiveMessages = new List<string>
    {
        "NICE",
        "PERFECT",
        "NEATO_BURRITO",
        "NEATO",
        "SO_COOL",
        "AWESOME"
    };

    public SelfDestruct selfDestruct;
    public tk2dTextMesh positiveTextMesh;
    public tk2dTextMesh negativeTextMesh;
    public tk2dTextMesh luckyTextMesh;
    public tk2dTextMesh otherTextMesh;
    public tk2dTextMesh escapeTextMesh;
    public Animator positiveAnimator;
    public Animator negativeAnimator;
    public Animator luckyAnimator;
    public Animator otherAnimator;
    public Animator escapeAnimator;

    tk2dTextMesh _curTextMesh;
    Animator _curAnimator;
    BattleMessageType _type = BattleMessageType.Positive;

    protected void Awake()
    {
        Refresh();
    }

    protected void OnEnable()
    {
        // Runs when Show activates the object, after the type setter has chosen _curAnimator. The
        // flip afterwards makes the next message use the other side.
        _curAnimator.Play(showLeft ? "Left" : "Right");
        showLeft = !showLeft;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Show(BattleMessageType type)
    {
        this.type = type;
        Show();
    }

    public void Show(BattleMessageType type, Vector3 position)
    {
        this.type = type;
        if (type == BattleMessageType.Positive)
            _curTextMesh.text = Language.Get(positiveMessages[Random.Range(0, positiveMessages.Count)], "MENUS,GUI");

        transform.position = position;
        Show();
    }

    public void Show(BattleMessageType type, string messageKey, Vector3 position)
    {
        this.type = type;
        _curTextMesh.text = Language.Get(messageKey, "MENUS,GUI");
        transform.position = position;
        Show();
    }

    /// <summary>
    /// Every mesh is hidden first so that, after a type change, only the newly selected mesh stays
    /// visible.
    /// </summary>
    void Refresh()
    {
        positiveTextMesh.gameObject.SetActive(false);
        negativeTextMesh.gameObject.SetActive(false);
        luckyTextMesh.gameObject.SetActive(false);
        otherTextMesh.gameObject.SetActive(false);
        escapeTextMesh.gameObject.SetActive(false);

        switch(_type)
        {
            case BattleMessageType.Positive:
                _curTextMesh = positiveTextMesh;
                _curAnimator = positiveAnimator;
                selfDestruct.time = 1.5f;
                break;

            case BattleMessageType.Negative:
                _curTextMesh = negativeTextMesh;
                _curAnimator = negativeAnimator;
                selfDestruct.time = 1.5f;
                break;

            case BattleMessageType.Lucky:
                _curTextMesh = luckyTextMesh;
                _curAnimator = luckyAnimator;
                selfDestruct.time = 1.5f;
                break;

            case BattleMessageType.Other:
                _curTextMesh = otherTextMesh;
                _curAnimator = otherAnimator;
                // Other messages last 1.667 and Escape messages last 2, compared with 1.5 for the
                // first three types.
                selfDestruct.time = 1.667f;
                break;

            case BattleMessageType.Escape:
                _curTextMesh = escapeTextMesh;
                _curAnimator = escapeAnimator;
                selfDestruct.time = 2f;
                break;
        }

        _curTextMesh.gameObject.SetActive(true);
    }

    public BattleMessageType type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
            Refresh();
        }
    }
}

/*
 * One gem socket of the puzzle door, which remembers through its own guid trigger whether its gem
 * has been placed. On load, a filled socket is shown complete at once with no animation. Activate
 * marks it filled, saves the trigger and turns off its collider so it takes no more clicks, while
 * PlayActivate gives the sound and animation separately.
 */
using UnityEngine;

public class PuzzleDoor1Arm : MonoBehaviour
{
    public string guid = string.Empty;
    public Animator animator;
    public tk2dSprite armSprite;
    public tk2dSprite gemHoleSprite;
    public tk2dSlicedSprite gemHoleLineSprite;
    public tk2dSprite gemSprite;
    public tk2dSlicedSprite lineSprite;
    public tk2dUIItem uiItem;
    public float lineHeight;

    [SerializeField]
    private PuzzleDoor1ArmType _type;

    private bool _isActivated;

    void Awake()
    {
        if (uiItem == null) {
            uiItem = GetComponent<tk2dUIItem>();
        }

        Refresh();
    }
    /// <summary>
    /// Restores a saved filled state: the gem and line are shown, the line is stretched to
    /// lineHeight on both the sprite and its animation adapter, and the collider is disabled.
    /// </summary>
    void Start()
    {
        if (PlayerGameState.instance.IsTriggerSet(guid)) {
            _isActivated = true;
            animator.enabled = false;
            gemSprite.gameObject.SetActive(true);
            lineSprite.gameObject.SetActive(true);
            Vector2 dims = lineSprite.dimensions;
            dims.y = lineHeight;
            lineSprite.dimensions = dims;
            lineSprite.GetComponent<tk2dAnimationAdapter>().dimensions = dims;
            uiItem.GetComponent<Collider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Repeated calls do nothing once the arm is filled, so the trigger is saved only once.
    /// </summary>
    public void Activate()
    {
        if (_isActivated) return;

        _isActivated = true;
        PlayerGameState.instance.SetTrigger(guid, true);
        uiItem.GetComponent<Collider2D>().enabled = false;
    }

    public void PlayActivate()
    {
        GFAudioManager.instance.PlayClip("sfx_stage_puzzledoor_gemstoneplace", 1f, false, 0, 128, GFAudioManager.SFX_GROUP);
        animator.Play("Activate");
    }

    /// <summary>
    /// For each sprite with a negative SortingOrder, flips the order positive, rebuilds the sprite,
    /// then flips it back. The sprite ends with its original order but is built once with the
    /// positive value. gemHoleLineSprite is the only sprite that may be absent.
    /// </summary>
    private void Refresh()
    {
        if (armSprite.SortingOrder < 0) {
            armSprite.SortingOrder = -armSprite.SortingOrder;
            armSprite.ForceBuild();
            armSprite.SortingOrder = -armSprite.SortingOrder;
        }

        if (gemHoleSprite.SortingOrder < 0) {
            gemHoleSprite.SortingOrder = -gemHoleSprite.SortingOrder;
            gemHoleSprite.ForceBuild();
            gemHoleSprite.SortingOrder = -gemHoleSprite.SortingOrder;
        }

        if (gemHoleLineSprite != null && gemHoleLineSprite.SortingOrder < 0) {
            gemHoleLineSprite.SortingOrder = -gemHoleLineSprite.SortingOrder;
            gemHoleLineSprite.ForceBuild();
            gemHoleLineSprite.SortingOrder = -gemHoleLineSprite.SortingOrder;
        }

        if (gemSprite.SortingOrder < 0) {
            gemSprite.SortingOrder = -gemSprite.SortingOrder;
            gemSprite.ForceBuild();
            gemSprite.SortingOrder = -gemSprite.SortingOrder;
        }

        if (lineSprite.SortingOrder < 0) {
            lineSprite.SortingOrder = -lineSprite.SortingOrder;
            lineSprite.ForceBuild();
            lineSprite.SortingOrder = -lineSprite.SortingOrder;
        }
    }

    #region Properties

    public bool isActivated { get { return _isActivated; } }

    public PuzzleDoor1ArmType type {
        get { return _type; }
        set {
            if (value == _type) return;
            _type = value;
            Refresh();
        }
    }

    #endregion

}

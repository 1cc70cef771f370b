/*
 * Shows one badge slot. Setting the badge property stores it and calls Refresh, which hides the
 * badge sprite and "new" label while the slot is empty. Otherwise it sets the sprite, shows the
 * label until the inventory reports the badge as viewed, dims an equipped badge and disables its
 * UI item.
 */
using UnityEngine;

public class BadgeContentItem : MonoBehaviour
{
    public tk2dSprite slotSprite;
    public tk2dSprite badgeSprite;
    public tk2dAnimationAdapter animationAdapter;
    public tk2dTextMesh newText;
    public tk2dUIItem uiItem;
    public tk2dUITweenItem tweenItem;
    public Animator animator;
    public tk2dUIAppleTVButton appleTVButton;
    Badge _badge;

    void Awake()
    {
        newText.gameObject.SetActive(false);
        Refresh();
    }

    void Refresh()
    {
        if(_badge == null)
        {
            badgeSprite.gameObject.SetActive(false);
            newText.gameObject.SetActive(false);
        }
        else
        {
            badgeSprite.gameObject.SetActive(true);
            badgeSprite.SetSprite(_badge.spriteName);
            newText.gameObject.SetActive(!PlayerInventory.instance.HasViewedItem(_badge));

            Color avatarColor = animationAdapter.color;
            // An equipped badge is drawn at alpha 0.3 and an unequipped one at full opacity,
            // keeping the other color channels.
            avatarColor.a = _badge.isEquipped ? 0.3f : 1f;
            animationAdapter.color = avatarColor;

            // Turning the UI item off keeps an equipped badge from being selected again.
            uiItem.enabled = !_badge.isEquipped;
        }
    }

    public Badge badge
    {
        get
        {
            return _badge;
        }
        set
        {
            _badge = value;
            Refresh();
        }
    }
}

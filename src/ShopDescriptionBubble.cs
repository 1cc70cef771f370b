/*
 * A bubble that shows a shop item's name, icon, description and cost, with a buy button. Show
 * cancels any running coroutine and rebuilds the content, playing the outro first if the bubble is
 * already up. Hide disables the button, clears the held display and plays the outro before
 * deactivating. The shop reads shopItemDisplay when buying, so it is null after Hide.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ShopDescriptionBubble : MonoBehaviour
{
    public Animation animator;

    public tk2dUIItem buyButton;

    public tk2dTextMesh costText;
    public tk2dSprite itemSprite;
    public tk2dTextMesh itemNameTextMesh;
    public tk2dTextMesh itemDescTextMesh;
    public tk2dUIAppleTVButtonGroup buttonGroup;

    public float maxWidth = 150.0f;
    public float maxDescWidth = 180.0f;

    private ShopItemDisplay _shopItemDisplay;

    private bool _isShowing;

    public void Show(ShopItemDisplay shopItemDisplay)
    {
        _shopItemDisplay = shopItemDisplay;

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        // If a hide is cut off here, _isShowing is still true, so ShowEnumerator plays the outro
        // before rebuilding.
        StopAllCoroutines();
        StartCoroutine(ShowEnumerator());
    }

    private IEnumerator ShowEnumerator()
    {
        if (_isShowing)
        {
            animator.Play("storeidol_description_outro");

            while (animator.isPlaying)
                yield return null;

            _isShowing = false;
        }

        itemNameTextMesh.scale = Vector3.one;
        itemNameTextMesh.text = Language.Get(shopItemDisplay.shopItem.item.itemNameKey, "ITEMS,ABILITIES,ACHIEVEMENTS").ToUpper();
        var bounds = itemNameTextMesh.GetEstimatedMeshBoundsForString(itemNameTextMesh.text);

        // A name wider than maxWidth is squeezed only horizontally: a 200-wide name with maxWidth
        // 150 gets x scale 0.75, and the bounds are clamped to 150 for placement.
        if (bounds.size.x > maxWidth)
        {
            var itemNameTextMeshScale = itemNameTextMesh.scale;
            itemNameTextMeshScale.x *= maxWidth / bounds.size.x;
            itemNameTextMesh.scale = itemNameTextMeshScale;

            var b = bounds.size;
            b.x = maxWidth;
            bounds.size = b;
        }

        var newPosition = itemNameTextMesh.transform.localPosition;
        // The name starts half its width left of centre plus 7, and the icon sits 12 further left:
        // a width of 150 gives x -68 and the icon at -80.
        newPosition.x = bounds.size.x * -0.5f + 7.0f;
        itemNameTextMesh.transform.localPosition = newPosition;

        itemSprite.SetSprite(shopItemDisplay.shopItem.item.spriteName);

        newPosition = itemSprite.transform.localPosition;
        newPosition.x = itemNameTextMesh.transform.localPosition.x - 12;
        itemSprite.transform.localPosition = newPosition;

        itemDescTextMesh.scale = new Vector3(0.8f, 0.8f, 1);
        Debug.Log("shopDescriptionKey " + shopItemDisplay.shopItem.item.shopDescriptionKey);
        itemDescTextMesh.text = Language.Get(shopItemDisplay.shopItem.item.shopDescriptionKey, "ITEMS,ABILITIES,ACHIEVEMENTS").ToUpper();

        bounds = itemDescTextMesh.GetEstimatedMeshBoundsForString(itemDescTextMesh.text);
        // Only x shrinks past maxDescWidth: a 240-wide description at the starting 0.8 scale
        // becomes 0.8 × 180 / 240 = 0.6.
        if (bounds.size.x > maxDescWidth)
        {
            var scale = itemDescTextMesh.scale;
            scale.x *= maxDescWidth / bounds.size.x;
            itemDescTextMesh.scale = scale;
        }

        costText.text = shopItemDisplay.shopItem.cost.ToString();

        gameObject.SetActive(true);
        animator.Play("storeidol_description_intro");
        _isShowing = true;

        buyButton.enabled = true;
    }

    public void Hide()
    {
        if (_isShowing)
        {
            buyButton.enabled = false;

            _shopItemDisplay = null;

            StartCoroutine(HideEnumerator());
        }
    }

    private IEnumerator HideEnumerator()
    {
        animator.Play("storeidol_description_outro");

        while (animator.isPlaying)
            yield return null;

        gameObject.SetActive(false);

        _isShowing = false;
    }

    public ShopItemDisplay shopItemDisplay
    {
        get { return _shopItemDisplay; }
    }
} 

/*
 * Holds one shop slot's visuals. Refresh hides the slot when it has no item; otherwise it writes
 * the computed cost back into the ShopItem, sets the sprite, shows an "xN" label only for counts
 * above 1, and shows the cost. Assigning a different shopItem reruns Refresh.
 */
using UnityEngine;

public class ShopItemDisplay : MonoBehaviour
{
    public tk2dSprite itemSprite;
    public tk2dTextMesh countTextMesh;
    public Transform costHolder;
    public tk2dTextMesh costTextMesh;
    public tk2dSprite lightBitSprite;
    public InputDisabler inputDisabler;
    public tk2dUIItem uiItem;

    [HideInInspector]
    [SerializeField]
    private ShopItem _shopItem;

    private void Awake()
    {
        countTextMesh.gameObject.SetActive(false);
        costHolder.gameObject.SetActive(false);

        Refresh();
    }  

    public void Refresh()
    {
        if (_shopItem == null || _shopItem.item == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // Cost is ceil(price × count × (100 − discount) / 100): price 7, count 1 and discount 15
        // give ceil(5.95) = 6.
        _shopItem.cost = Mathf.CeilToInt(_shopItem.item.price * _shopItem.count * ((100 - _shopItem.bundleDiscount) / 100.0f));

        gameObject.SetActive(true);

        itemSprite.SetSprite(_shopItem.item.spriteName);
        
        if (_shopItem.count > 1)
        {
            countTextMesh.gameObject.SetActive(true);
            countTextMesh.text = "x" + _shopItem.count;
        }
        else
        {
            countTextMesh.gameObject.SetActive(false);
        }

        costTextMesh.text = _shopItem.cost.ToString();
    }

    public ShopItem shopItem
    {
        get { return _shopItem; }
        set
        {
            if (value == _shopItem)
                return;

            _shopItem = value;
            Refresh();
        }
    }
}

/*
 * Shows the icon and owned count of one item next to the leader in the shop. Setting curItem
 * reloads both from the active inventory, and the subscription made in Start updates the count
 * when that item's count changes. Setting sortingOrder applies one order to all three renderers.
 */
using UnityEngine;

public class ShopCurrentInventory : MonoBehaviour
{
    public tk2dSlicedSprite backing;

    public tk2dTextMesh count;

    public tk2dSprite icon;

    private PlayerInventory _activeInventory;
    private Item _curItem;
    private int _sortingOrder;

    private void Start()
    {
        _activeInventory = PlayerGameState.instance.activeInventory;
        _activeInventory.ItemCountUpdated += HandleOnItemCountUpdated;

        Refresh();
    }

    private void OnDestroy()
    {
        _activeInventory.ItemCountUpdated -= HandleOnItemCountUpdated;
        _activeInventory = null;
    }

    /// <summary>
    /// Updates are matched by uid, so a change to a different item leaves the text alone.
    /// </summary>
    private void HandleOnItemCountUpdated(Item item, int count)
    {
        if (item.uid == _curItem.uid)
            this.count.text = count.ToString();
    }

    private void Refresh()
    {
        if (_curItem == null)
            return;

        icon.SetSprite(_curItem.spriteName);
        count.text = PlayerGameState.instance.activeInventory.GetNumItems(_curItem).ToString();
    }

    public Item curItem
    {
        get { return _curItem; } 
        set
        {
            if (value == _curItem)
                return;

            _curItem = value;
            Refresh();
        }
    }

    public int sortingOrder
    {
        get { return _sortingOrder; }
        set
        {
            if (value == _sortingOrder)
                return;

            _sortingOrder = value;
            backing.SortingOrder = value;
            count.SortingOrder = value;
            icon.SortingOrder = value;
        }
    }
} 

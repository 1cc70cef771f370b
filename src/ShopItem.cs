/*
 * Shop slot data: item, count, discount percent, cost, and guid for unique purchases.
 */
using UnityEngine;

[System.Serializable]
public class ShopItem : ScriptableObject
{
    [HideInInspector]
    public Item item;
    public int cost;
    public int bundleDiscount;
    public bool isUnique;
    public string guid = string.Empty;
    public int count = 1;
}

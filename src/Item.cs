/*
 * The base ScriptableObject for every item. It holds an id, price, text fields with matching key
 * fields, and sprite data; spriteId and stackLimit default to -1 and isActive defaults to true.
 */
using System;
using UnityEngine;

[Serializable]
public class Item : ScriptableObject
{
    public int uid;
    public int price;
    public string itemName = string.Empty;
    public string description = string.Empty;
    public string shopDescription = string.Empty;
    public string spriteName = string.Empty;
    public string itemNameKey = string.Empty;
    public string descriptionKey = string.Empty;
    public string shopDescriptionKey = string.Empty;
    public int spriteId = -1;
    public bool isActive = true;
    public int stackLimit = -1;
}

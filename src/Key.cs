/*
 * An item subtype that ties a key to a KeyType, which LightDoorKeyPad uses to find the matching
 * key item.
 */
using UnityEngine;

public class Key : Item
{
    public KeyType type;
}

/*
 * A serializable item that adds a sort order, a list of effects and the characters allowed to
 * equip it to Item. Its slot number and equipped state are runtime-only fields, and ItemDatabase
 * fills in the slot number on load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Badge : Item
{
    public int sortNumber;

    /// <summary>
    /// This field is not serialized, so the slot that ItemDatabase assigns on enable is recomputed
    /// on every load and never saved with the asset.
    /// </summary>
    [NonSerialized]
    private int _slotNumber;
    public int slotNumber
    {
        get { return _slotNumber; }
        set
        {
            if (value == _slotNumber)
                return;
            _slotNumber = value;
        }
    }

    [NonSerialized]
    private bool _isEquipped;
    public bool isEquipped
    {
        get { return _isEquipped; }
        set
        {
            if (value == _isEquipped)
                return;

            _isEquipped = value;
        }
    }
    public List<BadgeEffect> effects = new List<BadgeEffect>();

    public List<Character> canBeEquippedBy = new List<Character>();
}

/*
 * Keeps a character's badge slots. CharacterBadgesData holds the badge uid for each slot, with -1
 * for an empty slot, and a parallel list holds the CharacterBadge component that applies each
 * equipped badge. Equipping adds a new CharacterBadge to this object and unequipping destroys it,
 * and both raise events with the slot index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterBadgesData
{
    public List<int> badges = new List<int>();
}

public class CharacterBadges : MonoBehaviour
{
    public BattleCharacter battleCharacter;
    public int slotCount = 1;

    [SerializeField]
    private CharacterBadgesData _data = new CharacterBadgesData();

    private List<CharacterBadge> _characterBadges;

    public int numSlots
    {
        get { return _data.badges.Count; }
    }

    public CharacterBadgesData data { get { return _data; } }

    public event Action<int, Badge> BadgeEquipped;
    public event Action<int, Badge> BadgeUnequipped;

    protected void Awake()
    {
        // Starts with slotCount empty slots. The two lists must stay the same length, because
        // every slot index is used in both.
        _data.badges = new List<int>();
        _characterBadges = new List<CharacterBadge>();

        for (int i = 0; i < slotCount; ++i)
        {
            _data.badges.Add(-1);
            _characterBadges.Add(null);
        }
    }

    public void SetData(CharacterBadgesData data)
    {
        if (data == null)
        {
            return;
        }
        // The given list itself is kept, not copied, and its length becomes the slot count. Each
        // stored uid is then looked up and equipped, and a uid whose lookup gives no Badge leaves
        // its slot empty.
        this._data.badges = data.badges;
        slotCount = this._data.badges.Count;
        this._characterBadges = new List<CharacterBadge>();
        for (int i = 0; i < slotCount; ++i)
        {
            _characterBadges.Add(null);
        }

        for (int i = 0; i < slotCount; i++)
        {
            EquipBadge(i, ItemDatabase.instance.GetItemById(data.badges[i]) as Badge);
        }
    }

    public void EquipBadge(int slot, Badge badge)
    {
        if (slot < 0 || slot >= slotCount || badge == null)
        {
            return;
        }

        // The uid is stored so that SetData can later rebuild the slot from the data.
        _data.badges[slot] = badge.uid;

        CharacterBadge characterBadge = base.gameObject.AddComponent<CharacterBadge>();
        characterBadge.badge = badge;
        _characterBadges[slot] = characterBadge;

        OnBadgeEquipped(slot, badge);
    }

    public void UnequipBadge(int slot)
    {
        if (slot < 0 || slot >= slotCount)
        {
            return;
        }

        _data.badges[slot] = -1;

        CharacterBadge badge = _characterBadges[slot];
        if (badge != null)
        {
            // Destroying the component triggers its OnDestroy, which reverses the badge's effects
            // and removes its handlers.
            UnityEngine.Object.Destroy(badge);
            _characterBadges[slot] = null;
        }

        // The event passes null for the badge, so listeners learn only which slot was emptied.
        OnBadgeUnequipped(slot, null);
    }

    public void UnequipAllBadges()
    {
        for (int i = 0; i < slotCount; ++i)
        {
            UnequipBadge(i);
        }
    }

    public void AddBadgeSlot()
    {
        _data.badges.Add(-1);
        _characterBadges.Add(null);

        slotCount++;
    }

    public Badge GetBadgeBySlot(int slot)
    {
        if (slot < 0 || slot >= slotCount)
        {
            return null;
        }

        // Reads the badge from the live component rather than from the stored uid.
        if (_characterBadges[slot] != null)
        {
            return _characterBadges[slot].badge;
        }

        return null;
    }

    protected void OnBadgeEquipped(int slot, Badge badge)
    {
        if (BadgeEquipped != null)
        {
            BadgeEquipped(slot, badge);
        }
    }
    protected void OnBadgeUnequipped(int slot, Badge badge)
    {
        if (BadgeUnequipped != null)
        {
            BadgeUnequipped(slot, badge);
        }
    }
}

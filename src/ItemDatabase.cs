/*
 * A ScriptableObject holding all items in a list alongside a parallel itemIDs list, where
 * itemIDs[i] is the id of items[i]. The first instance to be enabled becomes the static instance.
 * On that enable it counts badges, both total and active, and numbers the active badges' slots in
 * sorted order. The lookups by id, name, type and random pick read the two lists without changing
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;

/// <summary>
/// This file has been auto-generated DO NOT modify else your changes will be discarded the next time the file is automatically generated.
/// </summary>
[Serializable]
public class ItemDatabase : ScriptableObject
{
	public List<Item> items = new List<Item>();
	public List<int> itemIDs = new List<int>();
	
	[SerializeField]
	private int _nextId;
	
    private int _totalBadges;

    private int _totalBadgesActive;
	
	public Item GetItemById (int id)
		{
			
		// Contains and then IndexOf each scan itemIDs; an unknown id returns null.
		if (itemIDs.Contains(id)) {
			return items[itemIDs.IndexOf(id)];
		}
		return null;
	}
	
	public Item GetItemByName(string name)
	{
		foreach(Item item in items) {
			// Uses an exact, case-sensitive comparison and returns the first item with that name,
			// or null if there is none.
			if(item.itemName.Equals(name)) {
				return item;
			}
		}
		
		return null;
	}
	
	public int GetIdByItem (Item item)
		{
		
		// Relies on the two lists staying aligned. An item that is not in the list gives index -1,
		// and the indexer then throws.
		return itemIDs[items.IndexOf(item)];
	}
	
	public Item GetRandomItem ()
		{
			
		if (items.Count > 0) {
			// Random.Range with int arguments excludes the upper bound, so the result is an index
			// from 0 to Count-1.
			return items[UnityEngine.Random.Range(0, items.Count)];
		}
		return null;
	}
    public int GetItemCountByType(Type type, bool includeInactive = true)
    {
        int count = 0;
        int len = items.Count;
        for (int i = 0; i < len; i++)
        {
            // Matches the exact type only, so subclasses of type are not counted.
            // GetAllItemsByType uses is, so it does include subclasses.
            if (items[i].GetType().Equals(type))
            {
                if (includeInactive || items[i].isActive)
                {
                    count++;
                }
            }
        }

        return count;
    }

    public List<Item> GetAllItemsByType<T>()
    {
        return items.FindAll((obj) => obj is T);
    }

    public int totalBadges
    {
        get
        {
            return _totalBadges;
        }
    }

    public int totalBadgesActive
    {
        get
        {
            return _totalBadgesActive;
        }
    }

    private static ItemDatabase _instance = null;

    public static ItemDatabase instance
    {
        get
        {
            return _instance;
        }
    }

    private void OnEnable()
    {
        // A later database asset leaves the first instance and its badge counts unchanged.
        if (_instance != null)
        {
            Debug.Log("Instance for ItemDatabase already exists, so ignoring this one");
            return;
        }

        _instance = this;

        Type badgeType = typeof(Badge);
        List<Badge> badges = new List<Badge>();

        _totalBadges = _totalBadgesActive = 0;

        int len = items.Count;
        for (int i = 0; i < len; i++)
        {
            if (items[i].GetType().Equals(badgeType))
            {
                _totalBadges++;

                if (items[i].isActive)
                {
                    _totalBadgesActive++;
                    badges.Add(items[i] as Badge);
                }
            }
        }

        // Force sorting to make sure badge slot numbers are assigned correctly
        badges.Sort((Badge x, Badge y) =>
        {
            // Ties on sortNumber are broken by itemName. For example, sort numbers 2, 1, 1 on
            // items named C, B, A give the slots A=0, B=1, C=2.
            if (x.sortNumber == y.sortNumber)
            {
                return x.itemName.CompareTo(y.itemName);
            }
            else
            {
                return x.sortNumber.CompareTo(y.sortNumber);
            }
        }
        );

        len = badges.Count;
        for (int i = 0; i < len; i++)
        {
            // Only active badges get a slot here; inactive badges are not in the list.
            badges[i].slotNumber = i;
        }
    }
}

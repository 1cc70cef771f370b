/*
 * Tracks items in a list, which keeps their order and allows filtering, plus a count dictionary;
 * SetCount keeps the two in step, so an item is in both while its count is above 0 and in neither
 * once it reaches 0. Every change goes through SetCount, SetCurrency or SetKeys, which clamp the
 * value, store it and raise the matching event. Store writes only for the main instance, so any
 * other inventory changes in memory alone. Keys are read back from the save when the main instance
 * is created; items and currency are not read there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Items with their counts, currency up to a maximum, keys by colour and the badges already
/// viewed. The main inventory (instance) keeps these in the save under "item_&lt;uid&gt;",
/// "currency", "maxCurrency", "key_&lt;type&gt;" and "viewed_&lt;uid&gt;"; a bool "save"
/// argument writes the save at once.
/// </summary>
public class PlayerInventory : MonoBehaviour {
	public event Action<Item, int> ItemCountUpdated;
	public event Action<int> CurrencyUpdated;
	public event Action<int> MaxCurrencyUpdated;
	public event Action KeysUpdated;

	private static PlayerInventory _instance;

	private List<Item> _itemList = new List<Item>();
	private Dictionary<Item, int> _counts = new Dictionary<Item, int>();
	private Dictionary<KeyType, int> _keys = new Dictionary<KeyType, int>();
	private int _currency;
	private int _maxCurrency = 100;

	public static PlayerInventory instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("PlayerInventory");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<PlayerInventory>();
				_instance.LoadKeys();
			}
			return _instance;
		}
	}

	public List<Item> ItemList {
		get { return _itemList; }
	}

	public List<Item> consumables {
		// FindAll builds a new list on each call, so consumablesSorted can sort its result without
		// reordering _itemList.
		get { return _itemList.FindAll(i => i is Consumable); }
	}

	public List<Item> consumablesSorted {
		get {
			List<Item> list = consumables;
			// Ascending by sortNumber.
			list.Sort((a, b) => (a as Consumable).sortNumber.CompareTo((b as Consumable).sortNumber));
			return list;
		}
	}

	public List<Item> badges {
		get { return _itemList.FindAll(i => i is Badge); }
	}

	public Dictionary<KeyType, int> keys {
		get { return _keys; }
	}

	public int currency {
		get { return _currency; }
	}

	public int GetNumItems(Item item) {
		int count;
		// A null item, or one never added, counts as 0.
		return item != null && _counts.TryGetValue(item, out count) ? count : 0;
	}

	public bool HasItem(string itemName) {
		return _itemList.Exists(i => i.itemName == itemName);
	}

	public void AddItem(Item item, bool save) {
		AddItem(item, 1, save);
	}

	/// <summary>
	/// The count is capped at the item's stackLimit when it has one (above 0).
	/// </summary>
	public void AddItem(Item item, int count, bool save = true) {
		// For example, with 3 held, adding 5 to an item whose stackLimit is 6 gives 8, capped to
		// 6.
		int newCount = GetNumItems(item) + count;
		if (item.stackLimit > 0) {
			newCount = Mathf.Min(newCount, item.stackLimit);
		}
		SetCount(item, newCount, save);
	}

	public void RemoveItem(Item item, bool save) {
		RemoveItem(item, 1, save);
	}

	public void RemoveItem(Item item, int count, bool save) {
		// Removing more than is held stops at 0, which drops the item; with 2 held, removing 5
		// gives 0.
		SetCount(item, Mathf.Max(0, GetNumItems(item) - count), save);
	}

	private void SetCount(Item item, int count, bool save) {
		if (count > 0) {
			if (!_counts.ContainsKey(item)) {
				_itemList.Add(item);
			}
			_counts[item] = count;
		} else if (_counts.Remove(item)) {
			_itemList.Remove(item);
		}
		// The count is stored even at 0, so the save also records a removal.
		Store("item_" + item.uid, count, save);
		if (ItemCountUpdated != null) {
			ItemCountUpdated(item, count);
		}
	}

	public bool IsCurrencyMaxed() {
		return _currency >= _maxCurrency;
	}

	public void SetMaxCurrency(int amount, bool save) {
		_maxCurrency = amount;
		Store("maxCurrency", _maxCurrency, save);
		if (MaxCurrencyUpdated != null) {
			MaxCurrencyUpdated(_maxCurrency);
		}
		// Lowering the maximum below the current currency pulls the currency down too, raising
		// CurrencyUpdated after MaxCurrencyUpdated.
		if (_currency > _maxCurrency) {
			SetCurrency(_maxCurrency, save);
		}
	}

	/// <summary>
	/// Currency stays between 0 and the maximum.
	/// </summary>
	public void SetCurrency(int amount, bool save) {
		// For example, with a maximum of 100, a currency of 90 plus AddCurrency(25) gives 115,
		// clamped to 100.
		_currency = Mathf.Clamp(amount, 0, _maxCurrency);
		Store("currency", _currency, save);
		if (CurrencyUpdated != null) {
			CurrencyUpdated(_currency);
		}
	}

	public void AddCurrency(int amount, bool save) {
		SetCurrency(_currency + amount, save);
	}

	public void RemoveCurrency(int amount, bool save) {
		SetCurrency(_currency - amount, save);
	}

	public int GetNumKeys(KeyType type) {
		int count;
		return _keys.TryGetValue(type, out count) ? count : 0;
	}

	public void AddKey(KeyType type, int count, bool save = true) {
		SetKeys(type, GetNumKeys(type) + count, save);
	}

	public void RemoveKey(KeyType type, bool save) {
		// A key type that drops to 0 keeps its entry with 0 rather than being removed.
		SetKeys(type, Mathf.Max(0, GetNumKeys(type) - 1), save);
	}

	private void SetKeys(KeyType type, int count, bool save) {
		_keys[type] = count;
		Store("key_" + type, count, save);
		if (KeysUpdated != null) {
			KeysUpdated();
		}
	}

	private void LoadKeys() {
		foreach (KeyType type in Enum.GetValues(typeof(KeyType))) {
			if (SaveUtility.HasKey("key_" + type)) {
				// Only key types found in the save get an entry here; others read as 0 through
				// GetNumKeys.
				_keys[type] = SaveUtility.GetInt("key_" + type, 0);
			}
		}
	}

	public bool HasViewedItem(Item item) {
		// Viewed flags are kept only in the save, not in memory, and are read and written for any
		// inventory, without the main-instance check in Store.
		return SaveUtility.GetInt("viewed_" + item.uid, 0) == 1;
	}

	public void ViewedItem(Item item, bool save) {
		SaveUtility.SetInt("viewed_" + item.uid, 1, save);
	}

	/// <summary>
	/// Empties the inventory in memory; the save is cleared separately (SaveUtility.DeleteAll).
	/// </summary>
	public void ResetData() {
		_itemList.Clear();
		_counts.Clear();
		_keys.Clear();
		// These reset values match the field initializers; no events are raised, so listeners must
		// refresh by other means.
		_maxCurrency = 100;
		_currency = 0;
	}

	private void Store(string key, int value, bool save) {
		// Any inventory other than the main one skips the save.
		if (this != _instance) {
			return;
		}
		SaveUtility.SetInt(key, value, save);
	}
}

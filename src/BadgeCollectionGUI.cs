/*
 * Shows every badge slot in a horizontally scrolling grid two rows high, using a fixed pool of
 * reused layout objects so only the columns near the visible area exist at any time. allBadges
 * holds one entry per slot, null where the player owns no badge in that slot, and is rebuilt from
 * the inventory whenever the panel opens or badge counts change. UpdateListGraphics turns the
 * scroll offset into a slot range, moves objects between the unused pool and the cached window,
 * and binds each one to its slot through CustomizeListObject. Clicks toggle a single selection
 * that drives the speech bubble and is reported through BadgeSelected, with null meaning nothing
 * is selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class BadgeCollectionGUI : MonoBehaviour
{
	public event System.Action<Badge> BadgeSelected;

	public tk2dSlicedSprite backing;
	public tk2dUIScrollableArea scrollableArea;
	public tk2dUILayout prefabItem;
	public PauseSpeechBubble speechBubble;
	public tk2dUIAppleTVButtonGroup buttonGroup;

	bool isDirty;
	float itemStride;
	public float spacing = 22f;

	int maxVisibleItems;

	/// <summary>
	/// Slot index of cachedContentItems[0]; -1 means the window is empty.
	/// </summary>
	int firstCachedItem = -1;

	List<Item> allBadges;
	List<Transform> unusedContentItems = new List<Transform>();
	List<Transform> cachedContentItems = new List<Transform>();

	Badge _selectedBadge;
	BadgeContentItem _selectedContentItem;

	void OnEnable ()
	{
		// Hiding the scroll area here also makes EnableInput a no-op until the panel opens again.
		if (BattleController.instance.battleRunning || SaveUtility.GetInt ("seenBadges", 0) == 0 || GameController.instance.charactersLoaded == false) {
			this.scrollableArea.gameObject.SetActive (false);
			return;
		}

		this.scrollableArea.gameObject.SetActive (true);
		this.scrollableArea.OnScroll += HandleOnScroll;
		PlayerInventory.instance.ItemCountUpdated += HandleOnItemCountUpdated;

		// The list is filled with nulls up to its capacity so it can be indexed directly by
		// slotNumber, since the List indexer only accepts indices below Count.
		allBadges = new List<Item> (ItemDatabase.instance.totalBadgesActive);
		for (int i = 0; i < allBadges.Capacity; i++) {
			allBadges.Add (null);
		}
		int firstItem = allBadges.Capacity;
		List<Item> badges = PlayerInventory.instance.badges;
		int count = badges.Count;
		for (int i = 0; i < count; i++) {
			allBadges [(badges [i] as Badge).slotNumber] = badges [i];
			if ((badges [i] as Badge).slotNumber < firstItem) {
				firstItem = (badges [i] as Badge).slotNumber;
			}
		}

		// No badge is owned, so the view starts at the first column.
		if (firstItem == allBadges.Capacity) {
			firstItem = 0;
		}

		// The first pass sets ContentLength from the slot count so the next line divides by the
		// real scrollable range. firstItem / 2 is integer division giving the column: slot 7 with
		// a stride of 100 gives (300 - 40) / range, leaving the owned badge slightly in from the
		// left edge.
		UpdateListGraphics ();
		scrollableArea.Value = (((firstItem / 2) * itemStride) - 40f) / (this.scrollableArea.ContentLength - this.scrollableArea.VisibleAreaLength);

		UpdateListGraphics ();
	}

	void OnDisable ()
	{
		scrollableArea.OnScroll -= HandleOnScroll;
		PlayerInventory.instance.ItemCountUpdated -= HandleOnItemCountUpdated;

		speechBubble.gameObject.SetActive (false);
		// With allBadges null, UpdateListGraphics returns at once, so scroll events after this
		// point change nothing.
		allBadges = null;
		_selectedBadge = null;
	}

	void Start ()
	{
		// The prefab is detached and hidden so it serves only as a template for the pool.
		prefabItem.transform.parent = null;
		prefabItem.gameObject.SetActive (false);

		itemStride = (prefabItem.GetMaxBounds () - prefabItem.GetMinBounds ()).x + spacing;
		// Two rows per column plus one extra column for partly visible items, e.g. a visible
		// length of 500 with a stride of 120 gives ceil(4.17) * 2 + 2 = 12 pooled objects.
		maxVisibleItems = Mathf.CeilToInt (scrollableArea.VisibleAreaLength / itemStride) * 2 + 2;

		for (int i = 0; i < maxVisibleItems; i++) {
			tk2dUILayout newItem = Instantiate<tk2dUILayout> (prefabItem);
			newItem.gameObject.SetActive (true);
			// Each pooled object is subscribed once here and keeps the handler as it is reused for
			// different slots.
			newItem.GetComponentInChildren<tk2dUIItem> ().OnClickUIItem += this.HandleOnClickUIItem;
			newItem.transform.parent = scrollableArea.contentContainer.transform;
			newItem.transform.localPosition = new Vector3 (Mathf.Floor (i / 2f) * itemStride, (i % 2) * -46f, 0f);
			newItem.gameObject.SetActive (false);
			unusedContentItems.Add (newItem.transform);
		}

		UpdateListGraphics ();

		// In Unity, OnEnable runs before Start, so the scroll positioning done there had no stride
		// or pool yet and is repeated here.
		if (allBadges != null) {
			int firstItem = allBadges.Capacity;
			List<Item> badges = PlayerInventory.instance.badges;
			int count = badges.Count;
			for (int i = 0; i < count; i++) {
				if ((badges [i] as Badge).slotNumber < firstItem) {
					firstItem = (badges [i] as Badge).slotNumber;
				}
			}

			if (firstItem == allBadges.Capacity) {
				firstItem = 0;
			}

			scrollableArea.Value = (((firstItem / 2) * itemStride) - 40f) / (this.scrollableArea.ContentLength - this.scrollableArea.VisibleAreaLength);

			UpdateListGraphics ();
		}

	}

	public void EnableInput (bool enable, bool affectScrolling = true, bool affectButtons = true)
	{
		if (!this.scrollableArea.gameObject.activeSelf) {
			return;
		}

		if (affectScrolling) {
			this.scrollableArea.backgroundUIItem.enabled = enable;
		}

		// Only objects in the current window are touched; objects waiting in the unused pool keep
		// their previous enabled state.
		if (affectButtons) {
			BadgeContentItem item = null;

			int count = cachedContentItems.Count;
			for (int i = 0; i < count; i++) {
				item = cachedContentItems [i].GetComponentInChildren<BadgeContentItem> ();
				item.uiItem.enabled = enable;
			}
		}

	}

	public void ForceDeselectBadge ()
	{
		if (_selectedBadge != null) {
			speechBubble.gameObject.SetActive (false);
			_selectedBadge = null;
		}

		if (_selectedContentItem != null) {
			_selectedContentItem.animator.Play ("Default");
			_selectedContentItem.tweenItem.enabled = true;
			_selectedContentItem = null;
		}

		if (BadgeSelected != null) {
			BadgeSelected (null);
		}
	}

	public void ForceListUpdate ()
	{
		// Clear leaves Capacity unchanged, so refilling with Capacity nulls restores one entry per
		// slot.
		allBadges.Clear ();
		for (int i = 0; i < allBadges.Capacity; i++) {
			allBadges.Add (null);
		}

		List<Item> badges = PlayerInventory.instance.badges;
		int count = badges.Count;
		for (int i = 0; i < count; i++) {
			allBadges [(badges [i] as Badge).slotNumber] = badges [i];
		}

		// Forces the content-length block in UpdateListGraphics to run even when the slot count
		// and length are unchanged.
		isDirty = true;

		UpdateListGraphics ();
	}

	void HandleOnItemCountUpdated (Item item, int count)
	{
		// Only badge changes rebuild the grid, and they also clear any selection because the
		// selected slot may have changed.
		if (item is Badge) {
			allBadges.Clear ();
			for (int i = 0; i < allBadges.Capacity; i++) {
				allBadges.Add (null);
			}

			List<Item> badges = PlayerInventory.instance.badges;
			int c = badges.Count;
			for (int i = 0; i < c; i++) {
				allBadges [(badges [i] as Badge).slotNumber] = badges [i];
			}

			isDirty = true;

			UpdateListGraphics ();

			speechBubble.gameObject.SetActive (false);
			_selectedBadge = null;
			if (BadgeSelected != null) {
				BadgeSelected (_selectedBadge);
			}
		}
	}

	void HandleOnClickUIItem (tk2dUIItem uiItem)
	{
		// The previously highlighted object is returned to its resting animation before the
		// clicked one is examined.
		if (_selectedContentItem != null) {
			_selectedContentItem.animator.Play ("Default");
			_selectedContentItem.tweenItem.enabled = true;
			_selectedContentItem = null;
		}

		_selectedContentItem = uiItem.GetComponent<BadgeContentItem> ();

		Badge newBadge = _selectedContentItem.badge;
		// Clicking a different slot selects it; clicking the slot already selected falls to the
		// else branch and toggles the selection off.
		if (newBadge != _selectedBadge) {
			_selectedBadge = newBadge;

			if (_selectedBadge != null) {
				GFAudioManager.instance.PlayClip ("sfx_gui_badges_select", 1f, false, 0, 128, GFAudioManager.SFX_GROUP);
			}

			if (_selectedBadge != null) {
				speechBubble.DisplayBadgeInfo (_selectedBadge);
				PlayerInventory.instance.ViewedItem (_selectedBadge, true);
				_selectedContentItem.newText.gameObject.SetActive (false);
			} else {
				speechBubble.gameObject.SetActive (false);
			}

			_selectedContentItem.tweenItem.enabled = false;
			_selectedContentItem.animator.Play ("Intro");
		} else {
			_selectedBadge = null;
			speechBubble.gameObject.SetActive (false);
		}

		if (BadgeSelected != null) {
			BadgeSelected (_selectedBadge);
		}
	}

	/// <summary>
	/// Binds a pooled object to slot itemId, restores or clears its highlight, and places it at
	/// column itemId / 2 and row itemId % 2, e.g. slot 5 goes to x = 2 * itemStride, y = -46.
	/// </summary>
	void CustomizeListObject (Transform contentRoot, int itemId)
	{
		contentRoot.gameObject.SetActive (true);

		BadgeContentItem contentItem = contentRoot.GetComponentInChildren<BadgeContentItem> ();
		contentItem.badge = allBadges [itemId] as Badge;
		if (_selectedBadge != null && contentItem.badge != null && contentItem.badge == _selectedBadge) {
			// Plays Idle rather than Intro, so scrolling the selected badge back into view does
			// not replay the selection animation.
			if (_selectedContentItem != contentItem) {
				_selectedContentItem = contentItem;
				_selectedContentItem.tweenItem.enabled = false;
				_selectedContentItem.animator.Play ("Idle");
			}
		} else {

			contentItem.animator.Play ("Default");
			contentItem.tweenItem.enabled = true;

			// A recycled object that showed the selected badge before and now shows another slot
			// must no longer count as selected.
			if (_selectedContentItem == contentItem) {
				_selectedContentItem = null;
			}
		}

		contentRoot.localPosition = new Vector3 (Mathf.Floor (itemId / 2f) * itemStride, (itemId % 2) * -46f, 0f);
	}

	void HandleOnScroll (tk2dUIScrollableArea obj)
	{
		UpdateListGraphics ();
	}

	void UpdateListGraphics ()
	{
		if (allBadges == null) {
			return;
		}

		// Dividing and multiplying by the scroll range cancel, so this is the left scroll offset,
		// except when content and visible lengths are equal, where the result is NaN.
		float scrollLength = -scrollableArea.contentContainer.transform.localPosition.x / (scrollableArea.ContentLength - scrollableArea.VisibleAreaLength) * (scrollableArea.ContentLength - scrollableArea.VisibleAreaLength);
		if (float.IsNaN (scrollLength)) {
			scrollLength = 0;
		}

		// First slot of the leftmost visible column, e.g. an offset of 250 with a stride of 120
		// gives column 2, slot 4.
		int firstItem = Mathf.FloorToInt (scrollLength / itemStride) * 2;
		if (firstItem < 0) {
			firstItem = 0;
		} else if (firstItem > allBadges.Count - 1) {
			firstItem = allBadges.Count - 1;
		}

		// Total width of all columns without the trailing half spacing, e.g. 15 slots, stride 120
		// and spacing 22 give 8 columns and 960 - 11 = 949.
		float length = Mathf.Ceil ((Mathf.Ceil (allBadges.Count * 0.5f)) * itemStride) - (spacing * 0.5f);
		if (!Mathf.Approximately (length, scrollableArea.ContentLength) || isDirty) {
			isDirty = false;

			// When everything fits in view, all objects go back to the pool and the window is
			// rebuilt from slot 0.
			if (length <= scrollableArea.VisibleAreaLength) {
				scrollableArea.Value = 0;
				int count = cachedContentItems.Count;
				for (int i = 0; i < count; i++) {
					if (cachedContentItems [i] == _selectedContentItem) {
						_selectedContentItem.animator.Play ("Default");
						_selectedContentItem.tweenItem.enabled = true;
						_selectedContentItem = null;
					}

					cachedContentItems [i].gameObject.SetActive (false);
					unusedContentItems.Add (cachedContentItems [i]);
				}
				cachedContentItems.Clear ();
				firstCachedItem = -1;

				firstItem = 0;
			}

			scrollableArea.ContentLength = length;
			if (scrollableArea.ContentLength > 0) {
				if (scrollableArea.ContentLength == scrollableArea.VisibleAreaLength) {
					scrollableArea.Value = 0;
				} else {
					// Converts the preserved offset back to a normalized value under the new
					// content length, so the view does not jump.
					scrollableArea.Value = scrollLength / (scrollableArea.ContentLength - scrollableArea.VisibleAreaLength);
				}
			}
		}

		int lastItem;
		// A negative offset means the content is dragged past its left edge, so fewer columns are
		// needed to fill the view.
		if (scrollLength < 0) {
			lastItem = Mathf.Min (Mathf.CeilToInt ((scrollableArea.VisibleAreaLength + scrollLength) / itemStride) * 2 + 2, allBadges.Count);
		} else {
			lastItem = Mathf.Min (firstItem + maxVisibleItems, allBadges.Count);
		}

		// Remove first item if it's outside the top of the list
		while (firstCachedItem >= 0 && firstCachedItem < firstItem) {
			firstCachedItem++;

			if (cachedContentItems [0] == _selectedContentItem) {
				_selectedContentItem.animator.Play ("Default");
				_selectedContentItem.tweenItem.enabled = true;
				_selectedContentItem = null;
			}

			cachedContentItems [0].gameObject.SetActive (false);
			unusedContentItems.Add (cachedContentItems [0]);
			cachedContentItems.RemoveAt (0);
			if (cachedContentItems.Count == 0) {
				firstCachedItem = -1;
			}
		}

		// Remove last item if it's outside the bottom of the list
		while (firstCachedItem >= 0 && (firstCachedItem + cachedContentItems.Count) > lastItem) {

			if (cachedContentItems [cachedContentItems.Count - 1] == _selectedContentItem) {
				_selectedContentItem.animator.Play ("Default");
				_selectedContentItem.tweenItem.enabled = true;
				_selectedContentItem = null;
			}

			cachedContentItems [cachedContentItems.Count - 1].gameObject.SetActive (false);
			unusedContentItems.Add (cachedContentItems [cachedContentItems.Count - 1]);
			cachedContentItems.RemoveAt (cachedContentItems.Count - 1);

			if (cachedContentItems.Count == 0) {
				firstCachedItem = -1;
			}
		}

		// Add items needed at the top
		if (firstCachedItem < 0) {
			firstCachedItem = firstItem;

			int max = Mathf.Min (firstCachedItem + maxVisibleItems, allBadges.Count);
			for (int i = firstCachedItem; i < max; i++) {
				Transform newContent = unusedContentItems [0];
				cachedContentItems.Add (newContent);
				unusedContentItems.RemoveAt (0);

				CustomizeListObject (newContent, i);
				newContent.gameObject.SetActive (true);
			}
		} else {
			while (firstCachedItem > firstItem) {
				firstCachedItem--;

				Transform newContent = unusedContentItems [0];
				unusedContentItems.RemoveAt (0);
				cachedContentItems.Insert (0, newContent);
				CustomizeListObject (newContent, firstCachedItem);
				newContent.gameObject.SetActive (true);
			}

			while ((firstCachedItem + cachedContentItems.Count) < lastItem) {
				Transform newContent = unusedContentItems [0];
				unusedContentItems.RemoveAt (0);
				CustomizeListObject (newContent, firstCachedItem + cachedContentItems.Count);
				cachedContentItems.Add (newContent);
				newContent.gameObject.SetActive (true);
			}
		}

		// Ensure item positions are correct
		for (int i = firstItem; i < lastItem; i++) {
			CustomizeListObject (CachedContentItems [i - firstItem], i);
			CachedContentItems [i - firstItem].gameObject.SetActive (true);
		}
	}

	public Badge selectedBadge {
		get {
			return _selectedBadge;
		}
	}

	public List<Transform> CachedContentItems {
		get {
			return cachedContentItems;
		}
	}

	public int numItems {
		get {
			// Capacity is the slot count fixed when allBadges was created, regardless of how many
			// slots hold badges.
			return allBadges.Capacity;
		}
	}
}

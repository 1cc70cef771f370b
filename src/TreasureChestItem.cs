/*
 * Fills one reward slot with an item's sprite, its name (localized and uppercased when a key
 * exists) and an optional count. The name label moves depending on whether a count is shown.
 */
using UnityEngine;

public class TreasureChestItem : MonoBehaviour {
	public tk2dTextMesh itemNameText = null;
	public tk2dTextMesh itemCountText = null;
	public tk2dSprite itemSprite = null;

	private Vector3 itemNamePosition;

	private void Awake() {
		// Stored so the name can return to its place after it has been moved for a single item.
		itemNamePosition = itemNameText.transform.localPosition;
	}

	public void SetItem(Item item, int count, bool showName = true) {
		itemNameText.text = item.itemName;
		if (!string.IsNullOrEmpty(item.itemNameKey)) {
			itemNameText.text = Language.Get(item.itemNameKey, "ITEMS,ABILITIES,ACHIEVEMENTS").ToUpper();
		}
		itemSprite.SetSprite(item.spriteName);
		itemNameText.gameObject.SetActive(showName);

		if (count > 1) {
			itemCountText.text = "x" + count;
			itemCountText.gameObject.SetActive(true);
			itemNameText.transform.localPosition = itemNamePosition;
		} else {
			itemCountText.gameObject.SetActive(false);
			// For a count of 1 or less, the label takes the hidden count's spot, 5 units higher.
			itemNameText.transform.localPosition = itemCountText.transform.localPosition + new Vector3(0f, 5f, 0f);
		}
	}
}

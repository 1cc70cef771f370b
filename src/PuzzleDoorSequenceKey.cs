/*
 * Draws the key that shows, as symbols, the order of a puzzle door's tap platforms. Refresh reads
 * the door's platforms and platform count. It records the types of the active platforms in order
 * and picks which of six symbol slots and five connector pieces are visible. It then fills in the
 * sprites and sizes the backing. RefreshSymbolSprites only fills slots that are already active, so
 * it depends on the visibility Refresh sets and on symbolOrder matching the number of visible
 * slots. Start only redraws sprites from the stored order.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleDoorSequenceKey : MonoBehaviour {
	/// <summary>
	/// The large backing is used when the count is over four, which are also the only counts that
	/// show slots 3 and 4.
	/// </summary>
	private static Vector2 smallBackingSize = new Vector2(73, 83);
	private static Vector2 largeBackingSize = new Vector2(100, 83);

	public tk2dSlicedSprite backing;
	public PuzzleDoor1 puzzleDoor;
	public tk2dSprite symbol1;
	public tk2dSprite symbol2;
	public tk2dSprite symbol3;
	public tk2dSprite symbol4;
	public tk2dSprite symbol5;
	public tk2dSprite symbol6;
	public Transform connectionTopLeft;
	public Transform connectionBottomLeft;
	public Transform connectionVertical;
	public Transform connectionTopRight;
	public Transform connectionBottomRight;
	public GameObject extraRock;

	[HideInInspector]
	public List<PuzzleDoorTapPlatformType> symbolOrder = new List<PuzzleDoorTapPlatformType>();

	private void Start() {
		RefreshSymbolSprites();
	}

	public void Refresh() {
		// Takes the type of each platform whose own GameObject is active, in tapPlatforms order.
		// Only activeSelf is checked, so the parents' state does not matter.
		symbolOrder.Clear();

		foreach (PuzzleDoorTapPlatform platform in puzzleDoor.tapPlatforms) {
			if (platform.gameObject.activeSelf) {
				symbolOrder.Add(platform.type);
			}
		}

		// Slot layout by count: 1 shows slot 1; 2 adds slot 2 and the top-left connector; 3 uses
		// slots 1, 2 and 5 with the vertical connector; 4 adds slot 6 and the bottom-left
		// connector; 5 uses slots 1 to 5 with every connector but the bottom-left; 6 shows
		// everything. Any other count leaves visibility as it was.
		switch (puzzleDoor.numTapPlatforms) {
			case 1:
				symbol2.gameObject.SetActive(false);
				symbol3.gameObject.SetActive(false);
				symbol4.gameObject.SetActive(false);
				symbol5.gameObject.SetActive(false);
				symbol6.gameObject.SetActive(false);

				connectionTopLeft.gameObject.SetActive(false);
				connectionBottomLeft.gameObject.SetActive(false);
				connectionVertical.gameObject.SetActive(false);
				connectionTopRight.gameObject.SetActive(false);
				connectionBottomRight.gameObject.SetActive(false);
				
				symbol1.gameObject.SetActive(true);
				break;
			case 2:
				symbol3.gameObject.SetActive(false);
				symbol4.gameObject.SetActive(false);
				symbol5.gameObject.SetActive(false);
				symbol6.gameObject.SetActive(false);
                
				connectionBottomLeft.gameObject.SetActive(false);
				connectionVertical.gameObject.SetActive(false);
				connectionTopRight.gameObject.SetActive(false);
				connectionBottomRight.gameObject.SetActive(false);
				
				symbol1.gameObject.SetActive(true);
				symbol2.gameObject.SetActive(true);
				
				connectionTopLeft.gameObject.SetActive(true);
				break;
			case 3:
				symbol3.gameObject.SetActive(false);
				symbol4.gameObject.SetActive(false);
				symbol6.gameObject.SetActive(false);
                
				connectionBottomLeft.gameObject.SetActive(false);
				connectionTopRight.gameObject.SetActive(false);
				connectionBottomRight.gameObject.SetActive(false);
				
				symbol1.gameObject.SetActive(true);
				symbol2.gameObject.SetActive(true);
				symbol5.gameObject.SetActive(true);
				
				connectionTopLeft.gameObject.SetActive(true);
				connectionVertical.gameObject.SetActive(true);
				// Only the x of the vertical connector changes, to line up with slot 2, and y and
				// z are kept. Cases 5 and 6 line it up with slot 3 instead.
				var v = connectionVertical.localPosition;
				v.x = symbol2.transform.localPosition.x;
				connectionVertical.localPosition = v;
				break;
			case 4:
				symbol3.gameObject.SetActive(false);
				symbol4.gameObject.SetActive(false);
                
				connectionTopRight.gameObject.SetActive(false);
				connectionBottomRight.gameObject.SetActive(false);
				
				symbol1.gameObject.SetActive(true);
				symbol2.gameObject.SetActive(true);
				symbol5.gameObject.SetActive(true);
				symbol6.gameObject.SetActive(true);
				
				connectionTopLeft.gameObject.SetActive(true);
				connectionBottomLeft.gameObject.SetActive(true);
				connectionVertical.gameObject.SetActive(true);
				v = connectionVertical.localPosition;
				v.x = symbol2.transform.localPosition.x;
				connectionVertical.localPosition = v;
				break;
			case 5:
				symbol6.gameObject.SetActive(false);

				connectionBottomLeft.gameObject.SetActive(false);
				
				symbol1.gameObject.SetActive(true);
				symbol2.gameObject.SetActive(true);
				symbol3.gameObject.SetActive(true);
				symbol4.gameObject.SetActive(true);
				symbol5.gameObject.SetActive(true);
				
				connectionTopLeft.gameObject.SetActive(true);
				connectionVertical.gameObject.SetActive(true);
				connectionTopRight.gameObject.SetActive(true);
				connectionBottomRight.gameObject.SetActive(true);
				v = connectionVertical.localPosition;
				v.x = symbol3.transform.localPosition.x;
				connectionVertical.localPosition = v;
				break;
			case 6:
				symbol1.gameObject.SetActive(true);
				symbol2.gameObject.SetActive(true);
				symbol3.gameObject.SetActive(true);
				symbol4.gameObject.SetActive(true);
				symbol5.gameObject.SetActive(true);
				symbol6.gameObject.SetActive(true);

				connectionTopLeft.gameObject.SetActive(true);
				connectionBottomLeft.gameObject.SetActive(true);
				connectionVertical.gameObject.SetActive(true);
				connectionTopRight.gameObject.SetActive(true);
				connectionBottomRight.gameObject.SetActive(true);
				v = connectionVertical.localPosition;
				v.x = symbol3.transform.localPosition.x;
				connectionVertical.localPosition = v;
				break;
		}

		// Sprites are assigned after visibility is set, because RefreshSymbolSprites fills only
		// the active slots.
		RefreshSymbolSprites();

		// More than four platforms gives the 100 x 83 backing and shows the extra rock; otherwise
		// the backing is 73 x 83 and the rock is hidden.
		backing.dimensions = puzzleDoor.numTapPlatforms > 4 ? largeBackingSize : smallBackingSize;

		extraRock.SetActive(puzzleDoor.numTapPlatforms > 4);
	}

	/// <summary>
	/// Walks slots 1 to 6 in fixed order and gives each active slot the next entry of symbolOrder,
	/// so a slot's number and its list index can differ. With three platforms, slots 1, 2 and 5
	/// receive entries 0, 1 and 2. symbolOrder needs at least as many entries as there are active
	/// slots, or the indexer throws ArgumentOutOfRangeException.
	/// </summary>
	public void RefreshSymbolSprites() {
		int count = 0;
		if (symbol1.gameObject.activeSelf) {
			// The sprite name is the prefix followed by the lower-cased enum member name.
			symbol1.SetSprite("puzzlewall_key_symbol_" + symbolOrder[count].ToString().ToLower());
			// A negative sorting order is made positive for ForceBuild and then negated back, so
			// the sprite keeps its original negative order.
			if (symbol1.SortingOrder < 0) {
				symbol1.SortingOrder = -symbol1.SortingOrder;
				symbol1.ForceBuild();
				symbol1.SortingOrder = -symbol1.SortingOrder;
			}
			count++;
		}
		if (symbol2.gameObject.activeSelf) {
			symbol2.SetSprite("puzzlewall_key_symbol_" + symbolOrder[count].ToString().ToLower());
			if (symbol2.SortingOrder < 0) {
				symbol2.SortingOrder = -symbol2.SortingOrder;
				symbol2.ForceBuild();
				symbol2.SortingOrder = -symbol2.SortingOrder;
			}
			count++;
		}
		if (symbol3.gameObject.activeSelf) {
			symbol3.SetSprite("puzzlewall_key_symbol_" + symbolOrder[count].ToString().ToLower());
			if (symbol3.SortingOrder < 0) {
				symbol3.SortingOrder = -symbol3.SortingOrder;
				symbol3.ForceBuild();
				symbol3.SortingOrder = -symbol3.SortingOrder;
			}
			count++;
		}
		if (symbol4.gameObject.activeSelf) {
			symbol4.SetSprite("puzzlewall_key_symbol_" + symbolOrder[count].ToString().ToLower());
			if (symbol4.SortingOrder < 0) {
				symbol4.SortingOrder = -symbol4.SortingOrder;
				symbol4.ForceBuild();
				symbol4.SortingOrder = -symbol4.SortingOrder;
			}
			count++;
		}
		if (symbol5.gameObject.activeSelf) {
			symbol5.SetSprite("puzzlewall_key_symbol_" + symbolOrder[count].ToString().ToLower());
			if (symbol5.SortingOrder < 0) {
				symbol5.SortingOrder = -symbol5.SortingOrder;
				symbol5.ForceBuild();
				symbol5.SortingOrder = -symbol5.SortingOrder;
			}
			count++;
		}
		if (symbol6.gameObject.activeSelf) {
			symbol6.SetSprite("puzzlewall_key_symbol_" + symbolOrder[count].ToString().ToLower());
			if (symbol6.SortingOrder < 0) {
				symbol6.SortingOrder = -symbol6.SortingOrder;
				symbol6.ForceBuild();
				symbol6.SortingOrder = -symbol6.SortingOrder;
			}
			count++;
		}
	}
}

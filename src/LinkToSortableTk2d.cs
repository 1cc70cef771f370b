using UnityEngine;

/// <summary>
/// Keeps this object's 2D Toolkit sprite drawn at an offset from a sortable's order.
/// </summary>
public class LinkToSortableTk2d : MonoBehaviour {
	public Sortable sortable;
	public int offset = 1;

	void LateUpdate() {
		if (sortable != null) {
			GetComponent<tk2dBaseSprite>().SortingOrder = sortable.sortingOrder + offset;
		}
	}
}

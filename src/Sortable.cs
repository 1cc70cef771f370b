using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something whose draw order the SortManager sets. Linked sortables follow it at a fixed offset
/// (+1 draws just in front, -1 just behind).
/// </summary>
public class Sortable : MonoBehaviour {
	public bool includeInSortManager = true;

	private int _sortingOrder;
	private Dictionary<Sortable, int> _linked = new Dictionary<Sortable, int>();

	public int sortingOrder {
		get { return _sortingOrder; }
		set {
			_sortingOrder = value;
			Apply(value);
			foreach (KeyValuePair<Sortable, int> link in _linked) {
				link.Key.sortingOrder = value + link.Value;
			}
		}
	}

	public void SetSortingOrder(int order) {
		sortingOrder = order;
	}

	public void AddLinkedSortable(Sortable sortable, int offset = 1) {
		_linked[sortable] = offset;
		sortable.sortingOrder = _sortingOrder + offset;
	}

	public void RemoveLinkedSortable(Sortable sortable) {
		_linked.Remove(sortable);
	}

	/// <summary>
	/// Puts the order on what draws this object.
	/// </summary>
	protected virtual void Apply(int order) {
		Renderer r = GetComponent<Renderer>();
		if (r != null) {
			r.sortingOrder = order;
		}
	}
}

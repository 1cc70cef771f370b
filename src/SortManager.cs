using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Every frame gives its active sortables draw orders by height: the lower an object stands, the
/// later it is drawn. Orders are orderStep apart, leaving room for linked sortables.
/// </summary>
public class SortManager {
	public List<Sortable> sortList = new List<Sortable>();
	public int orderStep = 10;

	public void Add(Sortable sortable) {
		sortList.Add(sortable);
	}

	public void Remove(Sortable sortable) {
		sortList.Remove(sortable);
	}

	/// <summary>
	/// Sorts now instead of on the next frame.
	/// </summary>
	public void ForceReSort() {
		Sort();
	}

	public IEnumerator Loop() {
		while (true) {
			Sort();
			yield return null;
		}
	}

	private void Sort() {
		sortList.RemoveAll(s => s == null);
		int order = 0;
		foreach (Sortable s in sortList.Where(s => s.gameObject.activeInHierarchy).OrderByDescending(s => s.transform.position.y).ToList()) {
			s.sortingOrder = order;
			order += orderStep;
		}
	}
}

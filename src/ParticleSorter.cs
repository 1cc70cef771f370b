using UnityEngine;

/// <summary>
/// Sets the sorting layer and order of the particle system's renderer on the same object.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class ParticleSorter : MonoBehaviour {
	public string sortingLayerName = "Default";
	[SerializeField]
	private int _sortingOrder;

	void Awake() {
		GetComponent<Renderer>().sortingLayerName = sortingLayerName;
		sortingOrder = _sortingOrder;
	}

	public int sortingOrder {
		get { return _sortingOrder; }
		set {
			_sortingOrder = value;
			GetComponent<Renderer>().sortingOrder = value;
		}
	}
}

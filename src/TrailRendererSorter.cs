using UnityEngine;

/// <summary>
/// Sets the sorting layer of a trail renderer on the same object.
/// </summary>
[RequireComponent(typeof(TrailRenderer))]
public class TrailRendererSorter : MonoBehaviour {
	public string sortingLayerName {
		get { return GetComponent<Renderer>().sortingLayerName; }
		set { GetComponent<Renderer>().sortingLayerName = value; }
	}
}

using UnityEngine;

/// <summary>
/// Marks where and facing which way a room event puts a copy of the prefab.
/// </summary>
public class PrefabPlaceholder : MonoBehaviour {
	public GameObject prefab;
	public Direction direction;
}

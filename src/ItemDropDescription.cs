using System.Collections;
using UnityEngine;

/// <summary>
/// The name of a dropped item, shown above the character for showTime and then put back in the pool.
/// </summary>
public class ItemDropDescription : MonoBehaviour {
	public tk2dTextMesh nameText;
	public float showTime = 1.5f;

	void OnEnable() {
		StartCoroutine(HideLater());
	}

	private IEnumerator HideLater() {
		yield return new WaitForSeconds(showTime);
		ObjectPool.PoolObject2(gameObject, false);
	}
}

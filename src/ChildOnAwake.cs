/*
 * On Awake, moves this object under newParent, sets its active state, then removes itself.
 */
using UnityEngine;

public class ChildOnAwake : MonoBehaviour
{
	public Transform newParent;
	public bool isActive = true;

	private void Awake()
	{
		transform.parent = newParent;
		gameObject.SetActive(isActive);

		Destroy(this);
	}
}

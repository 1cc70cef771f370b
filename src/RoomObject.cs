/*
 * Edit-mode helper: in play mode it removes itself at Awake; in the editor it fills in missing map
 * and room references and, with snapToPixels, rounds x and y each frame, e.g. 10.6 to 11.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RoomObject : MonoBehaviour {
	public RoomMap roomMap;
	public Room room;
	public bool snapToPixels;

	void Awake() {
		if (Application.isPlaying) {
			Destroy(this);
			return;
		}
		if (roomMap == null) {
			roomMap = GameObject.FindObjectOfType<RoomMap>();
		}
		if (room == null) {
			room = GetComponentInParent<Room>();
		}
	}

	void LateUpdate() {
		if (Application.isPlaying) {
			return;
		}

		if (snapToPixels) {
			Vector3 newPosition = transform.position;
			newPosition.x = Mathf.RoundToInt(newPosition.x);
			newPosition.y = Mathf.RoundToInt(newPosition.y);
			if (!transform.position.Equals(newPosition)) {
				transform.position = newPosition;
			}
		}
	}
}

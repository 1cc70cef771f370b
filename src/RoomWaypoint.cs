/*
 * Marks a room entry point with its side and allowed directions; room defaults to the nearest Room
 * upward.
 */
using UnityEngine;

public class RoomWaypoint : MonoBehaviour {
	[HideInInspector]
	public Room room;
	public Direction side;
	public bool toEast = true;
	public bool toWest = true;
	public bool toNorth = true;
	public bool toSouth = true;
	
	void Awake() {
		if (room == null) {
			room = GetComponentInParent<Room>();
		}
	}
}

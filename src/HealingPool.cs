/*
 * A clickable room object that runs its RoomEvent through GameController and shows party health
 * panels while the camera is in its room. A click goes ahead only if no other interaction is
 * active and the event is incomplete. It then sets the shared InteractiveRoomObject.isInteracting
 * flag, turns off the InputDisabler and plays the event; the flag is cleared when the event
 * coroutine ends. Entering the room waits for the camera pan to finish before showing the panels,
 * and leaving the room hides them.
 */
using System.Collections;
using UnityEngine;

public class HealingPool : MonoBehaviour {

	public tk2dUIItem uiItem;
	public Animator animator;
	public RoomEvent roomEvent;
	
	public InputDisabler inputDisabler;

	public InteractiveRoomObject interactiveRoomObject;

	private RoomObject roomObject;

	void Awake() {
		if(uiItem == null) {
			uiItem = GetComponent<tk2dUIItem>();
		}

		if(inputDisabler == null) {
			inputDisabler = GetComponent<InputDisabler>();
		}

		roomObject = GetComponent<RoomObject>();
	}

	void OnEnable() {
		uiItem.OnClick += HandleOnClick;
		if(GameCamera.instance != null) {
			// The handler is subscribed only if a GameCamera exists when the component is enabled.
			GameCamera.instance.roomSwipeController.OnRoomChange += HandleOnRoomChange;
		}
	}

	void OnDisable() {
		uiItem.OnClick -= HandleOnClick;
		if(GameCamera.instance != null) {
			GameCamera.instance.roomSwipeController.OnRoomChange -= HandleOnRoomChange;
		}
	}

	void HandleOnClick() {
		if(InteractiveRoomObject.isInteracting) {
			return;
		}
			
		if(roomEvent != null && !roomEvent.isComplete) {
			InteractiveRoomObject.isInteracting = true;
			inputDisabler.enabled = false;

			StartCoroutine(PlayRoomEvent());
		}
	}

	void HandleOnRoomChange(Room room, Direction direction, RoomWaypoint exit, RoomWaypoint enter) {
		if(room == roomObject.room) {
			GameCamera.instance.PanComplete += HandlePanComplete;
		}
		else if(exit.room == roomObject.room) {
			GameCamera.instance.PanComplete -= HandlePanComplete;

			int count = GameController.instance.party.Count;
			// The loop starts at 1, so party member 0 never gets a panel. HandlePanComplete uses
			// the same range.
			for(int i=1; i<count; i++) {
				GameController.instance.party[i].gemHealthTap.Hide();
			}
		}
	}

	void HandlePanComplete() {
		// Unsubscribing first means the panels are shown once per room entry, not on every later
		// pan.
		GameCamera.instance.PanComplete -= HandlePanComplete;

		int count = GameController.instance.party.Count;
		for(int i=1; i<count; i++) {
			GameController.instance.party[i].gemHealthTap.Show();
		}
	}

	IEnumerator PlayRoomEvent() {
		uiItem.enabled = false;

		// RoomEvent has been activated
		yield return StartCoroutine(GameController.instance.PlayRoomEvent(roomEvent));

		// RoomEvent hasn't completed (player backed out before beginning item collection)
		if(!roomEvent.isComplete) {
			uiItem.enabled = true;
		}
		else {
			// Disable the collider
			uiItem.GetComponent<Collider2D>().enabled = false;
		}

		// The flag is cleared on both outcomes so other room objects accept interaction again.
		InteractiveRoomObject.isInteracting = false;
	}
}

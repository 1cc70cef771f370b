/*
 * Holds a room's enter sequence until a treasure chest is opened. Unless the chest is already
 * open, it can show a hand hint, makes the chest interactive, and waits for a tap and then the
 * Opened event. Afterward it makes the chest non-interactive again; each handler unsubscribes
 * itself after firing once.
 */
using UnityEngine;
using System.Collections;

public class WaitForTreasureChestEvent : RoomEvent
{
	public TreasureChest treasureChest;
	public bool showHand;
	public Vector3 handOffset = Vector3.zero;
	public TutorialHandType handType = TutorialHandType.Point;
	public TutorialHandDirection handDirection = TutorialHandDirection.Right;
	
	private bool _isOpening;
	private bool _isOpened;

	public override void Init(GameController gameController, Room room)
	{
		base.Init(gameController, room);
		
		_isOpened = false;
	}

	public override IEnumerator Enter()
	{
		if (treasureChest.isOpen) {
			yield break;
		}
		
		if (showHand) {
			GUILabelManager.instance.ShowGameHand(handType, handOffset, treasureChest.transform, handDirection);
		}

		treasureChest.interactiveRoomObject.canChange = true;
		treasureChest.interactiveRoomObject.itemEnabled = true;

		treasureChest.Tapped += HandleTapped;
		treasureChest.Opened += HandleOpened;
		
		// The hint is removed on the first tap, whatever value Tapped passes in.
		while (!_isOpening) {
			yield return null;
		}
		
		GUILabelManager.instance.RemoveGameHand();
		
		while (!_isOpened) {
			yield return null;
		}

		treasureChest.interactiveRoomObject.itemEnabled = false;
		treasureChest.interactiveRoomObject.canChange = false;
		
		yield break;
	}

	private void HandleTapped(bool isOpening)
	{
		treasureChest.Tapped -= HandleTapped;
		_isOpening = true;
	}
	
	private void HandleOpened()
	{
		treasureChest.Opened -= HandleOpened;
		_isOpened = true;
	}
}

/*
 * Shows a drag label and a right-pointing hand over the current room and enables room swiping. It
 * then waits frame by frame until the swipe controller reports a drag, and removes both hints.
 */
using UnityEngine;
using System.Collections;

public class TutorialNavigationEvent : RoomEvent
{
	public override IEnumerator Enter()
	{
		GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_BATTLE_1", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0f, 10f, 0f));
		GUILabelManager.instance.ShowGameHand(TutorialHandType.Drag, new Vector3(40f, -40f, 0f), _gameController.curRoom.transform, TutorialHandDirection.Right);

		GameCamera.instance.roomSwipeController.enabled = true;

		while (!GameCamera.instance.roomSwipeController.isDragging) {
			yield return null;
		}

		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_BATTLE_1", "TUTORIALS"));
		GUILabelManager.instance.RemoveGameHand();

		yield break;
	}
}

/*
 * Uses a colored gem on the puzzle door in the current room: a matching arm is activated, the gem
 * flies into its slot, and a finished door opens. Item names outside the table throw on lookup.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;
using I2.Loc;

public class PuzzleGemEffect :ItemActionEffect
{
	private static Dictionary<string, PuzzleDoor1ArmType> _gemTypes = new Dictionary<string, PuzzleDoor1ArmType>()
	{
		{"Blue Gem", PuzzleDoor1ArmType.Blue},
		{"Green Gem", PuzzleDoor1ArmType.Green},
		{"Indigo Gem", PuzzleDoor1ArmType.Indigo},
		{"Orange Gem", PuzzleDoor1ArmType.Orange},
		{"Red Gem", PuzzleDoor1ArmType.Red},
	};
	
	public override IEnumerator Play()
	{
		PuzzleDoor1 puzzleDoor = GameController.instance.curRoom.GetComponentInChildren<PuzzleDoor1>();
		if(puzzleDoor != null)
		{
			// The last tapped arm wins while still inactive, even of another color; the type check
			// below then rejects a mismatch.
			PuzzleDoor1Arm arm = (puzzleDoor.lastArmTapped != null && !puzzleDoor.lastArmTapped.isActivated)?(puzzleDoor.lastArmTapped) : puzzleDoor.GetAvailableArmByType(_gemTypes[_item.itemName]);
			if(arm != null)
			{
				if(arm.type.Equals(_gemTypes[_item.itemName])) //is it the right gem?
				{
					arm.Activate();

					// The solved state is saved before any animation runs.
					if(puzzleDoor.IsComplete())
					{
						PlayerGameState.instance.SolvePuzzleDoor(puzzleDoor.guid, true);
					}

					yield return StartCoroutine(base.Play());
					
					Vector3 dest = arm.gemSprite.transform.TransformPoint(arm.gemSprite.GetBounds().center);
					
					Tweener tween = HOTween.To(itemSprite.transform, 0.25f, 
						new TweenParms()
						.Prop("position", dest)
						.Ease(EaseType.EaseInCubic) 
					);

					yield return StartCoroutine(tween.WaitForCompletion());
					
					itemSprite.gameObject.SetActive(false);
					
					arm.PlayActivate();

					yield return StartCoroutine(CloseBackpack());
					if(puzzleDoor.IsComplete())
					{
						yield return StartCoroutine(puzzleDoor.PlayOpenSequence());
					}

					yield break;
				}
			}
		}
		// Reached with no door, no arm or a wrong color: the item goes back to the inventory and
		// the leader shrugs.
		PlayerGameState.instance.activeInventory.AddItem(_item, true);
		(GameController.instance.leader.battleChar as StevenBC).PlayShrug();
	}
}

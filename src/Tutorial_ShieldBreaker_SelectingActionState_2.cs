/*
 * Shows a USE_SHIELDBREAKER label before the first entry into this state and waits for a left
 * click before running the base Enter. A static flag records that it was seen, so later entries go
 * straight to the base Enter. While a character is selected, an ability-descriptions label is
 * shown, and deselecting removes it.
 */
using System.Collections;

using UnityEngine;

public class Tutorial_ShieldBreaker_SelectingActionState_2 : SelectingActionState
{
	/// <summary>
	/// Static, so it is shared by every instance; nothing in this class sets it back to false.
	/// </summary>
	public static bool seenDefenseDownMessage = false;
	
	public Tutorial_ShieldBreaker_SelectingActionState_2()
	{
		
	}
	
	public override void Enter(BattleController controller, params object[] args)
	{
		if (seenDefenseDownMessage)
		{
			base.Enter(controller, args);
		}
		else
		{
			// The base Enter is postponed until the message coroutine finishes.
			controller.StartCoroutine(ShowMessage(controller, args));
		}
	}
	
	private IEnumerator ShowMessage(BattleController controller, params object[] args)
	{
		GUILabelManager.instance.ShowLabel(Language.Get("USE_SHIELDBREAKER", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1);
		
		while (true)
		{
			yield return null;
			
			if (Input.GetMouseButtonDown(0))
				break;
		}
		
		GUILabelManager.instance.RemoveLabel(Language.Get("USE_SHIELDBREAKER", "TUTORIALS"));
		
		// Set only after the click, so leaving the message unanswered keeps it pending.
		seenDefenseDownMessage = true;
		
		base.Enter(controller, args);
	}
	
	protected override void OnCharacterSelected(PlayerCharacter character)
	{
		base.OnCharacterSelected(character);
		
		// The label appears only if the base handler left a selected character.
		if (selectedCharacter != null)
		{
			GUILabelManager.instance.ShowLabel(Language.Get("TUTORIAL_ABILITYDESCS", "TUTORIALS"), TextAnchor.LowerCenter, new Vector3(0, 10, 0), -1, true);
		}
	}
	
	protected override void OnDeselectHandler()
	{
		base.OnDeselectHandler();
		
		GUILabelManager.instance.RemoveLabel(Language.Get("TUTORIAL_ABILITYDESCS", "TUTORIALS"));
	}
}

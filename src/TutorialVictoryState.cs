/*
 * Holds back the base victory completion until the next tutorial conversation has played, then
 * calls the base SequenceComplete.
 */
using UnityEngine;
using System.Collections;

public class TutorialVictoryState : VictoryState
{
	public TutorialVictoryState()
	{
		
	}
	
	protected override void SequenceComplete()
	{
		_controller.StartCoroutine(ShowConversation());
	}
	
	protected IEnumerator ShowConversation()
	{
		yield return _controller.StartCoroutine(DialogueTree.Play(TutorialEncounterEvent.instance.NextConversation));
		
		base.SequenceComplete();
	}
}

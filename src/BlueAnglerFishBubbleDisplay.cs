/*
 * Visual bubble around a caster; Pop plays its pop animation, unlinks its sorting from the caster,
 * and waits for the animation to end.
 */
using UnityEngine;
using System.Collections;

public class BlueAnglerFishBubbleDisplay : MonoBehaviour
{
	public AEAnimationControllerTk2dNew animator = null;
	public SortableAEAnimationControllerTk2d sortable;
	public BattleCharacter caster { get; set; }
	public DirectionControls direction;
	
	public Vector3 offset;

	
	private void Awake()
	{
		if(animator == null)
		{
			animator = GetComponentInChildren<AEAnimationControllerTk2dNew>();
		}
		
		if(direction == null)
		{	
			direction = GetComponent<DirectionControls>();
		}
	}
	
	public IEnumerator Pop()
	{
		animator.Play("pop", true, true, false);
		
		// Caster must be set before Pop; unlinking stops the bubble following the caster's sorting
		// order.
		caster.sortable.RemoveLinkedSortable(sortable);

		AEAnimationTk2d anim = animator.currentAnim;
		while(anim.isPlaying)
		{
			yield return null;
		}
		
	}
}

/*
 * Keeps a child rig following a sprite of the parent animator. On enable and on each animation
 * change, it places rootTransform at the animator's x and y with a fixed z gap and parents it to
 * the sprite named _linkObjectName. The child animator is turned 180° about Y when the direction
 * is West.
 */
using UnityEngine;

public class AEAnimationControllerTk2dChild : MonoBehaviour
{
	[SerializeField]
	private AEAnimationControllerTk2d _animator;
	[SerializeField]
	private string _linkObjectName;

	public AEAnimationControllerTk2d childAnimator;
	public Transform rootTransform;
	public DirectionControls direction;

	private static Quaternion REVERSE = Quaternion.Euler(new Vector3(0, 180, 0));

	private Transform animatorTransform;
	private float globalZOffset;

	private void Awake()
	{
		_animator.OnAnimationChange += HandleOnAnimationChange;
		animatorTransform = _animator.transform;
		// Depth gap measured once in Awake; e.g. root z 2 and animator z 5 give -3, which every
		// relink preserves.
		globalZOffset = (rootTransform.position.z - animatorTransform.position.z);
	}

	private void OnEnable()
	{
		if (rootTransform != null)
		{
			HandleOnAnimationChange(_animator);
		}
	}

	private void HandleOnAnimationChange(AEAnimationController obj)
	{
		AESprite t2dSprite = _animator.currentAnim.GetSpriteByName(_linkObjectName);

		if (t2dSprite != null)
		{
			// Root rotation is reset before reparenting, so facing comes only from the child
			// animator's own rotation.
			rootTransform.rotation = Quaternion.identity;

			if (direction != null && direction.direction == Direction.West)
			{
				childAnimator.transform.rotation = REVERSE;
			}
			else
			{
				childAnimator.transform.rotation = Quaternion.identity;
			}

			rootTransform.position = new Vector3(
				animatorTransform.position.x,
				animatorTransform.position.y,
				animatorTransform.position.z + globalZOffset);

			rootTransform.parent = t2dSprite.transform;
		}
	}
}

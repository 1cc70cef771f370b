/*
 * Moves a BoxCollider's center to follow a named sprite in the animator's current animation. The
 * sprite is looked up on enable and on each animation change. LateUpdate then recomputes the
 * center every frame from that sprite's position in the animator's local space, plus offset.
 */
using UnityEngine;

public class AEAnimationControllerTk2dColliderLink : MonoBehaviour
{
	[SerializeField]
	private AEAnimationControllerTk2d _animator;

	[SerializeField]
	private string _linkObjectName;

	[SerializeField]
	private BoxCollider _boxCollider;

	public Vector3 offset;

	private Transform linkObject;
	private bool isLinked;

	private void Awake()
	{
		if (_animator == null)
		{
			_animator = GetComponent<AEAnimationControllerTk2d>();
		}

		if (_boxCollider == null)
		{
			_boxCollider = GetComponent<BoxCollider>();
		}
	}

	private void OnEnable()
	{
		_animator.OnAnimationChange += HandleOnAnimationChange;

		HandleOnAnimationChange(_animator);

		isLinked = true;
	}

	private void OnDisable()
	{
		_animator.OnAnimationChange -= HandleOnAnimationChange;

		isLinked = false;
	}

	private void LateUpdate()
	{
		if (isLinked && linkObject != null)
		{
			Vector3 origin = _animator.transform.InverseTransformPoint(linkObject.position);

			origin += offset;
			// Only the per-frame path overrides z: the animator's world z, negated and scaled by
			// zIndexFactor. For example, z 4 with factor 0.5 gives -2.
			origin.z = -_animator.transform.position.z * _animator.zIndexFactor;

			_boxCollider.center = origin;
		}
	}

	private void HandleOnAnimationChange(AEAnimationController obj)
	{
		var sprite = _animator.currentAnim.GetSpriteByName(_linkObjectName);
		if (sprite == null)
		{
			// Clearing the link stops LateUpdate from moving the collider until an animation
			// supplies the sprite again.
			linkObject = null;
			return;
		}
		linkObject = sprite.transform;

		Vector3 origin = _animator.transform.InverseTransformPoint(linkObject.position);

		origin += offset;

		_boxCollider.center = origin;
	}
}

/*
 * Spawns an instance of attachmentPrefab and parents it to the sprite named _linkObjectName in the
 * animator's current animation. The instance comes from the shared ObjectPool when the pool is
 * initialized and holds that prefab's name; otherwise the prefab is instantiated. The instance is
 * re-parented on each animation change and kept at offset every late update. When disabled, it
 * goes back to the pool or is destroyed.
 */
using System;
using UnityEngine;

[Serializable]
public class AEAnimationControllerTk2dAttachment : MonoBehaviour
{
	/// <summary>
	/// Filled from the same GameObject in Awake when left unassigned.
	/// </summary>
	[SerializeField]
	private AEAnimationControllerTk2d _animator;

	[SerializeField]
	private string _linkObjectName;

	public GameObject attachmentPrefab;
	public Vector3 offset;
	public bool inFront;

	private Quaternion rotationOffset;
	private Transform attachmentObject;
	private Renderer attachmentRenderer;
	/// <summary>
	/// Records how the instance was obtained, so OnDisable releases it the same way: back to the
	/// pool, or by Destroy.
	/// </summary>
	private bool fromObjectPool;
	private bool isLinked;

	private void Awake()
	{
		if (_animator == null)
		{
			_animator = GetComponent<AEAnimationControllerTk2d>();
		}
	}

	private void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so enable/disable cycles don't stack handlers.
		_animator.OnAnimationChange += HandleOnAnimationChange;

		if (attachmentPrefab != null)
		{
			if (ObjectPool.instance != null && ObjectPool.instance.isInitialized && ObjectPool.instance.HasType(attachmentPrefab.name))
			{
				attachmentObject = ObjectPool.instance.GetObjectForType(attachmentPrefab.name, false, default(Vector3), true).transform;
				fromObjectPool = true;
			}
			else
			{
				attachmentObject = (Instantiate(attachmentPrefab) as GameObject).transform;
				fromObjectPool = false;
			}

			attachmentRenderer = attachmentObject.GetComponentInChildren<Renderer>();

			if (attachmentRenderer != null)
			{
				// Starts on the animator's layer and order; LateUpdate then moves the order one
				// step in front of or behind the animator.
				attachmentRenderer.sortingOrder = _animator.sortingOrder;
				attachmentRenderer.sortingLayerName = _animator.sortingLayer;
			}

			// Runs the handler once now, so the attachment sits on the current animation's sprite
			// without waiting for a change event.
			HandleOnAnimationChange(_animator);

			isLinked = true;
		}
	}

	private void OnDisable()
	{
		_animator.OnAnimationChange -= HandleOnAnimationChange;

		if (fromObjectPool)
		{
			ObjectPool.PoolObject2(attachmentObject.gameObject, false);
		}
		else
		{
			Destroy(attachmentObject.gameObject);
		}

		isLinked = false;
	}

	private void LateUpdate()
	{
		if (isLinked)
		{
			attachmentObject.localPosition = offset;

			if (attachmentRenderer != null)
			{
				// Example: animator order 5 gives 6 when inFront and 4 otherwise. Reapplied each
				// frame so it follows the animator's order.
				attachmentRenderer.sortingOrder = inFront ? _animator.sortingOrder + 1 : _animator.sortingOrder - 1;
			}
		}
	}

	private void HandleOnAnimationChange(AEAnimationController obj)
	{
		// If the current animation has no sprite with that name, the attachment keeps its previous
		// parent and position.
		AESprite t2dSprite = _animator.currentAnim.GetSpriteByName(_linkObjectName);

		if (t2dSprite != null)
		{
			attachmentObject.parent = t2dSprite.transform;
			attachmentObject.localPosition = offset;
		}
	}
}

/*
 * Attaches an instance of attachmentPrefab to a fixed transform, _linkObject, of an
 * AEAnimationTk2d. The instance comes from ObjectPool when the pool is initialized and has that
 * prefab's name; otherwise it is instantiated. OnDisable releases it the same way it was obtained.
 * Parenting happens once on enable, with no animation-change handling, while LateUpdate keeps the
 * offset and the sort order.
 */
using System;
using UnityEngine;

[Serializable]
public class AEAnimationTk2dAttachment : MonoBehaviour
{
	[SerializeField]
	private AEAnimationTk2d _anim;

	[SerializeField]
	private Transform _linkObject;

	public GameObject attachmentPrefab;
	public Vector3 offset;
	public bool inFront;

	private Transform attachmentObject;
	private Renderer attachmentRenderer;
	private bool fromObjectPool;
	private bool isLinked;

	/// <summary>
	/// Read-only access to the animation, which Awake fills from the same GameObject when
	/// unassigned.
	/// </summary>
	public AEAnimationTk2d anim
	{
		get
		{
			return _anim;
		}
	}

	private void Awake()
	{
		if (_anim == null)
		{
			_anim = GetComponent<AEAnimationTk2d>();
		}
	}

	private void OnEnable()
	{
		if (attachmentPrefab != null)
		{
			if (ObjectPool.instance != null && ObjectPool.instance.isInitialized && ObjectPool.instance.HasType(attachmentPrefab.name))
			{
				attachmentObject = ObjectPool.instance.GetObjectForType(attachmentPrefab.name, false, default(Vector3), true).transform;
				fromObjectPool = true;
			}
			else
			{
				// The result is cast to GameObject so its transform can be taken.
				attachmentObject = (Instantiate(attachmentPrefab) as GameObject).transform;
				fromObjectPool = false;
			}

			attachmentRenderer = attachmentObject.GetComponentInChildren<Renderer>();

			if (attachmentRenderer != null)
			{
				attachmentRenderer.sortingOrder = _anim.sortingOrder;
				attachmentRenderer.sortingLayerName = _anim.sortingLayerName;
			}

			// Parented once per enable; the link target stays fixed while enabled.
			attachmentObject.parent = _linkObject;
			attachmentObject.localPosition = offset;

			isLinked = true;
		}
	}

	private void OnDisable()
	{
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
			// Reapplied each frame so the instance stays at offset under _linkObject even if
			// something else moves it.
			attachmentObject.localPosition = offset;

			if (attachmentRenderer != null)
			{
				// One step above or below the animation's current order; e.g. 10 becomes 11 or 9.
				attachmentRenderer.sortingOrder = inFront ? _anim.sortingOrder + 1 : _anim.sortingOrder - 1;
			}
		}
	}
}

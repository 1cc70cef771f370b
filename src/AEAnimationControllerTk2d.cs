/*
 * Keeps a sorting order, sorting layer, z offset and z factor on the controller and pushes them
 * onto whichever animation is current, reapplying all four after each play call because playing
 * can switch the active clip. Newly registered clips are centred and given the controller's pivot,
 * and horizontal flipping mirrors the controller's transform.
 */
using UnityEngine;

public class AEAnimationControllerTk2d : AEAnimationController
{
	#region private and protected parameters
	[SerializeField] protected int _sortingOrder;
	[SerializeField] protected string _sortingLayer = string.Empty;
	[SerializeField] protected float _zIndexOffset;
	[SerializeField] protected float _zIndexFactor = 1f;
	private bool _flipH;
	#endregion
	
	#region public parameters
	public float pivotCenterX = 0.5f;
	public float pivotCenterY = 0.5f;
	#endregion
	
	#region properties
	/// <summary>
	/// Flipping turns the controller 180 degrees about y and negates the z factor through its
	/// property, so the current animation's depth order is mirrored as well; setting the same value
	/// again does nothing.
	/// </summary>
	public bool flipH
	{
		get{ return _flipH; }
		set
		{
			if(value == _flipH) return;
			
			_flipH = value;
			Vector3 localEuler = cachedTransform.localEulerAngles;
			localEuler.y = _flipH ? 180f : 0f;
			cachedTransform.localRotation = Quaternion.Euler(localEuler);
			zIndexFactor = -zIndexFactor;
		}
	}

	public string sortingLayer
	{
		get{ return _sortingLayer; }
		set
		{
			if(value == _sortingLayer) return;
			
			_sortingLayer = value;
			currentAnim.UpdateSortingLayer(_sortingLayer);
		}
	}

	public int sortingOrder
	{
		get{ return _sortingOrder; }
			set{ _sortingOrder = value; currentAnim.SortingOrder = value; }
		}
		
		/// <summary>
		/// Despite its name this reads and writes the z offset, forwarding each change to the
		/// current animation.
		/// </summary>
		public float zIndexHolder
		{
			get{ return _zIndexOffset; }
			set
			{
				if(value == _zIndexOffset) return;
				
				_zIndexOffset = value;
				currentAnim.zIndexOffset = _zIndexOffset;
			}
		}

		public float zIndexFactor
		{
			get{ return _zIndexFactor; }
			set
			{
				if(value == _zIndexFactor) return;
				
				_zIndexFactor = value;
				currentAnim.zIndexFactor = _zIndexFactor;
			}
		}
		
		/// <summary>
		/// Falls back to the default clip's animation when no clip is current or the current clip
		/// has no animation; the cast gives null when that animation is not an AEAnimationTk2d.
		/// </summary>
		public AEAnimationTk2d currentAnim
		{
			get
			{
				if(_currentClip == null || _currentClip.anim == null)
				{
					return defaultClip.anim as AEAnimationTk2d;
				}
				return _currentClip.anim as AEAnimationTk2d;
			}
		}
		#endregion
		
		#region public methods
		/// <summary>
		/// Only a clip the base accepts as new is moved to the local origin and given the pivot
		/// fractions (0.5 on both axes centres it) before OnPivotPositionChange applies them; a
		/// repeat registration returns false and is left untouched.
		/// </summary>
		public override bool RegisterClip(AfterEffectAnimation anim)
		{
			bool isNew = base.RegisterClip(anim);
			
			if(isNew)
			{
				anim.transform.localPosition = Vector3.zero;
				anim.pivotCenterX = pivotCenterX;
				anim.pivotCenterY = pivotCenterY;
				anim.OnPivotPositionChange();
			}
			
			return isNew;
		}

		public override void Play()
		{
			base.Play();
			
			currentAnim.SortingOrder = _sortingOrder;
			currentAnim.UpdateSortingLayer(_sortingLayer);
			currentAnim.zIndexOffset = _zIndexOffset;
			currentAnim.zIndexFactor = _zIndexFactor;
		}

		public bool QueueContains(string clip)
		{
			for (int i = 0; i < _clipQueue.Count; i++)
			{
				if (_clipQueue[i].clipName == clip)
					return true;
			}
			return false;
		}
		
		public override void Play(string clip, bool forcePlay = false, bool canBeInterrupted = true, bool clearQueue = false)
		{
			base.Play(clip, forcePlay, canBeInterrupted, clearQueue);
			
			currentAnim.SortingOrder = _sortingOrder;
			currentAnim.UpdateSortingLayer(_sortingLayer);
			currentAnim.zIndexOffset = _zIndexOffset;
			currentAnim.zIndexFactor = _zIndexFactor;
		}

		public override void PlayFromFrame(string clip, int frame, bool canBeInterrupted = true)
		{
			base.PlayFromFrame(clip, frame, canBeInterrupted);
			
			currentAnim.SortingOrder = _sortingOrder;
			currentAnim.UpdateSortingLayer(_sortingLayer);
			currentAnim.zIndexOffset = _zIndexOffset;
			currentAnim.zIndexFactor = _zIndexFactor;
		}

		public override void PlayDefault(bool forcePlay = true)
		{
			base.PlayDefault(forcePlay);
			
			currentAnim.SortingOrder = _sortingOrder;
			currentAnim.UpdateSortingLayer(_sortingLayer);
			currentAnim.zIndexOffset = _zIndexOffset;
			currentAnim.zIndexFactor = _zIndexFactor;
		}
		#endregion
	}

using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AEAnimationControllerTk2dNew : AEAnimationControllerTk2d
{
	#region private parameters
	
	#endregion
	
	#region public parameters
	[SerializeField] protected bool _isCompact;
	public Transform spritesHolder;
	#endregion
	
	#region properties
	private List<AEFootageTk2dNew> _sprites;
	private Material _activeMaterial;
	private Material _originalMaterial;
	private Material _tintMaterial;
	private Color _tintColor;
	
	public bool isCompact { get { return _isCompact; } }
	public List<AEFootageTk2dNew> sprites{ get { return _sprites; } }

	public Material activeMaterial
	{
		get{ return _activeMaterial; }
		set
		{
			if(value == _activeMaterial) return;
			
			_activeMaterial = value;
			
		}
	}
	
	public Material originalMaterial{ get { return _originalMaterial; } }
	
	public Material tintMaterial{ get { return _tintMaterial; } }
	
	public Color tintColor{ get { return _tintColor; } set{ SetTintColor(value); } }

	private Color _color = Color.white;
	public Color color{ get { return _color; } set { 
			if(value.Equals(_color)) return;
			
			_color = value;
			for(int i = 0, iMax = _sprites.Count; i < iMax; i++)
			{
				_sprites[i].SetColor(_color);
			}
		} }
	#endregion
	
	#region lifecycle
	protected override void Awake()
	{
		base.Awake();
		
		_sprites = new List<AEFootageTk2dNew>();
		for (int i = 0, iMax = spritesHolder.childCount; i < iMax; i++)
		{
			_sprites.Add(spritesHolder.GetChild(i).GetComponent<AEFootageTk2dNew>());
			if(_sprites[_sprites.Count - 1].sprite.gameObject.activeSelf == false)
			{
				/**
				 * A bit silly, but we need to make sure that the components on the animation sprite gameobject have the right defaults.
				 * OnEnable doesn't seem to do the job, but perhaps changing active from false to true doesn't do the job either.
				 **/
				_sprites[_sprites.Count - 1].sprite.gameObject.SetActive(true);
				_sprites[_sprites.Count - 1].sprite.gameObject.SetActive(false);
			}
			
			/**
			 * Because the sorting order isn't set before runtime, the default sorting order will be set to the sprite on Awake.
			 * By calling SetSortingOrder we'll make sure that the proper sorting order is set on the sprites.
			 **/
			_sprites[_sprites.Count - 1].SetSortingOrder(_sortingOrder);

			if(_originalMaterial == null)
			{
				_originalMaterial = _activeMaterial = _sprites[i].plane.GetComponent<Renderer>().sharedMaterial;
			}
		}
	}
	#endregion

	#region public functions
	public override bool RegisterClip(AfterEffectAnimation anim)
	{
		foreach(AEClipTemplate t in _clips)
		{
			if(t.anim == anim)
				return false;
		}
		
		AEClipTemplate clip = new AEClipTemplate();
		clip.anim = anim;
		clip.name = anim.name;
		anim.transform.localPosition = Vector3.zero;
		clip.wrapMode = anim.Loop ? AEWrapMode.Loop : AEWrapMode.Once;
		anim.PlayOnStart = false;
		if(_clips.Count == 0) SetDefaultClip(clip);
		_clips.Add(clip);
		
		return true;
	}
	public void SetTintColor(Color newColor)
	{
		int i = _sprites.Count;
		if(_tintMaterial == null)
		{
			if(_originalMaterial == null)
			{
				for(int j = 0; j < i; j++)
				{
					_originalMaterial = _activeMaterial = _sprites[j].plane.GetComponent<Renderer>().sharedMaterial;
					if(_originalMaterial != null) break;
				}
			}
			
			if(_originalMaterial == null)
				return;
			
			_tintMaterial = Instantiate(_originalMaterial) as Material;
			
			_tintColor = _originalMaterial.GetColor("_TintColor");
		}
		
		if(!newColor.Equals(_tintColor))
		{
			_tintColor = newColor;
			_tintMaterial.SetColor("_TintColor", _tintColor);
		}

		if(_activeMaterial != _tintMaterial)
		{
			_activeMaterial = _tintMaterial;
			for(int j = 0; j < i; j++)
			{
				_sprites[j].SetTintMaterial(_activeMaterial);
			}
		}
	}
	
	public void UseOriginalMaterial()
	{
		if(_activeMaterial != _originalMaterial)
		{
			_activeMaterial = _originalMaterial;
			for(int i = 0, iMax = _sprites.Count; i < iMax; i++)
			{
				_sprites[i].SetTintMaterial(_activeMaterial);
			}
		}
	}
	
	public void ResetMaterials()
	{
		if(_activeMaterial != _originalMaterial)
		{
			UseOriginalMaterial();
		}

		if(_tintMaterial != null)
		{
			DestroyImmediate(_tintMaterial);

			_tintMaterial = null;
		}
	}

	public override void Play(string clip, bool forcePlay, bool canBeInterrupted, bool clearQueue = false)
	{
		if(Application.isPlaying && !_clipDictionary.ContainsKey(clip))
		{
			Debug.LogError(clip + " is not a valid animation in this controller.");
			return;
		}
		
		AEClipTemplate currentClip = _clipDictionary[clip];
		
		if(!forcePlay && currentClip == _currentClip) return;
		
		if(!_canBeInterrupted) return;
		
		if(clearQueue) _clipQueue.Clear();
		
		if(_currentClip != null)
		{
			_currentClip.anim.OnComplete -= OnAnimationComplete;
			
			_currentClip.anim.Stop(false);
			for(int i = 0, iMax = _currentClip.anim.sprites.Count; i < iMax; i++)
			{
				AEFootageTk2d f = _currentClip.anim.sprites[i] as AEFootageTk2d;
				f.gameObject.SetActive(false);
				f.layer = null;
				f.anim = null;
			}
			_currentClip.anim.gameObject.SetActive(false);
		}
		
		currentClip.anim.Loop = currentClip.wrapMode == AEWrapMode.Loop;
		if(!currentClip.anim.Loop) {
			currentClip.anim.OnComplete += OnAnimationComplete;
			_canBeInterrupted = canBeInterrupted;
		}
		
		{
			for(int i = 0, iMax = currentClip.anim.sprites.Count; i < iMax; i++)
			{
				AEFootageTk2d f = currentClip.anim.sprites[i] as AEFootageTk2d;
				f.layer = currentClip.anim.spriteLayers[i];
				f.anim = currentClip.anim;
				if(_isCompact)
				{
					f.SetMaterial();
					f.name = f.layer.name;
				}
				f.gameObject.SetActive(true);
				f.SetTintMaterial(_activeMaterial);
			}
		}
		currentClip.anim.gameObject.SetActive(true);
		
		currentClip.anim.GoToAndPlay(0);
		
		_currentClip = currentClip;
		_currentClip.anim.useUnscaledTime = _useUnscaledTime;
		
		currentAnim.SortingOrder = _sortingOrder;
		currentAnim.UpdateSortingLayer(_sortingLayer);
		currentAnim.zIndexOffset = _zIndexOffset;
		currentAnim.zIndexFactor = _zIndexFactor;
		CallOnAnimationChange();
	}
	
	public override void CleanUpLayers ()
	{
		int i = _clips.Count;
		AEClipTemplate clip;
		
		while(--i > -1)
		{
			if(_clips[i].anim.transform.parent != transform)
			{
				_clips.RemoveAt(i);
			}
		}

		if(_clips.Count == 0)
		{
			_defaultClip = null;

			if(spritesHolder != null)
			{
				DestroyImmediate(spritesHolder.gameObject);
				spritesHolder = null;
			}

			return;
		}

		i = _clips.Count;
		bool hasDefaultClip = false;
		while(--i > -1)
		{
			if(_clips[i].defaultClip) hasDefaultClip = true;
		}
		if(!hasDefaultClip) 
		{
			_clips[0].defaultClip = true;
			_defaultClip = _clips[0];
		}
		
		for(i = 0; i < _clips.Count; i++)
		{
			clip = _clips[i];
			clip.anim.PlayOnStart = false;
			if(clip.defaultClip)
			{
				for(int j = 0, jMax = clip.anim.sprites.Count; j < jMax; j++)
				{
					clip.anim.sprites[j].layer = clip.anim.spriteLayers[j];
					clip.anim.sprites[j].anim = clip.anim;
					if(_isCompact)
					{
						(clip.anim.sprites[j] as AEFootageTk2d).SetMaterial();
					}
					clip.anim.sprites[j].gameObject.SetActive(true);
				}
				clip.anim.gameObject.SetActive(true);
			}
			else
			{
				for(int j = 0, jMax = clip.anim.sprites.Count; j < jMax; j++)
				{
					if(!defaultClip.anim.sprites.Contains(clip.anim.sprites[j]))
					{
						clip.anim.sprites[j].gameObject.SetActive(false);
						clip.anim.sprites[j].layer = null;
						clip.anim.sprites[j].anim = null;
					}
				}
				clip.anim.gameObject.SetActive(false);
			}

			if(hideAnimationObjects)
			{
				clip.anim.gameObject.hideFlags = HideFlags.HideInHierarchy;
			}
			else
			{
				clip.anim.gameObject.hideFlags = HideFlags.None;
			}
		}
		
		/**
		 * Make sure the sprites are in the correct position, scale and rotation etc.
		 **/
		_defaultClip.anim.GoToCurrentFrameForced();
	}
	#endregion
}

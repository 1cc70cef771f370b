using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class AEAnimationTk2d : AfterEffectAnimation
{
	#region private and protected parameters
	[SerializeField] private float _zIndexFactor = 1f;
	private Color _color = Color.white;
	private bool _flipH;
	#endregion
	
	#region public parameters
	public string dataFileName;
	public tk2dSpriteCollectionData spriteCollection;
	public SpriteScale spriteScale = SpriteScale.x4;
	public int pixelsPerMeter = 1;
	public string sortingLayerName;
	public int sortingOrder;
	public bool doHideSpritesInHierarchy = false;
	public float zIndexOffset;
	#endregion

	#region properties
	private Material originalMaterial;
	private Material tintMaterial;
	private Color _tintColor;
	
	public int SortingOrder { get { return sortingOrder; } set { UpdateSortingOrder(value); } }
	
	public Color tintColor{ get{ return _tintColor; } set{ if(value == _tintColor){return;} SetTintColor(value); } }
	
	public Color color{ get { return _color; } set {
			if(value.Equals(_color)) return;
			
			_color = value;
			
			SetColor(value);
		} }
		
		public float zIndexFactor
		{
			get{ return _zIndexFactor; }
			set
			{
				if(value == _zIndexFactor) return;

				_zIndexFactor = value;
				RefreshZIndices();
			}
		}
		
		public bool flipH
		{
			get{ return _flipH; }
			set
			{
				if(value == _flipH) return;

				_flipH = value;
				Vector3 localEuler = transform.localEulerAngles;
				localEuler.y = _flipH ? 180f : 0f;
				transform.localRotation = Quaternion.Euler(localEuler);
				/**
				 * Negate the z index factor, so the sprite will have the same apparent depth.
				 **/
				zIndexFactor = -zIndexFactor;
			}
		}
		#endregion
		
		#region public methods
		public virtual void UpdateSortingOrder(int order)
		{
			if(order == sortingOrder) return;
			
			SetSortingOrder(order);
		}
		
		private void SetSortingOrder(int order)
		{
			sortingOrder = order;
			for(int i = 0, iMax = sprites.Count; i < iMax; i++)
			{
				(sprites[i] as AEFootageTk2d).SetSortingOrder(order);
			}
		}
		
		public void UpdateSortingLayer(string layer)
		{
			if(layer != sortingLayerName)
			{
				SetSortingLayer(layer);
			}
		}
		
		private void SetSortingLayer(string layer)
		{
			sortingLayerName = layer;
			for(int i = 0, iMax = sprites.Count; i < iMax; i++)
			{
				(sprites[i] as AEFootageTk2d).SetSortingLayer(layer);
			}
		}
		
		public void SetTintColor(Color newColor)
		{
			int i = sprites.Count;
			if(tintMaterial == null)
			{
				for(int j = 0; originalMaterial == null && j < i; j++)
				{
					originalMaterial = sprites[j].plane.GetComponent<Renderer>().sharedMaterial;
				}

				if(originalMaterial == null)
					return;

				tintMaterial = Instantiate(originalMaterial) as Material;
				
				_tintColor = originalMaterial.GetColor("_TintColor");
			}
			
			if(newColor.Equals(_tintColor)) return;

			if(newColor.a <= 0f)
			{
				_tintColor = newColor;
				for(int j = 0; j < i; j++)
				{
					(sprites[j] as AEFootageTk2d).SetTintMaterial(originalMaterial);
				}
			}
			else
			{
				_tintColor = newColor;
				tintMaterial.SetColor("_TintColor", _tintColor);
				for(int j = 0; j < i; j++)
				{
					(sprites[j] as AEFootageTk2d).SetTintMaterial(tintMaterial);
				}
			}
		}
		#endregion
		
		#region event handlers
		private void OnDrawGizmosSelected()
		{
		}
		#endregion

		#region private functions
		protected override void InitSprites()
		{
			/**
			 * Calculate the composition size based on scale and pixels per meter.
			 **/
			_animationData.composition.width /= pixelsPerMeter * (int)spriteScale;
			_animationData.composition.height /= pixelsPerMeter * (int)spriteScale;
			
			/**
			 * Make sure that the child objects that may be displaced are removed from the sprites holder.
			 **/
			sprites.Clear();
			List<Transform> objsToDestroy = new List<Transform>();
			foreach(Transform t in transform)
			{
				objsToDestroy.Add(t);
			}
			
			foreach(Transform t in objsToDestroy)
			{
				DestroyImmediate(t.gameObject);
			}
			
			/**
			 * Create a holder for the sprites.
			 **/
			_spritesHolder = new GameObject("SpritesHolder");

			_spritesHolder.transform.parent = transform;
			_spritesHolder.transform.localScale = Vector3.one;
			_spritesHolder.transform.localPosition = Vector3.zero;
			_spritesHolder.transform.localRotation = Quaternion.identity;
			_spritesHolder.layer = gameObject.layer;

			/**
			 * Create the sprites, but without connecting them to anything yet.
			 **/
			foreach(AELayerTemplate l in _animationData.composition.layers)
			{
				AESprite sprite = null;
				
				switch(l.type)
				{
					case AELayerType.FOOTAGE:
						sprite = CreateFootage();
						break;
						
					case AELayerType.COMPOSITION:
						sprite = CreateComposition();
						break;
						
					default:
						Debug.LogError("Unsupported layer type: " + l.type.ToString());
						continue;
				}
				
				sprite.gameObject.layer = gameObject.layer;
				sprite.plane.gameObject.layer = gameObject.layer;
				sprite.childAnchor.gameObject.layer = gameObject.layer;
				sprites.Add(sprite);
				sprite.transform.parent = spritesHolder.transform;
				
				if(l.parent != 0)
				{
					sprite.layerId = l.index;
				}
				else
				{
					sprite.init(l, this);
				}
			}
			
			/**
			 * Go through the children.
			 **/
			
			foreach(AELayerTemplate l in _animationData.composition.layers)
			{
				if(l.parent != 0)
				{
					AESprite parent = GetSpriteByLayerId(l.parent);
					AESprite child = GetSpriteByLayerId(l.index);
					if(child == null) continue;
					if(parent != null) parent.AddChild(child);
					child.init(l, this);
				}
			}

			foreach(Transform t in spritesHolder.transform)
			{
				ApplyScaleToChildren(t.GetComponent<AESprite>());
			}
			
			DestroyImmediate(zIndexHolder);
			
			OnEditorFrameChange();
		}
		
		public void RefreshZIndices()
		{
			foreach(AEFootageTk2d f in sprites)
			{
				f.RefreshZIndex();
			}
		}

		public void UpdateSprites(tk2dSpriteCollectionData data)
		{
			spriteCollection = data;
			int iMax = sprites.Count;
			AEFootageTk2d sprite;
			
			for(int i = 0; i < iMax; i++)
			{
				sprite = sprites[i] as AEFootageTk2d;

				sprite.sprite.SetSprite(data, sprite.sprite.CurrentSprite.name);
			}
		}
		
		public override void GoToAndStop(float time)
		{
			base.GoToAndStop(time);
		}
		#endregion
		
		#region protected region
		protected void ApplyScaleToChildren(AESprite sprite)
		{
			if(sprite.childAnchor.transform.childCount == 0){return;}
			
			foreach(Transform t in sprite.childAnchor.transform)
			{
				AESprite s = t.GetComponent<AESprite>();
				
				AEFrameTemplate oldFrame = null;
				
				int i = s.layer.totalFrames;
				AEFrameTemplate frame;
				for(int j = 0; j < i; j++)
				{
					frame = s.layer.GetFrame(j);
					
					if(frame == oldFrame)
						continue;
					
					frame.positionUnity.x *= sprite.layer.GetFrame(j).scale.x;
					frame.positionUnity.y *= sprite.layer.GetFrame(j).scale.y;
					frame.scale.x *= sprite.layer.GetFrame(j).scale.x;
					frame.scale.y *= sprite.layer.GetFrame(j).scale.y;
					frame.pivot.x *= sprite.layer.GetFrame(j).scale.x;
					frame.pivot.y *= sprite.layer.GetFrame(j).scale.y;
					
					if(sprite.layer.GetFrame(j).scale.x < 0f || sprite.layer.GetFrame(j).scale.y < 0f)
					{
						frame.rotation = -frame.rotation;
					}
					frame.CompareToFrame(oldFrame);
					
					oldFrame = frame;
				}
				
				ApplyScaleToChildren(s);
			}
		}
		#endregion
		
		#region implementation
		protected override AEFootage CreateFootage()
		{
			return AEResourceManagerTk2d.CreateFootage();
		}

		protected override AEComposition CreateComposition()
		{
			return AEResourceManagerTk2d.CreateComposition();
		}
		#endregion
	}

using UnityEngine;

using tk2dSelector = tk2dUIAppleTVButtonSelector;

public class tk2dUIAppleTVButton : MonoBehaviour 
{
	public tk2dUIItem uiItem;
	
	public Vector3 scaleUnselected = Vector3.one;
	public Vector3 scaleSelected = new Vector3(1.15f, 1.15f, 1f);
	public bool disableCollider = true;
	
	public tk2dUIAppleTVButton upButton;
	public tk2dUIAppleTVButton rightButton;
	public tk2dUIAppleTVButton downButton;
	public tk2dUIAppleTVButton leftButton;
	
	public Transform scaleTransform;
	public bool disableScaling = false;
	
	public bool ignoreGroupSelector;
	public Vector3 groupSelectorOffset = Vector3.zero;
	public bool overrideGroupSelectorOffset = false;
	
	private Transform thisTransform;
	private Vector3 targetScale = Vector3.one; // determined by selection state
	
	protected bool _isSelected;
	private bool _canSelect = true;
	
	[SerializeField]
	private Transform _trackingTransform;
	
	private Camera _renderCamera;
	
	
#region Init
	
	
	private void Awake() 
	{
		Destroy(this);
	}
	
	private void Start()
	{
		// Disable the collider
		if(disableCollider)
		{
			Collider2D boundCollider = GetComponent<Collider2D>() as Collider2D;
			if(boundCollider != null)
				boundCollider.enabled = false;
		}
		
		// Disable animator if we're not going to use it
		if(!disableScaling)
		{
			Animator animator = GetComponent<Animator>() as Animator;
			if(animator != null)
				animator.enabled = false;
		}
	}
	
	
#endregion
	
	
#region Defaults and bindings
	
	
	private void Reset()
	{
		uiItem = GetComponent<tk2dUIItem>() as tk2dUIItem;
	}
	
	private void OnEnable()
	{
		uiItem.OnDown += HandleOnDown;
		uiItem.OnUp += HandleOnUp;
	}
	
	private void OnDisable()
	{
		if(uiItem != null)
		{
			uiItem.OnDown -= HandleOnDown;
			uiItem.OnUp -= HandleOnUp;
		}
	}
	
#endregion
	
	
#region Scripting interface
	
	
	private void HandleOnDown()
	{
		targetScale = scaleUnselected;
	}
	
	private void HandleOnUp()
	{
		if(_isSelected)
		{
			targetScale = scaleSelected;
		}
	}
	
	
#endregion
	
	
#region Update
	
	
	private void Update()
	{
		// forward the remote click to the UI item
		if(isSelected && uiItem.enabled)
		{
			if(Input.GetButtonDown("tvOS_Click"))
			{
				uiItem.SimulateDown();
			}
			else if(Input.GetButtonUp("tvOS_Click"))
			{
				uiItem.SimulateUp(true);
			}
		}
		
		// ease towards the target scale
		if(!disableScaling && scaleTransform.localScale != targetScale)
		{
			scaleTransform.localScale = Vector3.Lerp(scaleTransform.localScale, targetScale, Time.unscaledDeltaTime * 16f);
			
			// snap once close enough
			if(scaleTransform.localScale == targetScale)
				scaleTransform.localScale = targetScale;
		}
	}
	
	
#endregion
	
	
#region Selection API
	
	
	public bool isSelected 
	{
		get { return _isSelected; }
		set
		{
			if(value == _isSelected)
				return;
			
			_isSelected = value;
			targetScale = _isSelected ? scaleSelected : scaleUnselected;
		}
	}
	
	public bool canSelect
	{
		get { return _canSelect; }
		set { _canSelect = value; }
	}
	
	public Transform trackingTransform
	{
		get 
		{
			if(_trackingTransform == null)
				_trackingTransform = transform;
			
			return _trackingTransform; 
		}
		set { _trackingTransform = value; }
	}
	
	public Camera renderCamera
	{
		get 
		{ 
			if(!_renderCamera) 
		  	{ 
				// if we don't have a camera reference, search using the layer
				// the layer should be enough to let us know which camera is
				// looking at the scene.
				Camera[] cameras = Camera.allCameras; 
				for(int i = 0; i < cameras.Length; ++i)
				{
					if(cameras[i].LayerCullingIncludes(LayerMask.LayerToName(gameObject.layer)))
					{
						_renderCamera = cameras[i];
						break;
					}
				} 
				
				// debugging
				#if UNITY_EDITOR
				if(_renderCamera == null) 
				{ 
					Debug.LogError("Cound not find a camera looking at layer " + LayerMask.LayerToName(gameObject.layer));
				} 
				#endif 
			} 
			
			return _renderCamera; 
		}
	}
	
	public Vector2 screenPosition
	{
		get { return renderCamera.WorldToScreenPoint(trackingTransform.position); }
	}
	
	
#endregion
}

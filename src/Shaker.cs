using UnityEngine;

public class Shaker : MonoBehaviour
{
	public bool autoStart = false;
	public bool autoDestroy = false;
	
	public float duration = 0;
	public Vector3 positionIntensity = Vector3.zero;
	public Vector3 rotationIntensity = Vector3.zero;
	public float zoomIntensity = 0f;
	public float shakeDelay = 0;
	
	public float intensityDecay = 1f;
	
	private Transform _thisTransform;
	private tk2dCamera _cameraTk2d;
	
	private Quaternion _originalRotation;
	private Vector3 _originalPositionIntensity;
	private float _originalZoomIntensity;
	
	private float _time = 0;
	private bool _isShaking = false;
	private bool _isTimed = false;
	
	
	void Start()
	{
		_thisTransform = transform;
		_cameraTk2d = GetComponent<tk2dCamera>();
		
		if(autoStart)
		{
			Shake();
		}
	}

	/// <summary>
	/// Needs Start to have run first, because it reads the cached transform.
	/// </summary>
	public void Shake (bool overwrite = false)
	{
		//If it's already started, bail out.
		if(_isShaking && !overwrite) {
			return;
		}
		
		//Store values
		_originalRotation = _thisTransform.rotation;
		_originalPositionIntensity = positionIntensity;
		_originalZoomIntensity = zoomIntensity;

		_time = this.duration;

		//Turn shaker on.
		_isShaking = true;
		_isTimed = true;
	}

	public void Shake (float newDuration)
	{
		this.duration = newDuration;
		Shake(false);
	}

	public void Shake (Vector3 newPositionIntensity, Vector3 newRotationIntensity )
	{
		this.positionIntensity = newPositionIntensity;
		this.rotationIntensity = newRotationIntensity;
		Shake(false);
	}

	public void Shake (float newDuration, Vector3 newPositionIntensity, bool overwrite = false, float decay = 1.0f)
	{
		this.duration = newDuration;
		this.positionIntensity = newPositionIntensity;
		this.intensityDecay = decay;
		Shake(overwrite);
	}
	

	
	public void StartShaking (bool overwrite = false)
	{
		//If it's already started, bail out.
		if(_isShaking && !overwrite) {
			return;
		}
		
		//Store values
		_originalRotation = _thisTransform.rotation;
		_originalPositionIntensity = positionIntensity;
		_originalZoomIntensity = zoomIntensity;

		//Turn shaker on.
		_isShaking = true;
		_isTimed = false;
	}

	public void StartShaking (Vector3 newPositionIntensity, bool overwrite = false)
	{
		this.positionIntensity = newPositionIntensity;
		StartShaking(overwrite);
	}


	public void StopShake ()
	{
		//If it's off, bail out.
		if(!_isShaking) {
			return;
		}
		
		FinishShake();
	}


	
	void LateUpdate( )
	{
		// Returns before any work, so while paused or at zero time scale the timer and the decay
		// do not advance either.
		if (PauseManager.instance.isPaused || Time.timeScale.Equals(0f)) return; 
		
		//IF currently shaking.
		if (_isShaking) {
			
			//Do position.
			var pos = new Vector3(Random.Range(-positionIntensity.x, positionIntensity.x), 
			                  		Random.Range(-positionIntensity.y, positionIntensity.y), 
			                  		Random.Range(-positionIntensity.z, positionIntensity.z));
			_thisTransform.position += pos;
			
			
			//Do rotation
			var rot = new Vector3(_originalRotation.eulerAngles.x + Random.Range(-rotationIntensity.x, rotationIntensity.x), 
			                  		 _originalRotation.eulerAngles.y + Random.Range(-rotationIntensity.y, rotationIntensity.y),
			                  		 _originalRotation.eulerAngles.z + Random.Range(-rotationIntensity.z, rotationIntensity.z));
			// Rotation is rebuilt from the stored original every frame, so rotation offsets do not
			// build up from frame to frame. Rotation intensity is never decayed.
			_thisTransform.rotation = Quaternion.Euler(rot);
			
			//Do zoom
			if (_cameraTk2d != null) {
				_cameraTk2d.ZoomFactor += Random.Range(-zoomIntensity, zoomIntensity);
			}
			
			//Do timer
			if (_isTimed) {
			  
                _time -= Time.deltaTime;
                // A duration of 0 or less still shakes for one frame before finishing.
                if (_time <= 0) {
					FinishShake();
				} else {
					// Decay is applied per frame, not per second. With 0.9, ten frames leave about
					// 0.35 of the starting intensity.
					positionIntensity.x *= intensityDecay;
					positionIntensity.y *= intensityDecay;
					positionIntensity.z *= intensityDecay;
					zoomIntensity *= intensityDecay;
				}
				
			} else {
				
				//Do decay
				positionIntensity.x *= intensityDecay;
				positionIntensity.y *= intensityDecay;
				positionIntensity.z *= intensityDecay;
				zoomIntensity *= intensityDecay;

				//Is it weak enough to stop?
				if(V3Equal(positionIntensity, Vector3.zero) && FCompare(zoomIntensity, 0))
				{
					FinishShake();
				}
                
            }
        }
		
    }
	
	
	
	//Does all the necessary things to turn the boolean off.
	void FinishShake()
	{
		// Rotation and the decayed intensities are restored. Decay is reset to 1, so each later
		// shake must pass its own decay again.
		_thisTransform.rotation = _originalRotation;
		positionIntensity = _originalPositionIntensity;
		zoomIntensity = _originalZoomIntensity;
		_time = 0;
		_isShaking = false;
		
		//Reset decay
		intensityDecay = 1f;
		
		//Clean up after ourselves.
		if(autoDestroy)
		{
			// Removes this component only, not the GameObject.
			Destroy(this);
		}
	}
	
		 
	//Checks if a float1 is within the bounds of float2 with the margin of error.	    
    static bool FCompare(float a, float b)
    {
	    return Mathf.Abs(a - b) < 0.0001;
	}


	//Floaty Rounding worked wonders.    
    static bool V3Equal(Vector3 a, Vector3 b)
    {
        // A squared length under 0.00001 means a length under about 0.0032.
        return Vector3.SqrMagnitude(a - b) < 0.00001;
    }
    
    
    public bool isShaking {
		get {
			return _isShaking;
		}
	}
    

}

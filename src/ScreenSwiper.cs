/*
 * Moves the camera between evenly spaced pages in a row or column as the mouse drags, follows the
 * pointer while the button is held, then eases to the chosen page. A page's home is the first
 * screen position plus screenWidth times the index (added on x when horizontal, subtracted on y
 * when vertical) plus that page's offset. UpdateHomePosition recomputes the home and the drag
 * limits and must run after those inputs change. Update starts a drag once the pointer passes
 * dragDistance and damps movement past the end pages. On release, Released picks the page from a
 * recent swipe or from how far the camera moved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This component is used to swipe between screens, smoothly 
/// moving the camera between the different "pages" of the view.
/// </summary>
public class ScreenSwiper : MonoBehaviour {
	
	public event Action DragStarted;
	public event Action DragEnded;
	public event Action Tapped;
	
	/// <summary>
	/// Raised with the page index once the camera reaches home after a drag.
	/// </summary>
	public event Action<int> ScreenSettled;
	
	// how many screens are there to scroll through
	public int numScreens = 1;
	
	[SerializeField]
	ScreenSwiperDragStyle _dragStyle = ScreenSwiperDragStyle.Horizontal;
	// how far apart (in world positions) is each screen from one another
	public float screenWidth = 568f;
	
	// can we pan the screens beyond their elastic boundaries?
	public bool elasticBounds = true;
	// how much before dragging is recognized
	public float dragDistance = 5f;
	// the distance it takes a swipe to make it "register" rather than just letting go of the screen
	public float swipeDistance = 45f;
	// how quickly to back to the curScreen position when swiping has ended
	public float smoothing = 11f;
	
	// when modifying one of these components, be sure to call UpdateHomePosition() to correct the camera's position
	// position of the camera at the first screen
	[SerializeField]
	Vector3 _firstScreenPosition = Vector3.zero;
	[SerializeField]
	List<Vector3> _screenOffsets = new List<Vector3>();
	
	[SerializeField]
	int _curScreen = 0;
	
	// cache the camera to avoid multiple calls to GetComponent<Camera>()
	private Camera thisCamera;
	// the spot that the camera wants to go to (related to curScreen)
	private Vector3 homePosition;
	
	// the min and max "home" values
	private float homeMin, homeMax;
	
	// are the screens currently moving/settling?
	private bool _isMoving = false;
	
	// capture previous offsets to calc local movement/velocity
	private Vector3 prevMousePosition;
	private Vector3 curMousePosition;
	private Vector3 dragDiff;
		
	private bool isDown = false;
	private bool _isDragging = false;
	private bool dragHorizontal = false;
	
	private float scaleValue;
	
	private float timeCount = 0.0f;
	private float maxMovement = 0.0f;
	
	private List<Vector3> points = new List<Vector3>();
	private List<float> timestamps = new List<float>();
	
	private bool _isEnabled = true;
	
	private float prevHorizontal;
	private float prevVertical;
	
	void Awake() {
		prevMousePosition = curMousePosition = Input.mousePosition;
		thisCamera = GetComponent<Camera>();
		
		// Pads the offsets list with zero vectors so every index up to numScreens - 1 can be read;
		// any extra entries are kept.
		while (_screenOffsets.Count < numScreens) {
			_screenOffsets.Add(Vector3.zero);
		}
		
		// thisCamera must be cached before this call, because UpdateHomePosition reads its
		// position.
		UpdateHomePosition();
		
		// move the camera to the current screen...
		thisCamera.transform.position = homePosition;
	}
	
	public void UpdateHomePosition() {
		// move the camera to the current screen...
		Vector3 newHomePosition = thisCamera.transform.position;
		if (_dragStyle == ScreenSwiperDragStyle.Horizontal) {
			newHomePosition.x = _firstScreenPosition.x + (screenWidth * _curScreen);
			newHomePosition.y = _firstScreenPosition.y;
			
			// Example: first x = 0, screenWidth 568, three pages with zero offsets gives homeMin
			// 0, homeMax 1136, and home x 568 for page 1.
			homeMin = _firstScreenPosition.x + _screenOffsets[0].x;
			homeMax = _firstScreenPosition.x + (screenWidth * (numScreens - 1)) + _screenOffsets[numScreens - 1].x;
		} else {
			newHomePosition.x = _firstScreenPosition.x;
			newHomePosition.y = _firstScreenPosition.y - (screenWidth * _curScreen);
			
			// Vertical pages run downward, so homeMin holds the top (larger) y and homeMax the
			// bottom y.
			homeMin = _firstScreenPosition.y + _screenOffsets[0].y;
			homeMax = _firstScreenPosition.y - (screenWidth * (numScreens - 1)) + _screenOffsets[numScreens - 1].y;
		}
		// Keeps the camera's z and replaces only x and y before the page offset is added.
		homePosition = newHomePosition + _screenOffsets[_curScreen];
	}
	
	void Start() {
		// scaleValue is pixels per unit of the tk2d camera's screen extents width. The two
		// thresholds are scaled once here so they compare with mouse deltas in pixels; for
		// example, 1136 px over 568 units gives 2, so dragDistance 5 becomes 10.
		scaleValue = thisCamera.pixelWidth / tk2dCamera.Instance.ScreenExtents.width;
		dragDistance *= scaleValue;
		swipeDistance *= scaleValue;
		
		// Only logs each joystick name; the list is not used otherwise.
		string[] joysticks = Input.GetJoystickNames();
		foreach (string joystick in joysticks) {
			Debug.Log(joystick);
		}
	}
	
	void Update() {
		// Mouse positions shift every frame, even while disabled, so deltas always span a single
		// frame.
		prevMousePosition = curMousePosition;
		curMousePosition = Input.mousePosition;
		
		if (_isEnabled && Input.GetMouseButtonDown(0)) {
			// start dragging...
			dragDiff = Vector3.zero;
			isDown = true;
			
			points.Clear();
			timestamps.Clear();
		}
		else if (_isEnabled && Input.GetMouseButton(0)) {
			// dragging...
			if (_isDragging) {
				// Per-frame delta on the drag axis only. Each delta is stored with its time for
				// the swipe test in Released.
				dragDiff = curMousePosition - prevMousePosition; 
				dragDiff.z = 0.0f;
				if (_dragStyle == ScreenSwiperDragStyle.Horizontal) {
					dragDiff.y = 0.0f;
				} else {
					dragDiff.x = 0.0f;
				}
				
				points.Add(dragDiff);
				timestamps.Add(Time.time);
				
				Vector3 newPosition = thisCamera.transform.position;
				if (dragHorizontal) {
					float viscosity = 1.0f;
					// Dragging beyond the first or last page moves the camera at a quarter of the
					// pointer's speed. Dividing by scaleValue turns pixels into world units, and
					// negating the delta makes the content follow the pointer.
					if (_curScreen == 0 && newPosition.x < homePosition.x) {
						viscosity = 0.25f;
					} else if (_curScreen == numScreens - 1 && newPosition.x > homePosition.x) {
						viscosity = 0.25f;
					}
					
					newPosition.x += -dragDiff.x / scaleValue * viscosity;
					// With elastic bounds off, the camera cannot pass the first or last page
					// position.
					if (!elasticBounds) {
						newPosition.x = Mathf.Clamp(newPosition.x, homeMin, homeMax);
					}
				} else {
					float viscosity = 1.0f;
					if (_curScreen == 0 && newPosition.y > homePosition.y) {
						viscosity = 0.25f;
					} else if (_curScreen == numScreens - 1 && newPosition.y < homePosition.y) {
						viscosity = 0.25f;
					}
					
					newPosition.y += -dragDiff.y / scaleValue * viscosity;
					if (!elasticBounds) {
						// The arguments are in swapped order because, vertically, homeMax lies
						// below homeMin.
						newPosition.y = Mathf.Clamp(newPosition.y, homeMax, homeMin);
					}
				}
				
				thisCamera.transform.position = newPosition;
			} else {
				if (isDown) {
					// Before a drag begins, movement builds up across frames until its absolute
					// size on the configured axis exceeds dragDistance.
					dragDiff += curMousePosition - prevMousePosition;
					float deltaX = Mathf.Abs(dragDiff.x);
					float deltaY = Mathf.Abs(dragDiff.y);
					
					switch (_dragStyle) {
						case ScreenSwiperDragStyle.Horizontal :
						{
							if (deltaX > dragDistance) {
								_isDragging = true;
								_isMoving = true;
								
								dragHorizontal = true;
							}
							break;
						}
						case ScreenSwiperDragStyle.Vertical :
						{
							if (deltaY > dragDistance) {
								_isDragging = true;
								_isMoving = true;
								
								dragHorizontal = false;
							}
							break;
						}
					}
					
					// Fires once per drag, because on later frames the dragging branch above runs
					// instead.
					if (_isDragging && DragStarted != null) {
						DragStarted();
					}
				}
			}
		}
		else if (_isEnabled && Input.GetMouseButtonUp(0)) {
			// end dragging
			if (!_isDragging && isDown) {
				if (Tapped != null) Tapped();
			}
			Released();
		}
		else if (!V3Equal(thisCamera.transform.position, homePosition)) {
			thisCamera.transform.position = Vector3.Lerp(thisCamera.transform.position, homePosition, Time.deltaTime * smoothing);
		} else if (_isMoving) {
			// manual interpolation has come to a close...
			_isMoving = false;
			thisCamera.transform.position = homePosition;
			
			if (ScreenSettled != null) ScreenSettled(_curScreen);
		}
	}
	
	/// <summary>
	/// Only sets the target and limits; Update then eases the camera there.
	/// </summary>
	public void MoveToScreen(int screen) {
		if (screen == _curScreen) {
			return;
		}
		_curScreen = screen;
		UpdateHomePosition();
	}
	
	void Released() {
		if (_isDragging) {
			// The final frame's delta is sampled too, so a flick on the last frame still counts.
			dragDiff = curMousePosition - prevMousePosition;
			dragDiff.z = 0.0f;
			if (_dragStyle == ScreenSwiperDragStyle.Horizontal) {
				dragDiff.y = 0.0f;
			} else {
				dragDiff.x = 0.0f;
			}
			
			points.Add(dragDiff);
			timestamps.Add(Time.time);
			
			// Swipe velocity is the sum of the deltas stamped within the last 0.2, walking back
			// from the newest sample until an older one is found.
			float limitTime = Time.time - 0.2f;
			Vector3 swooshDiff = new Vector3();
			
			int count = points.Count - 1;
			for (int i = count; i >= 0; i--) {
				if (timestamps[i] < limitTime) {
					break;
				}
				
				swooshDiff += points[i];
			}
			
			if (dragHorizontal) {
				// A fast swipe moves one page, but only if the camera was dragged past home in the
				// same direction. A rightward pointer motion (positive x) goes to the previous
				// page.
				if (swooshDiff.magnitude > swipeDistance) {
					// treat this as a screen swipe
					
					if (_curScreen > 0 && swooshDiff.x > 0.0f) {
						if (thisCamera.transform.position.x < homePosition.x) {
							_curScreen--;
							homePosition.x = _firstScreenPosition.x + (screenWidth * _curScreen) + _screenOffsets[_curScreen].x;
						}
					} else if (_curScreen < numScreens - 1 && swooshDiff.x < 0.0f) {
						if (thisCamera.transform.position.x > homePosition.x) {
							_curScreen++;
							homePosition.x = _firstScreenPosition.x + (screenWidth * _curScreen) + _screenOffsets[_curScreen].x;
						}
					}
				} else {
					// On a slow release the page changes only if the camera is more than half a
					// screen width from home; with width 568 that means more than 284 units.
					if (_curScreen < numScreens - 1 && thisCamera.transform.position.x > homePosition.x) {
						if (thisCamera.transform.position.x - homePosition.x > screenWidth * 0.50f) {
							_curScreen++;
							homePosition.x = _firstScreenPosition.x + (screenWidth * _curScreen) + _screenOffsets[_curScreen].x;
						}
					} else if (_curScreen > 0 && thisCamera.transform.position.x < homePosition.x) {
						if (homePosition.x - thisCamera.transform.position.x > screenWidth * 0.50f) {
							_curScreen--;
							homePosition.x = _firstScreenPosition.x + (screenWidth * _curScreen) + _screenOffsets[_curScreen].x;
						}
					}
				}
			} else {
				if (swooshDiff.magnitude > swipeDistance) {
					// Vertically, a downward pointer motion (negative y) goes to the previous
					// page, which sits above.
					if (_curScreen > 0 && swooshDiff.y < 0.0f) {
						if (thisCamera.transform.position.y > homePosition.y) {
							_curScreen--;
							homePosition.y = _firstScreenPosition.y - (screenWidth * _curScreen) + _screenOffsets[_curScreen].y;
						}
					} else if (_curScreen < numScreens - 1 && swooshDiff.y > 0.0f) {
						if (thisCamera.transform.position.y < homePosition.y) {
							_curScreen++;
							homePosition.y = _firstScreenPosition.y - (screenWidth * _curScreen) + _screenOffsets[_curScreen].y;
						}
					}
				} else {
					if (_curScreen < numScreens - 1 && thisCamera.transform.position.y < homePosition.y) {
						if (homePosition.y - thisCamera.transform.position.y > screenWidth * 0.50f) {
							_curScreen++;
							homePosition.y = _firstScreenPosition.y - (screenWidth * _curScreen) + _screenOffsets[_curScreen].y;
						}
					} else if (_curScreen > 0 && thisCamera.transform.position.y > homePosition.y) {
						if (thisCamera.transform.position.y - homePosition.y > screenWidth * 0.50f) {
							_curScreen--;
							homePosition.y = _firstScreenPosition.y - (screenWidth * _curScreen) + _screenOffsets[_curScreen].y;
						}
					}
				}
			}
			
			// isDown is cleared below whether or not a drag began.
			_isDragging = false;
			if (DragEnded != null) {
				DragEnded();
			}
		}
		
		isDown = false;
	}
	
	
	protected void OnDragStarted() {
		if (DragStarted != null) {
			DragStarted();
		}
	}
	
	
	protected void OnDragEnded() {
		if (DragEnded != null) {
			DragEnded();
		}
	}
	#region Getters/Setters
	/// <summary>
	/// Changing the style does not move the home; UpdateHomePosition must be called to apply it.
	/// </summary>
	public ScreenSwiperDragStyle dragStyle { get { return _dragStyle; } set {
		if (value == _dragStyle) {
			return;
		} 
		_dragStyle = value;
	}}
	
	/// <summary>
	/// Gets the (zero-based) index of the current screen that this is scrolling through.
	/// </summary>
	/// <value>
	/// The current screen.
	/// </value>
	public int curScreen { get { return _curScreen; } set {
		// Out-of-range values are logged and ignored. A valid value makes the camera jump straight
		// to the page instead of easing, and homeMin and homeMax are not recomputed.
		if (value == _curScreen) {
			return;
		} else if (value < 0 || value >= numScreens) {
			Debug.LogException(new Exception("Screen index out of range"));
			return;
		}
		_curScreen = value;
		
		// move the camera to the current screen...
		Vector3 newHomePosition = thisCamera.transform.position;
		if (_dragStyle == ScreenSwiperDragStyle.Horizontal) {
			newHomePosition.x = _firstScreenPosition.x + (screenWidth * _curScreen);
			newHomePosition.y = _firstScreenPosition.y;
		} else {
			newHomePosition.x = _firstScreenPosition.x;
			newHomePosition.y = _firstScreenPosition.y - (screenWidth * _curScreen);
		}
		thisCamera.transform.position = homePosition = newHomePosition + _screenOffsets[_curScreen];
	}}
	
	public bool isMoving { get { return _isMoving; } }
	
	public bool isDragging { get { return _isDragging; } }
	
	/// <summary>
	/// Disabling mid-drag runs Released at once, so the page choice and DragEnded happen
	/// immediately.
	/// </summary>
	public bool isEnabled { get { return _isEnabled; } set { 
			if (value == _isEnabled) {
				return;
			}
			_isEnabled = value;
			
			if (!_isEnabled) {
				Released();
			}
	}}
	#endregion
	
	
	/// <summary>
	/// True when the distance is under 0.01 (squared distance under 0.0001).
	/// </summary>
	private static bool V3Equal(Vector3 a, Vector3 b){
		return Vector3.SqrMagnitude(a - b) < 0.0001;
	}
}

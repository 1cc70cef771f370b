/*
 * A barrier on one side of a room that can be unlocked, and whose sprite pieces can be resized in
 * the editor as well as in play. In play, Start checks PlayerGameState; if this door's guid is
 * already unlocked, it clears the lock flag for the door's direction on the room data and hides
 * the door and its keypad at once. Unlock clears the same flag, plays the unlock animation and
 * then deactivates the door. The width setter rescales the base piece and moves the caps, and the
 * height setter moves the animated child.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Because of this attribute, Awake, OnEnable and Start also run in the editor, so Start and
/// OnEnable check Application.isPlaying first.
/// </summary>
[ExecuteInEditMode]
public class LightDoor : MonoBehaviour {

	public string guid = string.Empty;

	public Room room;

	public Animation animator;

	public Direction direction;

	public LightDoorKeyPad keyPad;

	public Transform capTop;
	public Transform capBottom;

	public Transform basePiece;

	[SerializeField]
	[HideInInspector]
	private float _width;

	[SerializeField]
	[HideInInspector]
	private float _height;

	[SerializeField]
	[HideInInspector]
	private float _baseWidth;

	private float _baseScale = 1;

	/// <summary>
	/// These are the cap offsets at scale 1; the width setter multiplies them by the base piece's y
	/// scale.
	/// </summary>
	private float _capTopOffset = 123;
	private float _capBottomOffset = -115;

	void Awake() {
		if(room == null) {
			room = GetComponentInParent<Room>();
		}

		if(animator == null) {
			animator = GetComponentInChildren<Animation>();
		}

		tk2dSlicedSprite sprite = GetComponentInChildren<tk2dSlicedSprite>();
		// The sliced sprite's y dimension becomes the reference width only while _baseWidth is
		// still 0; after that the serialized value is kept.
		if(sprite != null && _baseWidth == 0) {
			_baseWidth = _width = sprite.dimensions.y;
		}
    }

    void OnEnable() {
		if(Application.isPlaying && animator != null) {
			animator.Play("LightBarrier_Idle");
		}
    }

    void Start() {
    	if(!Application.isPlaying) {
    		return;
    	}

    	if(PlayerGameState.instance.IsLightDoorUnlocked(guid)) {
    		switch(direction) {
    			case Direction.North:
    				room.roomData.northLocked = false;
    				break;
    			case Direction.East:
    				room.roomData.eastLocked = false;
    				break;
    			case Direction.South:
    				room.roomData.southLocked = false;
    				break;
    			case Direction.West:
    				room.roomData.westLocked = false;
    				break;
    		}
    		gameObject.SetActive(false);
			keyPad.gameObject.SetActive(false);
		}
    }

	public void Unlock() {
		switch(direction) {
			case Direction.North:
				room.roomData.northLocked = false;
				break;
			case Direction.East:
				room.roomData.eastLocked = false;
				break;
			case Direction.South:
				room.roomData.southLocked = false;
				break;
			case Direction.West:
				room.roomData.westLocked = false;
				break;
		}

		StartCoroutine(PlayUnlockAnimation());
	}

	private IEnumerator PlayUnlockAnimation() {
		if(animator != null) {
			animator.Play("LightBarrier_Unlock");
			while(animator.isPlaying) {
				yield return null;
			}
		}

		gameObject.SetActive(false);
	}

	public void Lock() {
	}


	public float width {
		get {
			return _width;
		}
		set {
			if(value == _width) {
				return;
			}

			_width = value;
			
			Vector3 scale = basePiece.localScale;
			// For example, a _baseWidth of 100 and a width of 150 give scale.y 1.5, which places
			// capTop at 184.5 and capBottom at -172.5.
			scale.y = _baseScale * (_width / _baseWidth);
			basePiece.localScale = scale;
			capTop.localPosition = new Vector3(0, _capTopOffset * scale.y, 0);
			capBottom.localPosition = new Vector3(0, _capBottomOffset * scale.y, 0);
		}
	}

	public float height {
		get {
			return _height;
		}
		set {
			if(value == _height) {
				return;
			}

			_height = value;
			
			Vector3 pos = animator.transform.localPosition;
			Debug.Log(transform.localRotation.eulerAngles.z);
			// When the door is rotated 90 degrees, the height is applied on x; otherwise it is
			// applied on y.
			if(FCompare(transform.localRotation.eulerAngles.z, 90)) {
				pos.x = _height;
			}
			else {
				pos.y = _height;
			}

			animator.transform.localPosition = pos;
		}
	}

	private static bool FCompare(float a, float b) {
		// The tolerance absorbs float rounding in Euler angles read back from the rotation.
		return Mathf.Abs(a-b) < 0.0001;
	}
}

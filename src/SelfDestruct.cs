/*
 * Counts down time each frame and then destroys, disables or pools its object; Destroy and Custom
 * both fall to plain destruction, and Null pools or destroys by poolAfterComplete.
 */
using UnityEngine;

public enum SelfDestructType { Null, Destroy, Disable, Pool, Custom }

public class SelfDestruct : MonoBehaviour {
	public SelfDestructType destructType = SelfDestructType.Destroy;
	public float time = 1f;
	float time_;
	bool timeSet_;
	public bool poolAfterComplete;
	public Transform parentHolder;
	public int hitPoints = 20;
	
	
	#region MonoBehaviour methods

	void Start () {
		// OnEnable runs before Start, so a SetTime call between them survives Start, while
		// re-enabling always resets the timer to time.
		if (!timeSet_) {
			time_ = time;
		}
	}
	
	void OnEnable() {
		time_ = time;
		timeSet_ = false;
	}
	
	void Update () {
		time_ -= Time.deltaTime;
		if (time_ <= 0) {
			switch (destructType) {
			case (SelfDestructType.Null):
				if (poolAfterComplete) {
					ObjectPool.PoolObject2(gameObject, false);
				} else {
					Destroy(gameObject);	
				}
				break;
				
			case (SelfDestructType.Disable):
				// A disabled object stops updating, so the countdown halts until OnEnable restarts
				// it.
				gameObject.SetActive(false);
				if (parentHolder != null) {
					transform.parent = parentHolder;
				}
				break;
				
			case (SelfDestructType.Pool):
				ObjectPool.PoolObject2(gameObject, false);
				break;
				
			default:
				Destroy(gameObject);
				break;
			}
			
		}
	}
	#endregion
	
	#region Public and Custom methods
	public void SetTime(float newTime) {
		time_ = newTime;
		timeSet_ = true;
	}
	#endregion
}

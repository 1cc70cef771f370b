/*
 * A meter with two animators. PlayFlash shows SweetSpot for one second, and Remove plays Outro for
 * 0.35 s; both then return to Default. The waits are fixed times, not read from the clips.
 * OnDisable resets the second animator's scale and this object's rotation so a reused meter starts
 * clean.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShieldBreakerMeter : MonoBehaviour {
	public AEAnimationControllerTk2dNew animator;
	public Animator animator2;
	public List<int> sweetSpotFrames;
	public List<int> missFrames;
	
	// =========================================================================================================================================
	// Event handlers
	// =========================================================================================================================================
	void OnDisable()
	{
		animator2.transform.localScale = Vector3.one;
		transform.rotation = Quaternion.identity;
	}
	
	// =========================================================================================================================================
	// Public functions
	// =========================================================================================================================================
	public IEnumerator PlayFlash()
	{
		animator2.Play("SweetSpot");
		
		yield return new WaitForSeconds(1.0f);
		
		animator2.Play("Default");
	}
	
	public IEnumerator Remove()
	{
		animator2.Play("Outro");
		yield return new WaitForSeconds(0.35f);
		animator2.Play("Default");
	}
}

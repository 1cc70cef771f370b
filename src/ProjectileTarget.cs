/*
 * A target marker that can be shown and hidden repeatedly. Hide starts a coroutine that plays
 * Outro, waits one second and returns the object to the pool. Show during that wait cancels it and
 * replays Intro; otherwise Show just activates the object. hideSequence is non-null only while a
 * hide is pending, so a repeated Hide is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProjectileTarget : MonoBehaviour {
	public Animator animator;
	
	IEnumerator hideSequence;
	
	// =========================================================================================================================================
	// Public functions
	// =========================================================================================================================================
	public void Show()
	{
		if(hideSequence != null)
		{
			StopCoroutine(hideSequence);
			hideSequence = null;
			animator.Play("Intro");
		}
		else if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
	}
	
	public void Hide()
	{
		if(hideSequence != null || !gameObject.activeSelf) return;
		
		hideSequence = PlayHide();
		StartCoroutine(hideSequence);
	}
	
	IEnumerator PlayHide()
	{
		animator.Play("Outro");
		yield return new WaitForSeconds(1.0f);
		// Cleared before pooling so a later Show takes the activate path.
		hideSequence = null;
		ObjectPool.PoolObject2(gameObject, false);
	}
}

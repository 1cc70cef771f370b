/*
 * Drives a pooled rocket-fist effect. Miss plays a named Animation clip and then runs
 * HideAndRemove, which blanks the sprites, stops smoke emission, waits for the remaining particles
 * to die out and hands the object to ObjectPool.PoolObject2. OnDisable undoes those changes, so a
 * reused instance starts visible and emitting. FlipH mirrors the effect by turning it 180° about
 * Y.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class GarnetRocketFist:MonoBehaviour
{
	public Animation animator;
	public tk2dSprite fistSprite;
	public tk2dSpriteAnimator fireSprite;
	public ParticleSorter smokeParticles;
	
	public string missAnim = string.Empty;
	
	private bool _flipH = false;
	
	/// <summary>
	/// Restores the animator's rest pose, the white colors and smoke emission changed by Miss and
	/// HideAndRemove, for the next use of this object.
	/// </summary>
	void OnDisable()
	{
		animator.transform.localPosition = Vector3.zero;
		animator.transform.localRotation = Quaternion.identity;
		
		fistSprite.color = Color.white;
		fireSprite.Sprite.color = Color.white;
		
		smokeParticles.GetComponent<ParticleSystem>().enableEmission = true;
	}
	
	public IEnumerator Miss()
	{
		animator.Play(missAnim);
		
		while(animator.isPlaying)
		{
			yield return null;
		}
		
		yield return StartCoroutine(HideAndRemove());
	}
	
	
	public IEnumerator HideAndRemove()
	{
		fistSprite.color = Color.clear;
		fireSprite.Sprite.color = Color.clear;
		
		ParticleSystem pSystem = smokeParticles.GetComponent<ParticleSystem>();
		pSystem.enableEmission = false;
		
		// Waits until the live particles have faded out, so smoke already emitted can finish
		// before the object is pooled.
		while(pSystem.particleCount > 0)
		{
			yield return null;
		}
		
		ObjectPool.PoolObject2(gameObject, false);
	}
	
	public bool FlipH
	{
		get { return _flipH; }
		set
		{
			if(value == _flipH) return;
			
			_flipH = value;
			
			if(_flipH)
			{
				transform.localRotation = Quaternion.Euler(0,180f,0);
			}
			else
			{
				transform.localRotation = Quaternion.identity;
			}
			
			Vector3 pos = fistSprite.transform.localPosition;
			// A 180° turn about Y negates each child's local z in parent space, and negating z
			// here keeps the layering. For example, a fist at local z -1 would otherwise land at
			// +1 after the turn.
			pos.z = -pos.z;
			fistSprite.transform.localPosition = pos;
			
			pos = fireSprite.transform.localPosition;
			pos.z = -pos.z;
			fireSprite.transform.localPosition = pos;
			
			pos = smokeParticles.transform.localPosition;
			pos.z = -pos.z;
			smokeParticles.transform.localPosition = pos;
		}
	}
}

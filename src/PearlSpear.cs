/*
 * A projectile that, while checkForHits is on, moves in a straight line each frame and looks for
 * hits. Each frame it gathers colliders on the HitTargets layer within detectionRadius and reports
 * at most one living Enemy not hit before, through both TargetHit and TargetHitSpear. It
 * deactivates itself once it has travelled maxDistance, and disabling clears its state and raises
 * Death.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PearlSpear : MonoBehaviour {
	public tk2dSprite sprite;
	public float angle;
	public float speed;
	public float maxDistance;
	public float detectionRadius = 4;
	
	float life;
	bool _checkForHits;
	List<BattleCharacter> targetsHit = new List<BattleCharacter>();
	
	public event Action<BattleCharacter> TargetHit;
	public event Action<BattleCharacter, PearlSpear> TargetHitSpear;
	public event Action<PearlSpear> Death;
	
	// =========================================================================================================================================
	// Event handlers
	// =========================================================================================================================================
	void OnEnable()
	{
		targetsHit.Clear();
		// Lifetime is the time needed to cover maxDistance, e.g. 100 / 50 = 2 s. A speed of 0
		// gives -1, which Update treats as no time limit. Because OnDisable zeroes speed, speed
		// must be set before the object is enabled.
		life = speed > 0 ? maxDistance / speed : -1;
	}
	
	void OnDisable()
	{
		_checkForHits = false;
		targetsHit.Clear();
		angle = 0;
		speed = 0;
		OnDeath();
	}
	
	void Update()
	{
		if(!_checkForHits) return;
		
		if(life > 0)
		{
			life -= Time.deltaTime;
			if(life <= 0)
			{
				gameObject.SetActive(false);
				return;
			}
		}
		
		if(speed > 0)
		{
			Vector3 newPosition = transform.position;
			// angle is passed straight to Cos and Sin, so it is in radians.
			newPosition.x += Mathf.Cos(angle) * speed * Time.deltaTime;
			newPosition.y += Mathf.Sin(angle) * speed * Time.deltaTime;
			transform.position = newPosition;
		}
		Collider2D[] colliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), detectionRadius, 1 << LayerMask.NameToLayer("HitTargets"));
		HitTarget hitTarget = null;
		BattleCharacter newTarget = null;
		foreach(Collider2D col in colliders)
		{
			hitTarget = col.GetComponent<HitTarget>();
			if(hitTarget != null && hitTarget.battleCharacter.tag.Equals("Enemy") && !targetsHit.Contains(hitTarget.battleCharacter) && !hitTarget.battleCharacter.stats.isDead)
			{
				newTarget = hitTarget.battleCharacter;
				targetsHit.Add(newTarget);
				// Only the first new target is taken per frame; others still overlapping are
				// picked up on later frames.
				break;
			}
		}
		if(newTarget != null)
		{
			OnTargetHit(newTarget);
		}
	}
	
	// =========================================================================================================================================
	// Protected functions
	// =========================================================================================================================================
	protected void OnTargetHit(BattleCharacter battleCharacter)
	{
		// Each event is copied to a local before the null check and call.
		var handler = TargetHit;
		if(handler != null)
		{
			handler(battleCharacter);
		}
		var spearHandler = TargetHitSpear;
		if(spearHandler != null)
		{
			spearHandler(battleCharacter, this);
		}
	}
	
	protected void OnDeath()
	{
		var handler = Death;
		if(handler != null)
		{
			handler(this);
		}
	}
	
	// =========================================================================================================================================
	// Getters & Setters
	// =========================================================================================================================================
	public bool checkForHits
	{
		get{ return _checkForHits; }
		set
		{
			if(value == _checkForHits) return;
			
			_checkForHits = value;
		}
	}
}

/*
 * Links a hit collider to the BattleCharacter it belongs to. Awake fills either missing reference
 * from this object or its parents.
 */
using UnityEngine;
using System.Collections.Generic;

public class HitTarget:MonoBehaviour
{
	public Collider hitCollider;
	public List<Collider> hitColliders;
	public BattleCharacter battleCharacter;
	
	void Awake()
	{
		if(hitCollider == null) hitCollider = GetComponent<Collider>();
		if(battleCharacter == null) battleCharacter = GetComponentInParent<BattleCharacter>();
	}

}

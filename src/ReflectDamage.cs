/*
 * Reflects a share of the damage this character takes back onto each melee attacker while the
 * component is enabled, subscribing and unsubscribing with enable and disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReflectDamage : MonoBehaviour {
	private BattleCharacter character;
	public float percentage = 0.5f;
	
	void Awake() {
		if(character == null) {
			character = GetComponent<BattleCharacter>();
		}
	}
	
	void OnEnable() {
		character.DamageDealtFrom += HandleOnDamageDealtFrom;
	}
	
	void OnDisable() {
		character.DamageDealtFrom -= HandleOnDamageDealtFrom;
	}
	
	private void HandleOnDamageDealtFrom(int damage, bool blocked, List<BattleCharacter> from, IAction action) {
		if(action == null)
			return;
		if(action.targetDistance == TargetDistance.Melee) {
			for(int j = 0, jl = from.Count; j < jl; ++j) {
				// Each attacker takes at least 1 damage. With 1 damage and 0.5, RoundToInt(0.5)
				// gives 0, which is raised to 1.
				from[j].DoDamage(new DamageResult(Mathf.Max(1,Mathf.RoundToInt(damage * percentage)), false), false);
			}
		}
	}
}

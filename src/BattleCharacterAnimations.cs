/*
 * Serializable set of animation names with defaults. The paralyzed idle and hit names default to
 * the same names as the normal ones.
 */
using UnityEngine;
using System;

[Serializable]
public class BattleCharacterAnimations {
	
	public string idle = "idle";
	public string idleBattle = "idle_battle";
	public string idleBattleParalyzed = "idle_battle";
	public string idleHurt = "idle_hurt";
	
	public string hit = "hit";
	public string hitParalyzed = "hit";
	
	public string activate = "activate";
	public string deactivate = "deactivate";
	public string death = "death";
}

/*
 * Serializable state flags for a battle character. All start false except isTargetable, showHealth
 * and canBlock, which start true.
 */
using UnityEngine;
using System;

[Serializable]
public class BattleCharacterProperties {
	public bool isFlying;
	public bool isUnderground;
	public bool isInvincible;
	public bool isStealthed;
	public bool isParalyzed;
	public bool isKnockedOut;
	public bool isFallen;
	public bool isElite;
	public bool isTargetable = true;
	public bool showHealth = true;
	public bool canBlock = true;
}

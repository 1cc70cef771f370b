/*
 * Static battle helpers: damage formulas for one or several attackers against one target, pooled
 * floating damage and heal numbers, scattered loot drops, and an average of character positions.
 * Both damage paths run the same order: jitter attack, scale by the modifier and color bonuses,
 * roll a critical from luck, subtract rounded-up defense, clamp to at least 1, and zero the result
 * for invincible targets.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleHelper
{
	public static bool showDamagePoints = true;
	public static bool showHealPoints = true;
	/// <summary>
	/// Only turns off the 1.5x multiplier; DamageResult still reports isCritical from the roll.
	/// </summary>
	public static bool useCriticalDamage = true;	
	
	/// <summary>
	/// Static, so it persists across calls and characters and consecutive drops land on alternate
	/// sides.
	/// </summary>
	private static bool lootFlip = false;
	public BattleHelper()
	{
	
	}
	
	public static DamageResult CalculateDamage(BattleCharacter caster, BattleCharacter target, float damageModifier)
	{
		float calculatedAttack = caster.stats.calculatedAttack;
	
		// Jitter of up to 10% of base attack either way, e.g. baseAttack 30 gives ±3, added before
		// the modifier so it is scaled with it.
		float randomOffset = caster.stats.baseAttack * 0.10f;
		calculatedAttack += Random.Range(-randomOffset, randomOffset);
	
		calculatedAttack *= damageModifier;
	
		calculatedAttack *= caster.stats.GetColorAttackBonus(target.color);
	
		float calculatedDefense = target.stats.calculatedDefense;
	
		calculatedDefense *= target.stats.GetColorDefenseBonus(caster.color);
	
		float calculatedLuck = caster.stats.calculatedLuck;
	
		calculatedLuck *= caster.stats.GetColorLuckBonus(target.color);
	
		// Luck of exactly zero skips the roll and is never critical; otherwise rounded-up luck
		// goes to Roll.QuickRoll and only a result of 40 or more counts.
		bool isCritical = calculatedLuck.Equals(0f) ? false : Roll.QuickRoll(1, 40, Mathf.CeilToInt(calculatedLuck)) >= 40;
		if(useCriticalDamage && isCritical)
		{
			calculatedAttack *= 1.5f;
		}

		// Both sides are rounded up first: attack 20.3 and defense 7.2 give 21 - 8 = 13. If
		// defense wins the hit still deals 1, unless the target is invincible, which gives 0.
		int damage = Mathf.Max(1, Mathf.CeilToInt(calculatedAttack) - Mathf.CeilToInt(calculatedDefense));
		
		if(target.properties.isInvincible)
		{
			damage = 0;
		}    
    
		return new DamageResult(damage, isCritical);
	}
	
	/// <summary>
	/// Sums each caster's attack, luck and color bonuses, each caster adding its own jitter, then
	/// averages them so the single-caster formula runs on one blended attacker. The count is a
	/// divisor, so the list needs at least one caster.
	/// </summary>
	public static DamageResult CalculateDamage(List<BattleCharacter> casters, BattleCharacter target, float damageModifier)
	{
		float calculatedAttack = 0;
		float calculatedLuck = 0;
		float calculatedColor = 0;
		float calculatedTargetColor = 0;
		float calculatedTargetLuck = 0;
	
		//Calculation is done differently for multiple casters.
		int lenCasters = casters.Count;
		for(int a = 0; a < lenCasters; a++)
		{
			calculatedAttack += casters[a].stats.calculatedAttack;
			calculatedLuck += casters[a].stats.calculatedLuck;
			
			float randomOffset = casters[a].stats.baseAttack * 0.10f;
			calculatedAttack += Random.Range(-randomOffset, randomOffset);
			
			calculatedColor += casters[a].stats.GetColorAttackBonus(target.color);
			calculatedTargetColor += target.stats.GetColorDefenseBonus(casters[a].color);
			calculatedTargetLuck += casters[a].stats.GetColorLuckBonus(target.color);
		}
	
		//Get the average of all attributes to work with the single caster formula.
		calculatedAttack = calculatedAttack / lenCasters;
		calculatedLuck = calculatedLuck / lenCasters;
		calculatedColor = calculatedColor / lenCasters;
		calculatedTargetColor = calculatedTargetColor / lenCasters;
		calculatedTargetLuck = calculatedTargetLuck / lenCasters;
	
		calculatedAttack *= damageModifier;
		calculatedAttack *= calculatedColor;

		float calculatedDefense = target.stats.calculatedDefense;
		calculatedDefense *= calculatedTargetColor;
	
		// Average luck times average luck bonus, e.g. luck 4 and 6 with bonuses 1 and 1.5 gives 5
		// * 1.25 = 6.25, rounded up to 7 for the roll.
		calculatedLuck *= calculatedTargetLuck;

		bool isCritical = calculatedLuck.Equals(0f) ? false : Roll.QuickRoll(1, 40, Mathf.CeilToInt(calculatedLuck)) >= 40;
		if(useCriticalDamage && isCritical)
		{
			calculatedAttack *= 1.5f;
		}
	
		int damage = Mathf.Max(1, Mathf.CeilToInt(calculatedAttack) - Mathf.CeilToInt(calculatedDefense));
		
		if(target.properties.isInvincible)
		{
			damage = 0;
		}
	
		return new DamageResult(damage, isCritical);
	}
	
	public static void ShowDamagePoints(BattleCharacter target, int amount, bool critical)
	{
		if(!showDamagePoints)
		{
			return;
		}
	
		tk2dTextMesh hitPoints;
		
		// Orange numbers mark a critical hit, pink a normal one.
		Transform hitPointsTransform = ObjectPool.instance.GetObjectForType(critical ? "Hit_Numbers_Orange" : "Hit_Numbers_Pink", false, default(Vector3), true).transform;
		
		hitPointsTransform.position = target.hitPointsPosition + new Vector3(0,-20,0);
		
		hitPoints = hitPointsTransform.GetComponentInChildren<tk2dTextMesh>();
		hitPoints.text = amount.ToString();
	}
	
	public static void ShowHealPoints(BattleCharacter target, int amount)
	{
		if(!showHealPoints)
		{
			return;
		}
	
		tk2dTextMesh hitPoints;
		
		Transform hitPointsTransform = ObjectPool.instance.GetObjectForType("Hit_Numbers_Green", false, default(Vector3), true).transform;
		
		hitPointsTransform.position = target.hitPointsPosition + new Vector3(-5,0,0);
		
		hitPoints = hitPointsTransform.GetComponentInChildren<tk2dTextMesh>();
		hitPoints.text = "+" + amount;
	}
	
	public static void DropItem(Item item, int count, BattleCharacter from)
	{
		LootDrop lootDrop;
		Vector3 pos;
		int i;
		
		for(i = 0; i < count; i++)
		{  
			lootDrop = ObjectPool.instance.GetObjectByComponent<LootDrop>("ItemDrop", false);
			pos = new Vector3(from.center.x, from.transform.position.y, 0);

			float angle = 0;
			// Radians between 0 and π/2; on flipped calls it is mirrored into π/2..π, e.g. 0.3
			// becomes π - 0.3 ≈ 2.84.
			float range = (Random.Range(0f, (Mathf.PI / 2.0f)));

			if(lootFlip)
			{
				range = (Mathf.PI / 2.0f) + ((Mathf.PI / 2.0f) - range);
			}

			lootFlip = !lootFlip;
			angle = range;
			
			float power = Random.Range(35f, 80f);
			lootDrop.sortable.SetSortingOrder(from.sortable.sortingOrder);
			lootDrop.item = item;
			lootDrop.Drop(pos, angle, power);
		}
	}
	
	public static void DropItem(int uid, int count, BattleCharacter from)
	{
		DropItem(ItemDatabase.instance.GetItemById(uid), count, from);
	}
	
	/// <summary>
	/// Sum of transform positions divided by the count, so the list needs at least one character.
	/// </summary>
	public static Vector3 GetAveragePosition(List<BattleCharacter> characters)
	{
		Vector3 position = Vector3.zero;
		int len = characters.Count;
		for(int a = 0; a < len; a++)
		{
			position += characters[a].transform.position;
		}
		
		return position / len;
	}
}

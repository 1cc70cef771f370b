/*
 * Heals every target, with a heal animation and, for gems, a random voice line. In battle it heals
 * at once; out of battle it shows each target's health bar around the heals. -1 as healAmount
 * heals the whole missing amount.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;
using I2.Loc;

public class TogetherBreakfast : ItemActionEffect
{
	public GameObject gemGUIPrefab;
	public int healAmount = -1;
	
	public override IEnumerator Play()
	{
		yield return StartCoroutine(base.Play());
		
		// Unity object truthiness: a missing or destroyed controller means out of battle.
		yield return StartCoroutine(_battleController ? PlayInBattle() : PlayOutOfBattle());

		yield return StartCoroutine(CloseBackpack());
	}
	
	private IEnumerator PlayInBattle()
	{
		itemSprite.gameObject.SetActive(false);
		
		int len = _targets.Count;
		for(int a = 0; a < len; a++)
		{
			BattleCharacter target = _targets[a];
			
			// Targets already at full health get no heal, animation or voice.
			if(target.stats.hitPoints == target.stats.calculatedHitPoints)
			{
				continue;
			}
			
			if(healAmount == -1)
			{
				target.Heal(target.stats.calculatedHitPoints - target.stats.hitPoints);
			}
			else
			{
				target.Heal(healAmount);
			}
			
			target.PlayHeal();
			
			// The voice is a gem's (each with at least one sound); Steven, also a target, has none.
			if(!(target is GemBC))
			{
				continue;
			}
			List<string> sounds = (target as GemBC).givenItemSounds;
			GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + (sounds[Random.Range(0, sounds.Count)]), GFAudioManager.SFX_GROUP, "");
		}
		
		yield return new WaitForSeconds(0.5f);
	}
	
	/// <summary>
	/// Unlike the battle path, every target is healed and voiced, so each must be a GemBC with a
	/// PlayerCharacter component.
	/// </summary>
	private IEnumerator PlayOutOfBattle()
	{
		int len = _targets.Count;
		for(int a = 0; a < len; a++)
		{
			(_targets[a].GetComponent(typeof(PlayerCharacter)) as PlayerCharacter).gemHealthTap.Show();
		}

		// Short pause after the health bars appear, before healing.
		yield return new WaitForSeconds(0.25f);

		itemSprite.gameObject.SetActive(false);
		
		for(int b = 0; b < len; b++)
		{			
			if(healAmount == -1)
			{
				_targets[b].Heal(_targets[b].stats.calculatedHitPoints - _targets[b].stats.hitPoints);
			}
			else
			{
				_targets[b].Heal(healAmount);
			}
		
			_targets[b].PlayHeal();
			
			List<string> sounds = (_targets[b] as GemBC).givenItemSounds;
			GFAudioManager.instance.PlayClipFromResources("Audio/SFX/" + (sounds[Random.Range(0, sounds.Count)]), GFAudioManager.SFX_GROUP, "");
		}
		
		// Keeps the bars visible while the heals play out.
		yield return new WaitForSeconds(1.5f);
		
		for(int i = 0; i < len; i++)
		{
			(_targets[i].GetComponent(typeof(PlayerCharacter)) as PlayerCharacter).gemHealthTap.Hide();
		}
	}
}

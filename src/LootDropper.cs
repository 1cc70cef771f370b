/*
 * Rolls loot when its BattleCharacter dies, or on demand through ForceDropLoot. The
 * dropOnDeathComplete flag chooses whether the roll happens on Death or on DeathComplete. Each
 * entry of items (when includeDefault is set) and of additionalItems is rolled against the chance
 * at the same index, and a separate roll may send light-bit particles to the currency counter.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BattleCharacter))]
public class LootDropper:MonoBehaviour
{
	private BattleCharacter _battleCharacter;
	private LightBitParticles _lightBits;
	
	public List<Item> items = new List<Item>();
	public List<int> chances = new List<int>();
	
	public List<Item> additionalItems = new List<Item>();
	public List<int> additionalChances = new List<int>();
	
	public float dropBitsChance = 0.75f;
	
	public int minBits = 5;
	public int maxBits = 15;
	[HideInInspector]
	public bool includeDefault = true;
	
	public bool dropOnDeathComplete = true;
	
	public bool isActive = true;

	static int starPointUID = 5;

	void Awake()
	{
		_battleCharacter = GetComponent<BattleCharacter>();
		
		_battleCharacter.Death += HandleDeath;
		_battleCharacter.DeathComplete += HandleOnDeathComplete;
	}
	
	/// <summary>
	/// Replaces the lists rather than appending to them. The chances must line up index by index
	/// with the items, because DropLoot reads both lists at the same index.
	/// </summary>
	public void SetAdditionalItems(List<Item> items, List<int> chances)
	{
		additionalItems.Clear();
		additionalChances.Clear();
		
		additionalItems.AddRange(items);
		additionalChances.AddRange(chances);
	}
	
	public void ForceDropLoot()
	{
		if(_battleCharacter.gameObject.activeSelf) DropLoot();
	}
	
	private void HandleDeath(BattleCharacter character)
	{
		if(isActive && !dropOnDeathComplete) DropLoot();
	}

	private void HandleOnDeathComplete(BattleCharacter obj)
	{
		if(isActive && dropOnDeathComplete) DropLoot();
	}
	
	private void DropLoot()
	{		
		int time = 1;
		
		int length;
		
		if(includeDefault)
		{
			length = items.Count;
			
			for(int i=0;i<length;i++)
			{

				// Items whose uid equals starPointUID are skipped once BattleController has no
				// enemies left.
				if(items[i].uid.Equals(starPointUID) && BattleController.instance.enemies.Count == 0) continue;

				// Random.Range(0,100) gives 0 to 99, so a chance c passes for c+1 of every 100
				// rolls. A chance of 0 still drops 1 time in 100, and 99 or more always drops.
				if(Random.Range(0,100) <= chances[i]) BattleHelper.DropItem(items[i],time,_battleCharacter);
			}
		}
		
		if(additionalItems.Count > 0)
		{
			length = additionalItems.Count;
			
			for(int i=0;i<length;i++)
			{

				if(additionalItems[i].uid.Equals(starPointUID) && BattleController.instance.enemies.Count == 0) continue;

				if(Random.Range(0,100) <= additionalChances[i]) BattleHelper.DropItem(additionalItems[i],time,_battleCharacter);
			}
		}
		
		if(Random.value < dropBitsChance)
		{
			_lightBits = ObjectPool.instance.GetObjectByComponent<LightBitParticles>("LightBit_ParticleSystem",false);
			_lightBits.transform.position = _battleCharacter.center;
			_lightBits.gameObject.SetActive(true);
			
			// Random.Range with ints excludes the maximum, so the default settings send 5 to 14
			// bits.
			_lightBits.Send(Random.Range(minBits,maxBits),GUICamera.instance.currencyCounter.sprite.gameObject,0.25f,30f,1.06f);

			GUICamera.instance.currencyCounter.Show(0f);
		}
	}
}

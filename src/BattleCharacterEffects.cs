using UnityEngine;
using System;

[Serializable]
public class BattleCharacterEffects {
	// have a special effect that's spawned when we're hit (if not null)
	public GameObject hitParticlePrefab;
	
	/// <summary>
	/// Spawned on death when set; null means no effect.
	/// </summary>
	public GameObject deathParticlePrefab;
}

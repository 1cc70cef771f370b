/*
 * Gathers the party around a healing pool, plays its activation, and heals every member after the
 * leader, then lets the followers resume following. Prepare caches the leader's StevenBC and the
 * party list for Enter, and Finish clears both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealingPoolEvent: RoomEvent {

	public HealingPool			healingPool;
	public AudioClip			healingPoolSound;

	// Component references
	StevenBC					stevenBC;
	List<PlayerCharacter>		_party;

	public override void Prepare() {
		base.Prepare();
		stevenBC = _gameController.leader.battleChar as StevenBC;
		_party = _gameController.party;
	}

	public override IEnumerator Enter() {
		
		// Gather them around the healing pool
		Vector3 leaderPosition = healingPool.transform.position + new Vector3(0f, -40f, 0f);
		// The join lets a single yield wait until every character has reached its spot.
		CoroutineJoin coroutineJoin = new CoroutineJoin();
		stevenBC.movement.CancelRunTo();
		coroutineJoin.Add(stevenBC.movement.RunTo(leaderPosition));
		int len = _party.Count;
		for (int i = 1; i < len; i++) {
			_party[i].follow.enabled = false;
			// Index 0 is the leader, so member 1 takes diamondNorth[0], member 2 takes
			// diamondNorth[1], and so on.
			coroutineJoin.Add(_party[i].battleChar.movement.RunTo(leaderPosition + PartyFormation.diamondNorth[i-1]));
		}
		yield return StartCoroutine(coroutineJoin.Start(this));
		
		// Play the animation and heal the party
		healingPool.animator.Play("Activate");
		GFAudioManager.instance.PlayClip(healingPoolSound, 1.0f, false, 0, 128, GFAudioManager.SFX_GROUP);
		yield return new WaitForSeconds(1.0f);
		stevenBC.animator.Play("heal");
		for (int i = 1; i < len; i++) {
			_party[i].battleChar.Heal(-1);
			_party[i].animator.Play("healed", true);
		}
		yield return new WaitForSeconds(1.0f);
		healingPool.animator.enabled = false;
		
		// Release party
		for (int i = 1; i < len; i++) {
			// Re-enables the following that was turned off before the gathering run.
			_party[i].follow.enabled = true;
		}
	}

	public override void Finish() {
		stevenBC = null;
		_party = null;
		base.Finish();
	}

}

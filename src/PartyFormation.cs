using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spots for the followers around the leader: offsets[i] is for party member i+1.
/// </summary>
public class PartyFormation : MonoBehaviour {
	/// <summary>
	/// A diamond with the leader at its south point.
	/// </summary>
	public static readonly List<Vector3> diamondNorth = new List<Vector3>() {
		new Vector3(-40f, 25f, 0f),
		new Vector3(40f, 25f, 0f),
		new Vector3(0f, 50f, 0f)
	};

	/// <summary>
	/// Behind an east-facing leader; callers mirror x for the other side.
	/// </summary>
	public List<Vector3> offsets = new List<Vector3>() {
		new Vector3(-50f, 30f, 0f),
		new Vector3(-50f, -30f, 0f),
		new Vector3(-100f, 0f, 0f)
	};

	/// <summary>
	/// The followers run to their spots behind the leader (mirrored when it faces west), facing
	/// the leader's way; ends when all have arrived.
	/// </summary>
	public IEnumerator MoveIntoFormation(List<BattleCharacter> party) {
		BattleCharacter leader = party[0];
		Vector3 mirror = new Vector3(leader.direction.direction == Direction.West ? -1f : 1f, 1f, 1f);
		for (int i = 1; i < party.Count; i++) {
			party[i].movement.CancelRunTo();
			party[i].StartCoroutine(party[i].movement.RunTo(leader.transform.position + Vector3.Scale(offsets[i - 1], mirror), leader.direction.direction));
		}
		while (party.Exists(c => c.movement.isRunning)) {
			yield return null;
		}
	}
}

using System.Collections;
using UnityEngine;

/// <summary>
/// Waits that count real time, so they also run while the game is paused (time scale 0).
/// </summary>
public static class IndependentTime {
	public static IEnumerator WaitForSeconds(float seconds) {
		while (seconds > 0f) {
			yield return null;
			seconds -= Time.unscaledDeltaTime;
		}
	}
}

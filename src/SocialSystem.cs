using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the platform's achievement service (a sign-in service that isn't here): it only
/// records which achievements were unlocked in this run.
/// </summary>
public static class SocialSystem {
	private static HashSet<string> _unlocked = new HashSet<string>();

	public static void UnlockAchievementId(string id) {
		if (_unlocked.Add(id)) {
			Debug.Log("Achievement unlocked: " + id);
		}
	}

	public static IEnumerable<string> unlocked {
		get { return _unlocked; }
	}

	public static bool IsAchievementUnlocked(string id) {
		return _unlocked.Contains(id);
	}

	public static void ResetAchievements() {
		_unlocked.Clear();
	}
}

using UnityEngine;

/// <summary>
/// Dice rolls: QuickRoll(2, 6, 1) is two six-sided dice plus 1, from 3 to 13.
/// </summary>
public class Roll {
	public static int QuickRoll(int count, int sides, int modifier) {
		int total = modifier;
		for(int i = 0; i < count; i++) {
			total += Random.Range(1, sides + 1);
		}
		return total;
	}
}

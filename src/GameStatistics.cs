/*
 * Keeps a persisted count of prism creatures killed. Load reads the count from saved data, and
 * each assignment updates the cached value and writes it back immediately under the same key.
 */
using UnityEngine;

public class GameStatistics {
	
	private static int _numPrismCreaturesKilled = 0;
	
	public static void Load() {
		_numPrismCreaturesKilled = SaveUtility.GetInt("GameStatistics_numPrismCreaturesKilled", 0);
	}
	
	public static int numPrismCreaturesKilled {
		get {
			return _numPrismCreaturesKilled;
		}
		set {
			_numPrismCreaturesKilled = value;
			SaveUtility.SetInt("GameStatistics_numPrismCreaturesKilled", _numPrismCreaturesKilled, true);
		}
	}
}

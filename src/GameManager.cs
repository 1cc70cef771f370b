/// <summary>
/// Holds the difficulty chosen for this run; boot reads it from the save.
/// </summary>
public static class GameManager {
	public static GameDifficulty difficulty;
}

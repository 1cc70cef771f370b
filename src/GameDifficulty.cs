/// <summary>
/// Null means no difficulty chosen yet (a fresh or reset save).
/// </summary>
public enum GameDifficulty { Null, Normal, Diamond }

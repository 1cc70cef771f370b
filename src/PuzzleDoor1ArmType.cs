/// <summary>
/// Gem colour an arm of a gem-collection puzzle door takes.
/// </summary>
public enum PuzzleDoor1ArmType { Red, Orange, Green, Blue, Indigo }

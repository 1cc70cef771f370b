/// <summary>
/// How a puzzle door opens: by gems placed in its arms or by tapping platforms in order.
/// </summary>
public enum PuzzleDoorType { GemCollection, TapSequence }

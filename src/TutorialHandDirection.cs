/// <summary>
/// Where a TutorialHand points from; Left is its unturned pose.
/// </summary>
public enum TutorialHandDirection {
	Left,
	Right,
	Up,
	Down
}

/// <summary>
/// The gesture a TutorialHand acts out.
/// </summary>
public enum TutorialHandType {
	Tap,
	Point,
	Drag,
	Slice
}

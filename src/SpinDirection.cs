/// <summary>
/// The two ways a spin can turn: clockwise or counter-clockwise.
/// </summary>
public enum SpinDirection {
	Clockwise,
	CounterClockwise
}

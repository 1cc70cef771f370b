/// <summary>
/// The game controller input a TutorialMFiController shows.
/// </summary>
public enum TutorialMFiControllerType {
	PressA,
	StickUp,
	StickRight,
	StickDown,
	StickSwing
}

/// <summary>
/// Symbol of a tap platform; its lower-case name picks the platform and key sprites.
/// </summary>
public enum PuzzleDoorTapPlatformType { Circle, Triangle, Square }

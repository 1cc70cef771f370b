/// <summary>
/// The remote gesture a TutorialAppleTVRemote loops; its clip is the lowercased name.
/// </summary>
public enum TutorialAppleTVRemoteType {
	Click,
	SwipeUp
}

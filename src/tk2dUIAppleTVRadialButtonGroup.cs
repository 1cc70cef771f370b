/// <summary>
/// The focus group of buttons laid out on a ring (the action ring's).
/// </summary>
public class tk2dUIAppleTVRadialButtonGroup : tk2dUIAppleTVButtonGroup {
}

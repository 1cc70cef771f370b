/// <summary>
/// The beetle's charge knocks the holder out (properties.isKnockedOut) for its rounds.
/// </summary>
public class BeetleKnockout : StatusEffect {
	public override bool knocksOut { get { return true; } }

	protected override string defaultIconSpriteName { get { return "gui_knockout_icon"; } }
}

/// <summary>
/// The holder is entranced (properties.isKnockedOut) and skips its turns while it lasts.
/// </summary>
public class Mesmerize : StatusEffect {
	public override bool knocksOut { get { return true; } }

	protected override string defaultIconSpriteName { get { return "gui_mesmerize_icon"; } }
}

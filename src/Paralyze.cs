/// <summary>
/// The holder is paralyzed (properties.isParalyzed) and skips its turns while it lasts.
/// </summary>
public class Paralyze : StatusEffect {
	public override bool paralyzes { get { return true; } }

	protected override string defaultIconSpriteName { get { return "gui_paralyze_icon"; } }
}

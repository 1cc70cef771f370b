/// <summary>
/// Lowers the holder's defense modifier by GameSettings.defenseDownModifier while it lasts.
/// </summary>
public class DefenseDown : StatusEffect {
	public override void Apply() {
		_character.stats.AddToStatModifier(CharacterStatsType.Defense, GameSettings.instance.defenseDownModifier);
	}

	public override void Remove() {
		_character.stats.AddToStatModifier(CharacterStatsType.Defense, -GameSettings.instance.defenseDownModifier);
	}

	protected override string defaultIconSpriteName { get { return "gui_defensedown_icon"; } }
}

/// <summary>
/// Lowers the holder's attack modifier by the game settings' attackDownModifier while it lasts.
/// </summary>
public class AttackDown : StatusEffect {
	public override void Apply() {
		_character.stats.AddToStatModifier(CharacterStatsType.Attack, GameSettings.instance.attackDownModifier);
	}

	public override void Remove() {
		_character.stats.AddToStatModifier(CharacterStatsType.Attack, -GameSettings.instance.attackDownModifier);
	}

	protected override string defaultIconSpriteName { get { return "gui_attackdown_icon"; } }
}

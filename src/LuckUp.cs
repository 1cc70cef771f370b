/// <summary>
/// Raises the holder's luck modifier by GameSettings.luckUpModifier while it lasts.
/// </summary>
public class LuckUp : StatusEffect {
	public override void Apply() {
		_character.stats.AddToStatModifier(CharacterStatsType.Luck, GameSettings.instance.luckUpModifier);
	}

	public override void Remove() {
		_character.stats.AddToStatModifier(CharacterStatsType.Luck, -GameSettings.instance.luckUpModifier);
	}

	public override StatusEffectType type { get { return StatusEffectType.Buff; } }

	protected override string defaultIconSpriteName { get { return "gui_luckup_icon"; } }
}

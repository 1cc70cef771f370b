/// <summary>
/// Doubles the holder's luck (its luck modifier +1) while it lasts.
/// </summary>
public class LuckUp : StatusEffect {
	public override void Apply() {
		_character.stats.AddToStatModifier(CharacterStatsType.Luck, 1f);
	}

	public override void Remove() {
		_character.stats.AddToStatModifier(CharacterStatsType.Luck, -1f);
	}

	public override StatusEffectType type { get { return StatusEffectType.Buff; } }

	protected override string defaultIconSpriteName { get { return "gui_luckup_icon"; } }
}

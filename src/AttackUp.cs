/// <summary>
/// Raises the holder's attack modifier by the game settings' attackUpModifier while it lasts.
/// </summary>
public class AttackUp : StatusEffect {
	public override void Apply() {
		_character.stats.AddToStatModifier(CharacterStatsType.Attack, GameSettings.instance.attackUpModifier);
	}

	public override void Remove() {
		_character.stats.AddToStatModifier(CharacterStatsType.Attack, -GameSettings.instance.attackUpModifier);
	}

	public override StatusEffectType type { get { return StatusEffectType.Buff; } }

	protected override string defaultIconSpriteName { get { return "gui_attackup_icon"; } }
}

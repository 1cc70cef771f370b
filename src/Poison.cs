using UnityEngine;

/// <summary>
/// Damage at each round end, with a green pulse on the holder.
/// </summary>
public class Poison : StatusEffect {
	private TintTween _tint;

	public override void Apply() {
		DamageEachRound(GameSettings.instance.poisonDamage, GameSettings.instance.poisonDamageIsPercent);
		_tint = _character.AddTint(new Color(0.3f, 1f, 0.2f, 0.6f));
	}

	public override void Remove() {
		_character.RemoveTint(_tint);
	}

	protected override string defaultIconSpriteName { get { return "gui_poison_icon"; } }
}

using UnityEngine;

/// <summary>
/// Damage at each round end, with an orange pulse on the holder.
/// </summary>
public class Burn : StatusEffect {
	private TintTween _tint;

	public override void Apply() {
		DamageEachRound(GameSettings.instance.burnDamage, GameSettings.instance.burnDamageIsPercent);
		_tint = _character.AddTint(new Color(1f, 0.45f, 0f, 0.6f));
	}

	public override void Remove() {
		_character.RemoveTint(_tint);
	}

	protected override string defaultIconSpriteName { get { return "gui_burn_icon"; } }
}

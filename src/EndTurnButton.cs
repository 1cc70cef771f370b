using Holoville.HOTween;
using UnityEngine;

public enum EndTurnButtonState {
	ActiveCold,
	ActiveHot
}

/// <summary>
/// The battle bar's End Turn button. It turns "hot" (its hot sprite, pulsing) once no stars are left to spend.
/// </summary>
public class EndTurnButton : MonoBehaviour {
	public tk2dUIItem uiItem;
	public tk2dSprite sprite;
	public string coldSpriteName = "gui_button_endturn";
	public string hotSpriteName = "gui_button_endturn_hot";
	public float pulseScale = 1.1f;

	private EndTurnButtonState _state;

	public EndTurnButtonState state {
		get { return _state; }
		set {
			_state = value;
			HOTween.Kill(sprite);
			sprite.scale = Vector3.one;
			if (value == EndTurnButtonState.ActiveHot) {
				sprite.SetSprite(hotSpriteName);
				HOTween.To(sprite, 0.4f, new TweenParms().Prop("scale", new Vector3(pulseScale, pulseScale, 1f)).Loops(-1, LoopType.Yoyo).Ease(EaseType.EaseInOutSine));
			} else {
				sprite.SetSprite(coldSpriteName);
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// A fallen gem's pooled remains: plays its animation when shown and stays on the gem until the
/// gem revives (GemBC returns it to the pool).
/// </summary>
public class GemDeath : MonoBehaviour {
	public AEAnimationTk2dNew anim;
	public GemBC gemCharacter;

	private void OnEnable() {
		anim.GoToAndPlay(0);
	}

	private void Update() {
		if(gemCharacter != null) {
			transform.position = gemCharacter.transform.position;
		}
	}
}

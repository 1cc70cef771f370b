using UnityEngine;

/// <summary>
/// The title screen. After the final battle it is told to add the red light to the lights won.
/// </summary>
public class TitleScreenController : MonoBehaviour {
	public static bool addRedLight;

	void Start() {
		if (addRedLight) {
			addRedLight = false;
			PlayerGameState.instance.AddLight(CharacterColor.Red, true);
		}
	}
}

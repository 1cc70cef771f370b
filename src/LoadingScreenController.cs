using System.Collections;
using UnityEngine;

/// <summary>
/// The loading screen's scene: it shows for a frame, then loads the scene named levelToLoad.
/// </summary>
public class LoadingScreenController : MonoBehaviour {
	public static string levelToLoad = "TitleScreen";

	IEnumerator Start() {
		yield return null;
		Application.LoadLevel(levelToLoad);
	}
}

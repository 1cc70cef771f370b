using UnityEngine;

/// <summary>
/// Stand-in for the watcher of the platform's sign-in service (not here): Init signs the local
/// player in at once; achievements are recorded by SocialSystem.
/// </summary>
public class SocialWatcher : MonoBehaviour {
	private static SocialWatcher _instance;

	public static SocialWatcher instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("SocialWatcher");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<SocialWatcher>();
			}
			return _instance;
		}
	}

	public void Init() {
		Debug.Log("Signed in to the achievement service");
	}
}

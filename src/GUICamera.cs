using UnityEngine;

/// <summary>
/// The camera that draws the GUI, holding the anchors GUI objects are placed under and the
/// scene's GUI screens.
/// </summary>
[RequireComponent(typeof(Camera))]
public class GUICamera : MonoBehaviour {
	public static GUICamera instance;

	public Transform anchorUpperCenter;
	public Transform anchorMiddleCenter;
	public Transform anchorLowerCenter;
	public Transform anchorLowerRight;

	public BattleGUI battleGUI;
	public PauseScreen pauseScreen;
	/// <summary>
	/// The pause screen laid out for a lost battle (retry or exit).
	/// </summary>
	public PauseScreen gameOverScreen;
	public PauseButton pauseButton;
	public CurrencyCounter currencyCounter;
	public CinemaBars cinemaBars;

	void Awake() {
		instance = this;
	}
}

using UnityEngine;

public enum EnemyHealthBarType { Normal, Yellow, Boss }

/// <summary>
/// An enemy's hit point bar above its head (a child of the enemy). It shows while targets are
/// picked (Show(0) until Hide) or for tapDuration seconds when the enemy is tapped while tapToShow
/// is set; its HarmonyBar fill follows the hit points.
/// </summary>
public class EnemyHealthBar : MonoBehaviour {
	private static string[] frameSprites = { "gui_enemyhealth_normal", "gui_enemyhealth_yellow", "gui_enemyhealth_boss" };

	public HarmonyBar bar;
	public tk2dSprite frame;
	public Vector3 offset = new Vector3(0f, 10f, 0f);
	public float tapDuration = 2f;
	public bool tapToShow;
	/// <summary>
	/// While false the bar stays hidden.
	/// </summary>
	public bool isEnabled = true;

	private BattleCharacter _battleCharacter;
	private float _hideTime;

	private void Awake() {
		_battleCharacter = GetComponentInParent<BattleCharacter>();
		bar.gameObject.SetActive(false);
	}

	private void Start() {
		bar.battleCharacter = _battleCharacter;
		_battleCharacter.uiItem.OnDown += HandleOnDown;
	}

	private void Update() {
		if(bar.gameObject.activeSelf && (!isEnabled || Time.time >= _hideTime || _battleCharacter.stats.isDead)) {
			Hide();
		}
	}

	public void SetType(EnemyHealthBarType type) {
		frame.SetSprite(frameSprites[(int)type]);
	}

	public void RefreshPosition() {
		transform.position = _battleCharacter.top + offset;
	}

	/// <summary>
	/// A duration of 0 or less keeps the bar up until Hide.
	/// </summary>
	public void Show(float duration) {
		if(!isEnabled || _battleCharacter.stats.isDead) {
			return;
		}
		_hideTime = duration > 0 ? Time.time + duration : float.MaxValue;
		bar.gameObject.SetActive(true);
	}

	public void Hide() {
		bar.gameObject.SetActive(false);
	}

	private void HandleOnDown() {
		if(tapToShow) {
			Show(tapDuration);
		}
	}

	/// <summary>
	/// The bar itself, for callers that reach isEnabled through the character's healthBar.
	/// </summary>
	public EnemyHealthBar healthBar { get { return this; } }
}

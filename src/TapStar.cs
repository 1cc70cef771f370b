/*
 * Shows the tap-prompt star over a BattleCharacter during an ActionEffect and reacts when that
 * effect reports a bonus tap. Show resets the object, picks the offensive or defensive sprite and
 * clip, matches the character's sorting order and sets the Animator speed from time. When the
 * effect reports a tap, the star plays PlaySuccess and then deactivates itself. After enough
 * missed taps of one kind, a tutorial reminder pauses the game until the next click.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TapStar:MonoBehaviour
{
	static private Dictionary<TapStarType,string> starSprites = new Dictionary<TapStarType, string>{
		{TapStarType.Offensive,"gui_star_tap"},
		{TapStarType.Defensive,"gui_star_tap_red"}
	};
	
	public Animator animator;
	public tk2dSprite sprite;
	public tk2dAnimationAdapter animAdapter;
	
	public GameObject particlePrefab;
	
	private TapStarType _type;
	private BattleCharacter _battleCharacter;
	private ActionEffect _effect;
	
	private Renderer spriteRenderer;
	
	void Awake()
	{
		animator.enabled = false;
	}
	
	void OnDisable()
	{
		sprite.scale = Vector3.one;
		_battleCharacter = null;
		
		if(_effect != null)
		{
			_effect.BonusTapped -= HandleBonusTapped;
			_effect = null;
		}
	}
	
	public void Show(BattleCharacter battleCharacter, float time, ActionEffect effect, TapStarType type = TapStarType.Offensive)
	{
		// Deactivating first runs OnDisable, which removes the previous effect's BonusTapped
		// handler and resets the scale before the new setup.
		if(gameObject.activeSelf) gameObject.SetActive(false);
		
		// A defensive star for a character that cannot block is never shown, and no effect is
		// hooked.
		if(type == TapStarType.Defensive && !battleCharacter.properties.canBlock) return;
		
		_battleCharacter = battleCharacter;
		
		_type = type;

		_effect = effect;
		_effect.BonusTapped += HandleBonusTapped;
		
		sprite.SetSprite(starSprites[_type]);
		
		transform.position = _battleCharacter.center;
		sprite.SortingOrder = _battleCharacter.animator.sortingOrder;
		
		gameObject.SetActive(true);
		
		if(spriteRenderer == null)
		{
			spriteRenderer = sprite.GetComponent<Renderer>();
		}
		
		spriteRenderer.material.SetColor("_TintColor",new Color(1f,1f,1f,0f));
		
		// On Diamond difficulty the star stays invisible while its timing runs, and PlaySuccess
		// shows it again on a successful tap.
		if(GameManager.difficulty == GameDifficulty.Diamond)
		{
			spriteRenderer.enabled = false;
		}
		else
		{
			spriteRenderer.enabled = true;	
		}
		
		animator.Play(type == TapStarType.Offensive ? "GUI_StarTap_Anim" : "GUI_StarTap_Red_Anim",-1,0f);
		animator.enabled = true;
		// Speed is inversely proportional to time, so doubling time halves the playback speed.
		animator.speed = type == TapStarType.Offensive ? (0.208f/time) : (0.18333334f/time);
		
		if(type == TapStarType.Defensive && ActionEffect.noTapAttemptsDefense >= GameSettings.instance.numMissedDefenseTaps)
		{
			StartCoroutine(ReminderMessage(Language.Get("TAP_THE_STAR" + ((GameManager.difficulty == GameDifficulty.Diamond) ? ("_DIAMOND") : (string.Empty)),"TUTORIALS"),0.15f));
		}
		else if(type == TapStarType.Offensive && ActionEffect.noTapAttemptsOffense >= GameSettings.instance.numMissedOffenseTaps)
		{
			StartCoroutine(ReminderMessage(Language.Get("TUTORIAL_BATTLE_5"+(GameManager.difficulty == GameDifficulty.Diamond ? "_DIAMOND" : string.Empty),"TUTORIALS"),0.05f));
		}
	}
	
	private IEnumerator ReminderMessage(string message, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		// PlaySuccess turns the Animator off when the star is tapped, so a star tapped during the
		// delay skips the reminder.
		if(!animator.enabled) yield break;
		
		GUILabelManager.instance.ShowLabel(message,TextAnchor.LowerCenter,new Vector3(0,10,0),-1,false,"UI","GUI");
		GUILabelManager.instance.ShowHand(TutorialHandType.Tap,new Vector3(-45,65,0),GUICamera.instance.anchorLowerRight,TutorialHandDirection.Left,"UI","GUI");
		
		// Yielding null keeps this loop running every frame while time is frozen, whereas
		// WaitForSeconds would not advance.
		Time.timeScale = 0f;
		
		while(true)
		{
			yield return null;
			
			if(Input.GetMouseButtonDown(0))
				break;
		}
		
		Time.timeScale = 1f;
		
		GUILabelManager.instance.RemoveLabel(message);
		GUILabelManager.instance.RemoveHand();
	}
	
	private void HandleBonusTapped()
	{
		// Unhooking at once keeps later BonusTapped events from starting PlaySuccess again.
		_effect.BonusTapped -= HandleBonusTapped;
		
		StartCoroutine(PlaySuccess());
	}
	
	private IEnumerator PlaySuccess()
	{
		animator.enabled = false;
		if(GameManager.difficulty == GameDifficulty.Diamond)
		{
			spriteRenderer.enabled = true;
		}
		
		spriteRenderer.material.SetColor("_TintColor",Color.white);
		
		animAdapter.scale = new Vector3(1.75f,1.75f,1.75f);
		animAdapter.color = Color.white;
		
		ObjectPool.instance.GetObjectForType(particlePrefab.name,false,_battleCharacter.center);

		yield return new WaitForSeconds(0.1f);
		
		gameObject.SetActive(false);
	}
}

/*
 * Runs Steven's battle HUD: a face sprite that reacts to party events, and a star counter with an
 * add-stars animation. _curStarCount holds the real count and _displayCount the number shown, and
 * both are capped at _maxStarCount. AddStars raises the real count at once while AddStarsSequence
 * ticks the shown number up by one star every countDelay seconds. Any call that interrupts a
 * running sequence first snaps the shown count to the real one. The DamageDealt, DealDamage and
 * Death events of each non-Steven party member swap the face for one second before it falls back
 * to the current emotion.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class StevenGUI:MonoBehaviour
{
	public tk2dSprite faceSprite;
	
	public tk2dSprite starSprite;
	public tk2dTextMesh xText;
	public tk2dTextMesh starCountText;
	public Animator starCountAnimator;
	public tk2dAnimationAdapter starCountAnimationAdapter;
	
	public tk2dTextMesh starAddText;
	public Animator starAddAnimator;
	
	public AudioClip starCount1Sound;
	public AudioClip starCount3Sound;
	public AudioClip starCount5Sound;
	
	static private Dictionary<CharacterEmotion,string> faceSpriteNames = new Dictionary<CharacterEmotion, string>{
		{CharacterEmotion.Default,"gui_charbox_steven1"},
		{CharacterEmotion.Happy,"gui_charbox_steven1"},
		{CharacterEmotion.Sad,"gui_charbox_steven4"},
		{CharacterEmotion.Crying,"gui_charbox_steven2"},
		{CharacterEmotion.Crazy,"gui_charbox_steven3"}
	};
	
	static private Color maxStarCountColor = new Color(1f,207f/255f,68f/255f,1f);
	
	public float countDelay = .25f;
	
	private List<PlayerCharacter> party;
	private PlayerCharacter _steven;
	private CharacterEmotion _curEmotion;
	private IEnumerator _emotionEnumerator;
	private IEnumerator _addStarsEnumerator;
	private Tweener _bounceTween;
	private int _curStarCount;
	private int _maxStarCount = 9;
	private int _displayCount;
	
	void Awake()
	{
		// The counter's starting value comes from the text mesh, which must hold an integer or
		// int.Parse throws.
		_displayCount = _curStarCount = int.Parse(starCountText.text);
	}
	void Start()
	{
		party = GameController.instance.party;
		
		for(int i=0,_count=party.Count;i<_count;i++)
		if(party[i] != _steven)
		{
			party[i].battleChar.DamageDealt += HandleOnDamageDealt;
			party[i].battleChar.DealDamage += HandleOnDealDamage;
			party[i].battleChar.Death += HandleOnDeath;
		}
	}
	
	void OnEnable()
	{
		// On the first enable, party is still null because Start runs after OnEnable. Start makes
		// the first subscription, and this one restores it after a disable.
		if(party != null) for(int i=0,_count=party.Count;i<_count;i++)
		if(party[i] != _steven)
		{
			party[i].battleChar.DamageDealt += HandleOnDamageDealt;
			party[i].battleChar.DealDamage += HandleOnDealDamage;
			party[i].battleChar.Death += HandleOnDeath;
		}
	}
	
	void OnDisable()
	{
		if(party != null) for(int i=0,_count=party.Count;i<_count;i++)
		if(party[i] != _steven)
		{
			party[i].battleChar.DamageDealt -= HandleOnDamageDealt;
			party[i].battleChar.DealDamage -= HandleOnDealDamage;
			party[i].battleChar.Death -= HandleOnDeath;
		}
	}
	
	public PlayerCharacter steven
	{
		get { return _steven; }
		set
		{
			if(value == _steven) return;
			
			_steven = value;
			
			Refresh();
		}
	}
	
	public int maxStarCount
	{
		get { return _maxStarCount; }
		set
		{
			if(value == _maxStarCount) return;
			
			_maxStarCount = value;
			
			_curStarCount = Mathf.Min(_curStarCount,_maxStarCount);
			int shown = _displayCount;
			// Forces displayCount past its equality check so the text and tint are recomputed
			// against the new cap. With 9 shown, raising the cap from 9 to 12 turns the tint back
			// to white.
			_displayCount = int.MinValue;
			displayCount = shown;
		}
	}
	
	public int displayCount
	{
		get { return _displayCount; }
		set
		{
			if(value == _displayCount) return;
			
			_displayCount = Mathf.Min(value,_maxStarCount);
			
			starCountText.text = _displayCount.ToString();
			Color c = _displayCount.Equals(_maxStarCount) ? maxStarCountColor : Color.white;
			xText.color = c;
			starCountAnimationAdapter.color = c;
		}
	}
	
	public void SetStarCount(int amount)
	{
		if(_addStarsEnumerator != null)
		{
			StopCoroutine(_addStarsEnumerator);
			
			displayCount = _curStarCount;
			
			starAddText.gameObject.SetActive(false);
		}
		
		// Assignment runs right to left, so the clamped value goes through displayCount's setter
		// and the same value is stored in _curStarCount.
		_curStarCount = displayCount = Mathf.Min(amount,_maxStarCount);
	}
	
	public void AddStars(int amount)
	{
		if(_addStarsEnumerator != null)
		{
			StopCoroutine(_addStarsEnumerator);
			
			displayCount = _curStarCount;
		}
		
		// For example, with 7 stars, a cap of 9 and 4 added, 9 is stored here. The sequence then
		// shows 8 and 9, stops with 2 left over and plays Fade.
		_curStarCount = Mathf.Min(_curStarCount+amount,_maxStarCount);
		
		_addStarsEnumerator = AddStarsSequence(amount);
		StartCoroutine(_addStarsEnumerator);
	}
	
	public void BounceStarCounter(int count = 2)
	{
		if (_bounceTween != null)
		{
			_bounceTween.Complete();
		}
		
		starCountAnimator.enabled = false;
		
		// The Animator is turned off so it cannot drive the adapter's scale during the tween. Each
		// bounce takes two yoyo loops of 0.2 s, so the default count of 2 lasts 0.8 s.
		_bounceTween = HOTween.To(starCountAnimationAdapter,0.2f,new TweenParms().Prop("scale",new Vector3(2.5f,2.5f,1f)).Loops(count*2,LoopType.Yoyo).Ease(EaseType.EaseOutSine)
			.OnComplete(()=>{_bounceTween = null; starCountAnimator.enabled = true;}));
	}
	
	private IEnumerator AddStarsSequence(int amount)
	{
		starAddText.gameObject.SetActive(true);
		
		starAddText.text = amount.ToString();
		
		starAddAnimator.Play("Intro");
		
		yield return new WaitForSeconds(0.5f);
		
		if (_bounceTween != null)
		{
			_bounceTween.Complete();
		}
		
		// The sound is picked by the full requested amount, not by how many stars fit under the
		// cap.
		GFAudioManager.instance.PlayClip(amount >= 5 ? starCount5Sound : amount >= 3 ? starCount3Sound : starCount1Sound, 1f,false,0f,128,GFAudioManager.SFX_GROUP);
		
		// Counting stops at the cap, and whatever is left stays in starAddText and fades out.
		while(amount > 0 && _displayCount < _maxStarCount)
		{
			amount--;
			
			starAddText.text = ""+amount;
			displayCount++;
			starCountAnimator.Play("Bounce",-1,0f);
			
			yield return new WaitForSeconds(countDelay);
		}
		
		if(amount > 0)
		{
			starAddAnimator.Play("Fade");
			yield return new WaitForSeconds(1.5f);
		}
		else
		{
			starAddAnimator.Play("Default");
		}
		
		starAddText.gameObject.SetActive(false);
		
		_addStarsEnumerator = null;
	}
	
	private void Refresh()
	{
		_curEmotion = CharacterEmotion.Default;
		
		faceSprite.SetSprite(faceSpriteNames[CharacterEmotion.Default]);
	}
	
	private void HandleOnDamageDealt(int amount, bool blocked)
	{
		// Stopping the previous one-second face lets the latest event restart the timer.
		if(_emotionEnumerator != null) StopCoroutine(_emotionEnumerator);
		
		_emotionEnumerator = ShowEmotion(CharacterEmotion.Sad,1f);
		
		StartCoroutine(_emotionEnumerator);
	}
	
	private void HandleOnDealDamage(int amount, bool critical)
	{
		if(_emotionEnumerator != null) StopCoroutine(_emotionEnumerator);
		
		_emotionEnumerator = ShowEmotion(CharacterEmotion.Crazy,1f);
		
		StartCoroutine(_emotionEnumerator);
	}
	
	private void HandleOnDeath(BattleCharacter character)
	{
		if(_emotionEnumerator != null) StopCoroutine(_emotionEnumerator);
		
		_emotionEnumerator = ShowEmotion(CharacterEmotion.Crying,1f);
		
		StartCoroutine(_emotionEnumerator);
	}
	
	private IEnumerator ShowEmotion(CharacterEmotion emotion, float time = -1f)
	{
		faceSprite.SetSprite(faceSpriteNames[emotion]);
		
		// Only the default time of -1 changes the lasting emotion. Any other time shows the face
		// for that long and then returns to _curEmotion.
		if(time == -1f)
		{
			_curEmotion = emotion;
		}
		else
		{
			yield return new WaitForSeconds(time);
			
			faceSprite.SetSprite(faceSpriteNames[_curEmotion]);
		}
	}
	
}

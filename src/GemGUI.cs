/*
 * Shows one gem party member's portrait, hit-point text, harmony bar and XP level. Assigning
 * playerCharacter moves the battle event subscriptions from the old character to the new one, and
 * also binds the harmony bar. Damage, healing, dealing damage, death and revival each swap the
 * portrait to an emotion sprite through a coroutine. These coroutines are started and stopped on
 * the GameController instance, and only one is kept running at a time. FlashHealthBar pulses the
 * harmony bar's fill color.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Holoville.HOTween;

public class GemGUI : MonoBehaviour
{
    public tk2dSprite background;
    public tk2dSprite characterHead;
    public tk2dTextMesh harmonyText;
    public HarmonyBar harmonyBar;
    public XPBar xpBar;
    public tk2dUIItem uiItem;

    private GameController _gameController;
    private PlayerCharacter _playerCharacter;
    /// <summary>
    /// The resting emotion that a timed emotion reverts to. It only changes to Sad on death and
    /// back to Default on refresh or revive.
    /// </summary>
    private CharacterEmotion _curEmotion;
    /// <summary>
    /// The running emotion coroutine, kept so the next reaction can stop it before starting its
    /// own.
    /// </summary>
    private IEnumerator _emotionEnumerator;

    private Tweener flashTween;

    /// <summary>
    /// Face sprite names by character and emotion. Only Amethyst, Garnet and Pearl have entries, so
    /// a lookup for any other character throws.
    /// </summary>
    private static Dictionary<Character, Dictionary<CharacterEmotion, string>> faceSpriteNames = new Dictionary<Character, Dictionary<CharacterEmotion, string>>()
    {
        { Character.Amethyst, new Dictionary<CharacterEmotion, string>() { { CharacterEmotion.Default, "gui_charbox_amethyst1" }, { CharacterEmotion.Happy, "gui_charbox_amethyst2" }, { CharacterEmotion.Sad, "gui_charbox_amethyst4" }, { CharacterEmotion.Hurt, "gui_charbox_amethyst3" }, { CharacterEmotion.Crazy, "gui_charbox_amethyst5" } } },
        { Character.Garnet, new Dictionary<CharacterEmotion, string>() { { CharacterEmotion.Default, "gui_charbox_garnet1" }, { CharacterEmotion.Happy, "gui_charbox_garnet2" }, { CharacterEmotion.Sad, "gui_charbox_garnet4" }, { CharacterEmotion.Hurt, "gui_charbox_garnet3" }, { CharacterEmotion.Crazy, "gui_charbox_garnet5" } } },
        { Character.Pearl, new Dictionary<CharacterEmotion, string>() { { CharacterEmotion.Default, "gui_charbox_pearl1" }, { CharacterEmotion.Happy, "gui_charbox_pearl2" }, { CharacterEmotion.Sad, "gui_charbox_pearl4" }, { CharacterEmotion.Hurt, "gui_charbox_pearl3" }, { CharacterEmotion.Crazy, "gui_charbox_pearl5" } } }
    };
	
    private void Start()
    {
        _gameController = GameController.instance;
    }

    private void OnEnable()
    {
        if (_playerCharacter != null)
        {
            HandleOnStatsChange();
        }
    }

    public void FlashHealthBar(Color color, int count = 2)
    {
        // Finishing the previous flash first keeps two tweens from fighting over the same color.
        if (flashTween != null) flashTween.Complete();

        // count * 2 yoyo legs of 0.2 seconds each give count flashes out and back. The default of
        // 2 takes 0.8 seconds.
        flashTween = HOTween.To(harmonyBar.fill.slicedSprite, 0.2f, new TweenParms().
                                                                    Prop("color", color).
                                                                    Loops(count * 2, LoopType.Yoyo).
                                                                    Ease(EaseType.Linear).
                                                                    OnComplete(delegate() 
                                                                    {
                                                                        flashTween = null;
                                                                    }));
    }

    private void Refresh()
    {
        if (_playerCharacter == null) return;

        _curEmotion = CharacterEmotion.Default;
        characterHead.SetSprite(faceSpriteNames[_playerCharacter.character][_curEmotion]);
    }

    private void OnDamageDealt(int damage)
    {
        if (_playerCharacter == null) return;

        // Shows current and calculated hit points as "current/max". The damage amount itself is
        // not used.
        harmonyText.text = _playerCharacter.battleChar.stats.hitPoints + "/" + _playerCharacter.battleChar.stats.calculatedHitPoints;
    }

    private void HandleOnStatsChange()
    {
        OnDamageDealt(0);
    }

    private void HandleOnHealed(int amount)
    {
        if (_emotionEnumerator != null)
        {
            _gameController.StopCoroutine(_emotionEnumerator);
        }

        // Shows the happy face for one second, then returns to _curEmotion.
        _emotionEnumerator = ShowEmotion(CharacterEmotion.Happy, 1);
        _gameController.StartCoroutine(_emotionEnumerator);
    }

    private void HandleOnDamageDealt(int amount, bool blocked)
    {
        if (_emotionEnumerator != null)
        {
            _gameController.StopCoroutine(_emotionEnumerator);
        }

        _emotionEnumerator = ShowEmotion(CharacterEmotion.Hurt, 1);
        _gameController.StartCoroutine(_emotionEnumerator);
    }

    private void HandleOnDeath(BattleCharacter character)
    {
        if (_emotionEnumerator != null)
        {
            _gameController.StopCoroutine(_emotionEnumerator);
        }

        // No time is given, so the sentinel -1 makes Sad the new resting emotion instead of
        // reverting.
        _emotionEnumerator = ShowEmotion(CharacterEmotion.Sad);
        _gameController.StartCoroutine(_emotionEnumerator);
    }

    private void HandleOnDealDamage(int amount, bool critical)
    {
        if (_emotionEnumerator != null)
        {
            _gameController.StopCoroutine(_emotionEnumerator);
        }

        _emotionEnumerator = ShowEmotion(CharacterEmotion.Crazy, 1);
        _gameController.StartCoroutine(_emotionEnumerator);
    }

    private void HandleRevive(GemBC gem)
    {
        if (_emotionEnumerator != null)
        {
            _gameController.StopCoroutine(_emotionEnumerator);
        }

        // Clears the resting Sad set on death, so the face returns to Default after the one-second
        // happy face.
        _curEmotion = CharacterEmotion.Default;
        _emotionEnumerator = ShowEmotion(CharacterEmotion.Happy, 1);
        _gameController.StartCoroutine(_emotionEnumerator);
    }

    private IEnumerator ShowEmotion(CharacterEmotion emotion, float time = -1)
    {
        characterHead.SetSprite(faceSpriteNames[_playerCharacter.character][emotion]);

        // -1 marks a permanent emotion. It sets the sprite and the resting state and ends at once.
        if (time == -1)
        {
            _curEmotion = emotion;
            yield break;
        }

        yield return new WaitForSeconds(time);

        // The character may have been unbound during the wait. The check avoids dereferencing
        // null.
        if (_playerCharacter == null) yield break;

        characterHead.SetSprite(faceSpriteNames[_playerCharacter.character][_curEmotion]);
    }

    public PlayerCharacter playerCharacter
    {
        get
        {
            return _playerCharacter;
        }
        set
        {
            // The old character is unsubscribed before anything else, so it stops driving this
            // panel even when the new value is rejected.
            if (value == _playerCharacter) return;

            if (_playerCharacter != null)
            {
                _playerCharacter.battleChar.stats.Updated -= HandleOnStatsChange;
                _playerCharacter.battleChar.DamageDealt -= HandleOnDamageDealt;
                _playerCharacter.battleChar.Healed -= HandleOnHealed;
                _playerCharacter.battleChar.Death -= HandleOnDeath;
                _playerCharacter.battleChar.DealDamage -= HandleOnDealDamage;

                (_playerCharacter.battleChar as GemBC).Revive -= HandleRevive;
            }

            // A character of None is treated like null: the panel is left unbound.
            if (value != null && value.character == Character.None) 
            {
                _playerCharacter = null;
                return;
            }

            _playerCharacter = value;

            if (_playerCharacter != null)
            {
                _playerCharacter.battleChar.stats.Updated += HandleOnStatsChange;
                _playerCharacter.battleChar.DamageDealt += HandleOnDamageDealt;
                _playerCharacter.battleChar.Healed += HandleOnHealed;
                _playerCharacter.battleChar.Death += HandleOnDeath;
                _playerCharacter.battleChar.DealDamage += HandleOnDealDamage;

                (_playerCharacter.battleChar as GemBC).Revive += HandleRevive;

                harmonyBar.battleCharacter = _playerCharacter.battleChar;
                xpBar.level = _playerCharacter.level;

                HandleOnStatsChange();
                Refresh();
            }
        }
    }
}

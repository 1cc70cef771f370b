/*
 * Holds the parts of a level-up effect and the battle character it belongs to. The effect's
 * animation object starts hidden.
 */
using UnityEngine;

public class LevelUpFX : MonoBehaviour
{
    public Animation animator;
    public AEAnimationTk2dNew aeAnimation;
    public tk2dSprite baseGlow;
    public tk2dSprite levelUpText;
    public AudioClip levelUpSound;

    private BattleCharacter _battleCharacter;

    private void Awake()
    {
        // Hides the AE animation until something activates it.
        aeAnimation.gameObject.SetActive(false);
    }

    public BattleCharacter battleCharacter
    {
        get
        {
            return _battleCharacter;
        }
        set
        {
            if (value == _battleCharacter) return;

            _battleCharacter = value;
        }
    }
}

/*
 * Sizes a fill bar to a battle character's hit-point percentage, against the width of the backing
 * sprite. It re-sizes whenever the bound character's stats fire Updated, when the object is
 * enabled or started, and when width changes. The battleCharacter setter moves the subscription
 * from the old character to the new one, and OnDestroy removes it.
 */
using UnityEngine;

public class HarmonyBar : MonoBehaviour
{
    public tk2dSlicedSpriteHelper backing;
    public tk2dSlicedSpriteHelper fill;

    private float _width;

    private BattleCharacter _battleCharacter;

    private void Awake()
    {
        // The full width is read from the backing at Awake and used as 100 percent.
        _width = backing.slicedSprite.dimensions.x;
    }

    private void Start()
    {
        if (_battleCharacter != null)
        {
            HandleOnStatsChange();
        }
    }

    private void OnEnable()
    {
        if (_battleCharacter != null)
        {
            HandleOnStatsChange();
        }
    }

    private void OnDestroy()
    {
        if (_battleCharacter != null)
        {
            _battleCharacter.stats.Updated -= HandleOnStatsChange;
        }
    }

    private void HandleOnStatsChange()
    {
        // Resize the fill
        fill.Width = _width * _battleCharacter.stats.hitPointsPercent;
    }

    public float width
    {
        get
        {
            return _width;
        }
        set
        {
            // An equal value does nothing, so no redundant resize happens.
            if (value == _width) return;

            _width = value;
            if (_battleCharacter != null)
            {
                HandleOnStatsChange();
            }
        }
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

            if (_battleCharacter != null)
            {
                _battleCharacter.stats.Updated -= HandleOnStatsChange;
            }

            _battleCharacter = value;

            if (_battleCharacter != null)
            {
                _battleCharacter.stats.Updated += HandleOnStatsChange;
                // Resizes right away, so the bar matches the new character without waiting for a
                // stats update.
                HandleOnStatsChange();
            }
        }
    }
}

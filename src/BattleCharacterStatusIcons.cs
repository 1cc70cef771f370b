/*
 * Keeps one pooled icon per active status effect on a battle character and spreads the icons in a
 * centered row. Add and remove events from the character create or retire icons; the dictionary
 * finds an icon by effect, and the list keeps the order used for layout. Removed icons play an
 * outro before going back to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Handles dynamic positioning of status effect indicator icons

public class BattleCharacterStatusIcons : MonoBehaviour {

    public BattleCharacter battleCharacter;

    private static float spacing = 25f;

    private Dictionary <StatusEffect, StatusIconSprite> _sprites = new Dictionary<StatusEffect, StatusIconSprite> ();
    private List<StatusIconSprite> _spritesList = new List<StatusIconSprite> ();

    protected void Awake()
    {
        // When nothing is assigned, the character is found among this object's parents.
        if( battleCharacter == null )
        {
            battleCharacter = GetComponentInParent<BattleCharacter>();
        }
    }

    protected void Start()
    {
        battleCharacter.StatusEffectAdded += HandleStatusEffectAdded;
        battleCharacter.StatusEffectRemoved += HandleStatusEffectRemoved;
    }

    public void RemoveAll()
    {
        foreach( StatusEffect effect in _sprites.Keys )
        {
            // Coroutines run on the BattleController, so the outros keep running even if this
            // object is deactivated.
            BattleController.instance.StartCoroutine ( RemoveIcon (_sprites [effect]) );
        }

        _sprites.Clear();
        _spritesList.Clear();
    }

    protected void HandleStatusEffectAdded( StatusEffect effect )
    {
        Debug.Log( "Status Effect Added" );
        StatusIconSprite sprite = ObjectPool.instance.GetObjectByComponent<StatusIconSprite> ("StatusIconSprite", false);        
        sprite.transform.parent = this.transform;
        sprite.transform.localPosition = Vector3.zero;
        sprite.Init( effect );
        sprite.gameObject.SetActive( true );
        // Dictionary.Add throws if the same effect is added twice while still tracked.
        _sprites.Add( effect, sprite );
        _spritesList.Add( sprite );
        UpdatePositioning();
    }

    protected void HandleStatusEffectRemoved( StatusEffect effect )
    {
        Debug.Log( "Status Effect Removed" );

        if( _sprites.ContainsKey( effect ) )
        {
            StatusIconSprite sprite = _sprites[ effect ];            
            // The icon leaves both collections before its outro, so the remaining icons close the
            // gap right away.
            _sprites.Remove( effect );
            _spritesList.Remove( sprite );

            BattleController.instance.StartCoroutine ( RemoveIcon (sprite) );

            UpdatePositioning();
        }
    }

    protected IEnumerator RemoveIcon( StatusIconSprite sprite )
    {
        sprite.Init( null );
        sprite.animator.Play( "Outro" );
        yield return new WaitForSeconds( 1.0f );
        Holoville.HOTween.HOTween.Kill( sprite.transform );
        ObjectPool.PoolObject2( sprite.gameObject, false );
        // The layout is run again once the icon has gone back to the pool.
        UpdatePositioning();
    }

    protected void UpdatePositioning()
    {
        int count = 0;
        int e = _spritesList.Count;

        for (int i = 0; i < e; i++)
        {
            if (_spritesList[i].sprite.gameObject.activeSelf == true && _spritesList[i].effect != null)
                count++;
        }

        // Centers the row, e.g. 3 icons with spacing 25 sit at -25, 0 and 25.
        Vector3 localPos = new Vector3( spacing * -0.5f * (count-1), 0f, 0f );
        for( int i = 0; i < e; i++ )
        {
            if( _spritesList[ i ].sprite.gameObject.activeSelf == false || _spritesList[ i ].effect == null ) continue;

            Holoville.HOTween.HOTween.To( _spritesList[ i ].transform, 0.2f, new Holoville.HOTween.TweenParms().Prop( "localPosition", localPos ).Ease( Holoville.HOTween.EaseType.EaseOutSine ) );
            localPos.x += spacing;
        }
    }
}

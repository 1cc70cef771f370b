/*
 * On Awake, retargets the tk2dSprite on the same object to the sprite collection for the current
 * language. It uses the same language-to-asset table as LocalizedAnimation. The sprite picked is
 * either the one named in spriteName or the one currently displayed, looked up by name in the new
 * collection. With no sprite component or no collection found, the sprite is left as it is.
 */
using UnityEngine;

public class LocalizedSprite : MonoBehaviour {

	/// <summary>
	/// When true, spriteName chooses the entry to show; when false, the name the sprite already
	/// displays is kept.
	/// </summary>
	public bool	useSpriteName = false;
	/// <summary>
	/// Read only when useSpriteName is true, and looked up by name in the loaded collection.
	/// </summary>
	public string	spriteName = string.Empty;
	
    private void Awake () {		
		// An object with no tk2dSprite is skipped silently.
		if(GetComponent<tk2dSprite>() == null)
		{
			return ;
		}

		tk2dSprite mainSprite = GetComponent<tk2dSprite>();
		tk2dSpriteCollectionData FontCollectionData = null;
		
		// Any language not listed here leaves the collection null, and the sprite keeps its
		// current collection.
		switch (Language.CurrentLanguage())
        {
            case LanguageCode.EN:
               
                FontCollectionData  = Resources.Load("Collections/English_SpriteCollection",typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;    
                break;
            case LanguageCode.FR:
                
                FontCollectionData = Resources.Load("Collections/FR_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
            case LanguageCode.IT:
               
                FontCollectionData = Resources.Load("Collections/IT_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
            case LanguageCode.RU:

                FontCollectionData = Resources.Load("Collections/RU_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
            case LanguageCode.TR:
                
                FontCollectionData = Resources.Load("Collections/TR_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
            case LanguageCode.AR:
               
                FontCollectionData = Resources.Load("Collections/AR_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
            case LanguageCode.ES:

                FontCollectionData = Resources.Load("Collections/ES_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
            case LanguageCode.PT:

                FontCollectionData = Resources.Load("Collections/PT_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
            case LanguageCode.ZH:

                FontCollectionData = Resources.Load("Collections/ZH_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
            case LanguageCode.KO:

                FontCollectionData = Resources.Load("Collections/KO_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
            case LanguageCode.JA:

                // JA loads the asset prefixed JP rather than JA.
                FontCollectionData = Resources.Load("Collections/JP_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
        }

        // The as cast gives null both for a missing asset and for one of another type, so both end
        // in the log below.
        if (FontCollectionData != null)
        {
            if (useSpriteName)
            {
                mainSprite.SetSprite(FontCollectionData, spriteName);
            }
            else
            {
                // Reuses the current definition's name so that the matching entry is chosen in the
                // localized collection; for example, a sprite showing "play" from the English
                // collection switches to "play" in the FR one. This works only if every collection
                // uses the same sprite names.
                mainSprite.SetSprite(FontCollectionData, mainSprite.GetCurrentSpriteDef().name);

            }            
        }
        else
        {
            // Only logs; the sprite keeps whatever collection it had before.
            Debug.Log("Font collection data null");
        }
	}

    // Use this for initialization
    private void Start () {

    }
	
	
	// Update is called once per frame
	void Update () {
		
	}
}

/*
 * On Awake, points the AEAnimationTk2dNew on the same object at the tk2d sprite collection for the
 * current language, loaded from the Resources folder Collections. Because the work is done in
 * Awake, the swap happens before any Start runs for objects loaded with it. When no collection is
 * found, the animation is left untouched and only a log line is written. Start and Update are
 * empty, so after Awake the component does nothing further.
 */
using UnityEngine;

public class LocalizedAnimation : MonoBehaviour {
    private void Awake () {		
		// Without the animation component there is nothing to retarget, so the method returns
		// without logging.
		if(GetComponent<AEAnimationTk2dNew>() == null)
		{
			return ;
		}
		
		AEAnimationTk2dNew mainSprite = GetComponent<AEAnimationTk2dNew>();
		tk2dSpriteCollectionData FontCollectionData = null;

		// A language missing from this switch leaves FontCollectionData null and falls through to
		// the log below. English is the one case that loads an asset whose name does not begin
		// with the code.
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
                // JA loads the asset prefixed JP, not JA, so the file must keep that name.
                FontCollectionData = Resources.Load("Collections/JP_SpriteCollection", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                break;
        }

		// Null here covers three cases: an unlisted language, a missing asset, and an asset of
		// another type, because the as cast turns that last case into null.
		if(FontCollectionData != null)
		{
			mainSprite.UpdateSprites(FontCollectionData);

		}
		else
		{
			// Nothing on the animation is changed in this branch; only the message is written.
			Debug.Log ("Font collection data null");
		}	
	}

    // Use this for initialization
    private void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
}

using UnityEngine;

public class AESpriteRenderer : MonoBehaviour {

    public AfterEffectAnimation anim;

	// Use this for initialization
    void Start()
    {
        // Removes only this component on its first frame; the GameObject stays.
        Destroy(this);
    }
}

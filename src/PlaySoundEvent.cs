/*
 * Plays one sound effect, either when the room is prepared or when the event is entered, depending
 * on onPrepare. In both cases Enter finishes at once.
 */
using UnityEngine;
using System.Collections;

public class PlaySoundEvent : RoomEvent
{
    public AudioClip sound;
    public bool onPrepare;

    public override void Prepare()
    {
        base.Prepare();
        
        if (onPrepare) {
            GFAudioManager.instance.PlayClip(sound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
        }
    }

    public override IEnumerator Enter()
    {
        if (! onPrepare) {
            GFAudioManager.instance.PlayClip(sound, 1f, false, 0f, 128, GFAudioManager.SFX_GROUP);
        }

        yield break;
    }
}

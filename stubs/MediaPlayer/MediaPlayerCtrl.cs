// Stands in for the video asset's MediaPlayerCtrl: the end-of-video event the game unsubscribes from.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour {
	// No video plays here, so none ends: there is nothing to keep a handler for.
	public event Action OnEnd { add { } remove { } }
}

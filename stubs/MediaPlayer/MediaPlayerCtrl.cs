// Stands in for the video asset's MediaPlayerCtrl (a device): plays nothing; asked to play, its video ends at once.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour {
	public event Action OnEnd;

	public void Play() { if (OnEnd != null) OnEnd(); }
}

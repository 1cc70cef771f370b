/*
 * One AudioSource is added to the manager's own object for each Playing entry, and PlayClip reuses
 * the first entry that is free before adding another. A source's volume is its entry's volume
 * times its group's volume, and its mute flag comes from the group. Each entry fades in its own
 * coroutine. Only one group fade runs at a time. Init loads the saved mute flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays clips through pooled AudioSources in groups (sound effects, music). Each group has a
/// volume and a mute state; the mute state is kept in the save. A clip played with an id replaces
/// what plays under that id, and the id lets it be faded or stopped later.
/// </summary>
public class GFAudioManager : MonoBehaviour {
	public const string SFX_GROUP = "sfx";
	public const string MUSIC_GROUP = "music";

	/// <summary>
	/// One pooled source and what is playing on it.
	/// </summary>
	private class Playing {
		public AudioSource source;
		public string id;
		public string group;
		public float volume;
		/// <summary>
		/// The unscaled time at which a delayed clip is due to start; it keeps the entry from being
		/// reused before then.
		/// </summary>
		public float startTime;
		public IEnumerator fade;

		public bool isFree {
			// An entry is free only when it has no fade running, its source is not playing and any
			// delay has passed.
			get { return fade == null && !source.isPlaying && Time.unscaledTime >= startTime; }
		}
	}

	private static GFAudioManager _instance;

	private List<Playing> _playing = new List<Playing>();
	private Dictionary<string, bool> _muted = new Dictionary<string, bool>();
	private Dictionary<string, float> _groupVolumes = new Dictionary<string, float>();
	private IEnumerator _groupFade;

	public static GFAudioManager instance {
		get {
			// Made on first use, on a new object that stays across scene loads.
			if (_instance == null) {
				GameObject go = new GameObject("GFAudioManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<GFAudioManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Reads the saved mute state of each group.
	/// </summary>
	public void Init() {
		// The saved value 1 means muted; a missing key reads 0, which means unmuted.
		_muted[SFX_GROUP] = SaveUtility.GetInt("mute_" + SFX_GROUP, 0) == 1;
		_muted[MUSIC_GROUP] = SaveUtility.GetInt("mute_" + MUSIC_GROUP, 0) == 1;
		Refresh();
	}

	public AudioSource PlayClip(string clipName, float volume = 1f, bool loop = false, float delay = 0f, int priority = 128, string group = SFX_GROUP) {
		// Loaded from Resources under Audio/SFX/; a missing file loads null, so nothing plays.
		return PlayClip(Resources.Load<AudioClip>("Audio/SFX/" + clipName), null, volume, loop, delay, priority, group);
	}

	public AudioSource PlayClip(string clipName, string id, float volume = 1f, bool loop = false, float delay = 0f, int priority = 128, string group = SFX_GROUP) {
		return PlayClip(Resources.Load<AudioClip>("Audio/SFX/" + clipName), id, volume, loop, delay, priority, group);
	}

	public AudioSource PlayClip(AudioClip clip, float volume = 1f, bool loop = false, float delay = 0f, int priority = 128, string group = SFX_GROUP) {
		return PlayClip(clip, null, volume, loop, delay, priority, group);
	}

	/// <summary>
	/// A missing clip plays nothing and returns null.
	/// </summary>
	public AudioSource PlayClip(AudioClip clip, string id, float volume = 1f, bool loop = false, float delay = 0f, int priority = 128, string group = SFX_GROUP) {
		if (!string.IsNullOrEmpty(id)) {
			// This runs before the null check, so a missing clip played with an id still stops
			// what played under that id.
			StopById(id);
		}
		if (clip == null) {
			return null;
		}
		// Nothing here removes sources, so the pool grows to the most clips that have played at
		// once.
		Playing p = _playing.Find(e => e.isFree);
		if (p == null) {
			p = new Playing { source = gameObject.AddComponent<AudioSource>() };
			_playing.Add(p);
		}
		p.id = id;
		p.group = group;
		p.volume = volume;
		p.source.clip = clip;
		p.source.loop = loop;
		p.source.priority = priority;
		// Example: a delay of 0.5 at time 10 gives 10.5.
		p.startTime = Time.unscaledTime + delay;
		// The volume and mute are set before playing, so they are right from the first sample.
		Apply(p);
		p.source.PlayDelayed(delay);
		return p.source;
	}

	public AudioSource PlayClipFromResources(string path, string group = SFX_GROUP, string id = null) {
		return PlayClip(Resources.Load<AudioClip>(path), id, 1f, false, 0f, 128, group);
	}

	public bool IsPlaying(string id) {
		return _playing.Exists(p => p.id == id && p.source.isPlaying);
	}

	public void StopById(string id) {
		foreach (Playing p in _playing) {
			if (p.id == id) {
				Stop(p);
			}
		}
	}

	public void StopAll() {
		foreach (Playing p in _playing) {
			Stop(p);
		}
	}

	public void FadeOut(string id, float time) {
		FadeTo(id, 0f, time, true);
	}

	public void FadeTo(string id, float volume, float time) {
		FadeTo(id, volume, time, false);
	}

	private void FadeTo(string id, float volume, float time, bool stop) {
		foreach (Playing p in _playing) {
			// Only sources that are playing fade; a new fade replaces one already running on the
			// entry.
			if (p.id == id && p.source.isPlaying) {
				if (p.fade != null) {
					StopCoroutine(p.fade);
				}
				p.fade = Fade(p, volume, time, stop);
				StartCoroutine(p.fade);
			}
		}
	}

	private IEnumerator Fade(Playing p, float volume, float time, bool stop) {
		float start = p.volume;
		// From 1 to 0 over 2 seconds, the volume is 0.5 at t = 1. A time of 0 skips the loop and
		// sets the target at once.
		for (float t = 0f; t < time; t += Time.unscaledDeltaTime) {
			p.volume = Mathf.Lerp(start, volume, t / time);
			Apply(p);
			yield return null;
		}
		p.volume = volume;
		Apply(p);
		// Cleared so the entry can count as free again.
		p.fade = null;
		if (stop) {
			p.source.Stop();
		}
	}

	/// <summary>
	/// The group's volume goes to 0 and stays there until SetGroupVolume raises it.
	/// </summary>
	public void FadeOutGroup(string group, float time) {
		// Starting a fade cancels the running one, even if it is fading another group.
		if (_groupFade != null) {
			StopCoroutine(_groupFade);
		}
		_groupFade = FadeGroup(group, time);
		StartCoroutine(_groupFade);
	}

	private IEnumerator FadeGroup(string group, float time) {
		// A group with no set volume starts from 1.
		float start = GroupVolume(group);
		for (float t = 0f; t < time; t += Time.unscaledDeltaTime) {
			SetGroupVolume(group, Mathf.Lerp(start, 0f, t / time));
			yield return null;
		}
		SetGroupVolume(group, 0f);
		_groupFade = null;
	}

	public void SetGroupVolume(string group, float volume) {
		// Refresh applies the new volume to every entry in the group.
		_groupVolumes[group] = volume;
		Refresh();
	}

	public void MuteGroup(string group, bool mute) {
		_muted[group] = mute;
		SaveUtility.SetInt("mute_" + group, mute ? 1 : 0, true);
		Refresh();
	}

	public bool IsGroupMuted(string group) {
		bool muted;
		// An unknown group counts as unmuted.
		return _muted.TryGetValue(group, out muted) && muted;
	}

	private float GroupVolume(string group) {
		float volume;
		return _groupVolumes.TryGetValue(group, out volume) ? volume : 1f;
	}

	private void Stop(Playing p) {
		if (p.fade != null) {
			StopCoroutine(p.fade);
			p.fade = null;
		}
		// Reset to 0 so the entry is free at once, without waiting out its delay.
		p.startTime = 0f;
		p.source.Stop();
	}

	private void Refresh() {
		foreach (Playing p in _playing) {
			Apply(p);
		}
	}

	private void Apply(Playing p) {
		// Example: entry volume 0.8 in a group at 0.5 gives 0.4.
		p.source.volume = p.volume * GroupVolume(p.group);
		p.source.mute = IsGroupMuted(p.group);
	}
}

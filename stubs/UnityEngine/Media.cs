// Stand-in for the Unity engine: Animator and Animation (states that play for a nominal second), audio, particles.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public struct AnimatorStateInfo {
		internal string name;
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) => this.name == name;
	}

	public sealed class Animator : Behaviour, ITick {
		[SerializeField] float _speed = 1f;
		string _state = "";
		float _time;
		public float speed { get => _speed; set => _speed = value; }
		/// <summary>
		/// The layer argument is ignored and any state name is accepted, while Unity warns about a
		/// state its controller lacks.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			if (float.IsNegativeInfinity(normalizedTime)) { if (stateName != _state) _time = 0; }
			else _time = normalizedTime;
			_state = stateName;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = _state, normalizedTime = _time };
		// As the engine's, the animators of an object that is activated start over from their default state.
		internal static void Rewind(GameObject g) { foreach (var a in g.GetComponentsInChildren<Animator>()) { a._state = ""; a._time = 0; } }
		void ITick.Tick() => _time += Time.deltaTime * _speed;
	}

	public sealed class AnimationState {
		internal bool playing;
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float length => 1f;
		public float normalizedTime { get => time / length; set => time = value * length; }
	}

	public sealed class Animation : Behaviour, ITick, IEnumerable {
		readonly List<AnimationState> _states = new List<AnimationState>();
		// Clips are blank placeholders: any name the code asks for is a clip of a nominal second.
		public AnimationState this[string name] {
			// A name with no clip makes a new state here, while Unity gives null for it.
			get {
				var s = _states.FirstOrDefault(x => x.name == name);
				if (s == null) _states.Add(s = new AnimationState { name = name });
				return s;
			}
		}
		public bool Play() => Play(_states.Count > 0 ? _states[0].name : "");
		/// <summary>
		/// This always returns true here, while Unity returns false when it has no clip of that
		/// name.
		/// </summary>
		public bool Play(string animation) {
			var s = this[animation];
			foreach (var o in _states) if (o != s) { o.playing = false; o.time = 0; }
			s.playing = true;
			return true;
		}
		public bool isPlaying => _states.Any(s => s.playing);
		public IEnumerator GetEnumerator() => _states.ToArray().GetEnumerator();
		void ITick.Tick() {
			foreach (var s in _states.Where(s => s.playing)) {
				s.time += Time.deltaTime * s.speed;
				if (s.time >= s.length || s.time < 0) { s.playing = false; s.time = 0; }
			}
		}
	}

	public sealed class AudioClip : Object {
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public sealed class AudioSource : Behaviour {
		[SerializeField] AudioClip _clip;
		[SerializeField] float _volume = 1f;
		[SerializeField] bool _loop, _mute;
		[SerializeField] int _priority = 128;
		float _start = -1;
		public AudioClip clip { get => _clip; set => _clip = value; }
		public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
		public bool loop { get => _loop; set => _loop = value; }
		public bool mute { get => _mute; set => _mute = value; }
		public int priority { get => _priority; set => _priority = value; }
		public void PlayDelayed(float delay) => _start = Time.unscaledTime + delay;
		public void Stop() => _start = -1;
		// A delayed source counts as playing from the call on, as the engine's does.
		public bool isPlaying => _start >= 0 && _clip != null && Running && (_loop || Time.unscaledTime - _start < _clip.length);
	}

	public sealed class ParticleSystem : Component, ITick {
		[SerializeField] int _maxParticles = 1000;
		[SerializeField] bool _emission = true;
		[SerializeField] float _rate = 10f, _lifetime = 1f;
		[SerializeField] bool _playing = true;
		readonly List<float> _ages = new List<float>();
		float _due;
		public int maxParticles { get => _maxParticles; set => _maxParticles = value; }
		public bool enableEmission { get => _emission; set => _emission = value; }
		public int particleCount => _ages.Count;
		public void Play() => _playing = true;
		public void Clear() => _ages.Clear();
		public void Emit(int count) { for (int i = 0; i < count && _ages.Count < _maxParticles; i++) _ages.Add(0); }
		void ITick.Tick() {
			for (int i = _ages.Count - 1; i >= 0; i--) if ((_ages[i] += Time.deltaTime) >= _lifetime) _ages.RemoveAt(i);
			if (!_playing || !_emission) { _due = 0; return; }
			_due += _rate * Time.deltaTime;
			int n = (int)_due; _due -= n;
			Emit(n);
		}
	}
}

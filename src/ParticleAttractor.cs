using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Added to a target object: after a delay it takes over the particles alive in pSystem and flies
/// them to this object, starting at startSpeed (units per frame) and multiplying the speed by
/// acceleration every frame. Each particle that arrives is destroyed, raising ParticleDestroyed;
/// the last one raises AllParticlesDestroyed.
/// </summary>
public class ParticleAttractor : MonoBehaviour {
	public event Action ParticleDestroyed;
	public event Action AllParticlesDestroyed;
	public event Action<ParticleAttractor> AllParticlesDestroyedAttractor;

	public ParticleSystem pSystem;
	public float delay;
	public float startSpeed = 10f;
	public float acceleration = 1.1f;

	private List<float> _distances;
	private float _travelled;
	private float _speed;

	void Update() {
		if (pSystem == null) {
			return;
		}
		if (_distances == null) {
			delay -= Time.deltaTime;
			if (delay > 0f) {
				return;
			}
			// Particles spread out around the emitter, so each has a little further to go.
			float distance = Vector3.Distance(pSystem.transform.position, transform.position);
			_distances = new List<float>();
			for (int i = pSystem.particleCount; i > 0; i--) {
				_distances.Add(distance + UnityEngine.Random.Range(0f, 20f));
			}
			pSystem.Clear();
			_speed = startSpeed;
		}
		_travelled += _speed;
		_speed *= acceleration;
		for (int i = _distances.Count - 1; i >= 0; i--) {
			if (_travelled >= _distances[i]) {
				_distances.RemoveAt(i);
				if (ParticleDestroyed != null) {
					ParticleDestroyed();
				}
			}
		}
		if (_distances.Count == 0) {
			pSystem = null;
			if (AllParticlesDestroyed != null) {
				AllParticlesDestroyed();
			}
			if (AllParticlesDestroyedAttractor != null) {
				AllParticlesDestroyedAttractor(this);
			}
		}
	}
}

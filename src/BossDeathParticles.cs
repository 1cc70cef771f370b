/*
 * Hands the particles of up to two particle systems to attractors on a destination object, then
 * returns its own object to the pool. Each attractor fires an event when its particles are gone,
 * and the handler clears the matching field. Play polls those fields each frame, so it ends once
 * both are null or the optional lifetime runs out. If neither system is assigned, Play pools the
 * object at once.
 */
using UnityEngine;
using System.Collections;

public class BossDeathParticles : MonoBehaviour {

	public ParticleSystem particleSystem1;
	public ParticleSystem particleSystem2;

	PlayerCharacter steven;

	ParticleAttractor attractor1;
	ParticleAttractor attractor2;

	float lifetime = 0f;

	/// <summary>
	/// The parameter lifetime shadows the field; any value of zero or less means no time limit. For
	/// example, with 6 the loop breaks about six seconds after the first frame.
	/// </summary>
	public IEnumerator Play(GameObject destination, float delay = 0.05f, float lifetime = -1f) {
		if (particleSystem1 != null) {
			attractor1 = destination.AddComponent<ParticleAttractor>();
			attractor1.delay = delay;
			attractor1.startSpeed = 5f;
			attractor1.acceleration = 1.025f;
			attractor1.pSystem = particleSystem1;
			attractor1.AllParticlesDestroyedAttractor += HandleOnAllParticlesDestroyed;
		}
		
		if (particleSystem2 != null) {
			attractor2 = destination.AddComponent<ParticleAttractor>();
			attractor2.delay = delay;
			attractor2.startSpeed = 5f;
			attractor2.acceleration = 1.025f;
			attractor2.pSystem = particleSystem2;
			attractor2.AllParticlesDestroyedAttractor += HandleOnAllParticlesDestroyed;
		}

		while (attractor1 != null || attractor2 != null) {
			yield return null;
			if (lifetime > 0) {
				lifetime -= Time.deltaTime;
				if (lifetime <= 0) {
					Debug.Log("End of lifetime reached");
					break;
				}
			}
		}
		// This only runs for attractors still alive, which happens when the lifetime cut the wait
		// short.
		if (attractor1 != null) {
			attractor1.AllParticlesDestroyedAttractor -= HandleOnAllParticlesDestroyed;
			Destroy(attractor1);
			attractor1 = null;
		}
		if (attractor2 != null) {
			attractor2.AllParticlesDestroyedAttractor -= HandleOnAllParticlesDestroyed;
			Destroy(attractor2);
			attractor2 = null;
		}

		ObjectPool.PoolObject2(gameObject);
	}

	/// <summary>
	/// Unsubscribes, clears whichever field holds this attractor so the loop in Play can end, and
	/// destroys the attractor component.
	/// </summary>
	void HandleOnAllParticlesDestroyed (ParticleAttractor attractor) {
		attractor.AllParticlesDestroyedAttractor -= HandleOnAllParticlesDestroyed;
		if (attractor == attractor1) {
			attractor1 = null;
		} else if (attractor == attractor2) {
			attractor2 = null;
		}
		Destroy(attractor);
	}
}

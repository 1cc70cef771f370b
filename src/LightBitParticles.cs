/*
 * Sends currency particles to a target. It adds a ParticleAttractor to the target, emits count
 * particles, and pays out currency as each particle is destroyed. When all particles are gone it
 * saves, removes the attractor and returns itself to the object pool. The collect sound plays once
 * per Send.
 */
using UnityEngine;

public class LightBitParticles : MonoBehaviour
{
    private ParticleAttractor _particleAttractor;

    private int currencyIncrement;
    private int leftover;
    private bool soundPlayed;

    public void Send(int count, GameObject target, float delay = 0.5f, float startSpeed = 10f, float acceleration = 1.1f)
    {
        soundPlayed = false;

        // Adds a new attractor component to the target. It stays until every particle has been
        // destroyed.
        _particleAttractor = target.AddComponent<ParticleAttractor>();
        _particleAttractor.ParticleDestroyed += HandleOnParticleDestroyed;
        _particleAttractor.AllParticlesDestroyed += HandleOnAllParticlesDestroyed;

        // Get currency increment
        currencyIncrement = Mathf.Max(1, Mathf.FloorToInt(count / GetComponent<ParticleSystem>().maxParticles));
        leftover = count > GetComponent<ParticleSystem>().maxParticles ? count % GetComponent<ParticleSystem>().maxParticles : 0;

        GetComponent<ParticleSystem>().Emit(count);

        // Set attractor properties
        _particleAttractor.delay = delay;
        _particleAttractor.startSpeed = startSpeed;
        _particleAttractor.acceleration = acceleration;
        _particleAttractor.pSystem = GetComponent<ParticleSystem>();
    }

    private void HandleOnParticleDestroyed()
    {
        // Only the first particle in a send plays the collect sound.
        if (!soundPlayed)
        {
            // Play sound
            GFAudioManager.instance.PlayClip("sfx_battle_currencycollect",
                                            1.0f,
                                            false,
                                            0.0f,
                                            128,
                                            GFAudioManager.SFX_GROUP);

            soundPlayed = true;
        }

        // Increment currency
        int increment = currencyIncrement;

        // Each early particle takes one unit of the leftover until it runs out.
        if (leftover > 0)
        {
            increment++;
            leftover--;
        }

        PlayerGameState.instance.activeInventory.AddCurrency(increment, false);
    }

    private void HandleOnAllParticlesDestroyed()
    {
        // Save inventory
        SaveUtility.Save();

        // Unsubscribes before destroying the attractor, then pools this object so it can be reused
        // by a later Send.
        _particleAttractor.ParticleDestroyed -= HandleOnParticleDestroyed;
        _particleAttractor.AllParticlesDestroyed -= HandleOnAllParticlesDestroyed;
        Destroy(_particleAttractor);
        _particleAttractor = null;
        ObjectPool.PoolObject2(gameObject, false);
    }

    public ParticleAttractor particleAttractor
    {
        get
        {
            return _particleAttractor;
        }
    }
}

/*
 * Particle effect that removes itself once its timer passes the particle system's duration, going
 * back to the "Explosions" pool when that pool exists and being destroyed otherwise. Spawn resets
 * the timer and alive flag so a pooled instance can run again.
 */
using PathologicalGames;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    private ParticleSystem _particleSystem;
    private float t = 0f;
    private bool alive = true;

    public ParticleSystem Particles
    {
        get
        {
            // The ParticleSystem is looked up once and cached.
            if (_particleSystem == null)
            {
                _particleSystem = GetComponent<ParticleSystem>();
            }
            return _particleSystem;
        }
    }

    public virtual void Explode()
    {
    }

    protected virtual void Update()
    {
        t += Time.deltaTime;
        if (t > Particles.duration)
        {
            Despawn();
        }
    }
    
    public virtual void Spawn()
    {
        t = 0f;
        alive = true;
    }

    public virtual void Despawn()
    {
        // Update keeps calling Despawn on later frames, so alive stops the same instance being
        // returned to the pool twice.
        if (alive)
        {
            alive = false;
            if(PoolManager.Pools.ContainsKey("Explosions"))
            {
                PoolManager.Pools["Explosions"].Despawn(transform);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}

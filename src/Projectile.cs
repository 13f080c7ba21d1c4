using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Pooled shot. Once launched it moves with its Rigidbody's velocity, turned each frame by its
/// flight effects in the order they were added, damages the first enemy it touches and returns to
/// the "Projectiles" pool on that hit or when its lifeTime runs out.
/// </summary>
public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Seconds of flight a spawned projectile gets unless its spawner sets lifeTime.
    /// </summary>
    private const float DefaultLifeTime = 5f;

    /// <summary>
    /// Seconds of flight left; it counts down only after launch.
    /// </summary>
    public float lifeTime = DefaultLifeTime;

    protected int damage;
    protected bool launched;
    protected List<EffectBase> FlightEffects = new List<EffectBase>();
    protected Vector3 PrefabScale;

    /// <summary>
    /// alive guards against despawning the same pooled object twice; Spawn re-arms it.
    /// </summary>
    private bool alive = true;
    private Rigidbody rb;

    protected Rigidbody RB
    {
        get
        {
            if (rb == null)
            {
                rb = GetComponent<Rigidbody>();
            }
            return rb;
        }
    }

    /// <summary>
    /// World velocity in units per second, the one the Rigidbody moves with.
    /// </summary>
    public Vector3 CurrentLinearVelocity
    {
        get { return RB.velocity; }
    }

    private void Awake()
    {
        PrefabScale = transform.localScale;
    }

    /// <summary>
    /// Clears what a reused object kept from its last flight; called right after every pool spawn.
    /// </summary>
    public virtual void Spawn()
    {
        RB.velocity = Vector3.zero;
        launched = false;
        alive = true;
        lifeTime = DefaultLifeTime;
        damage = 0;
        FlightEffects.Clear();
        transform.localScale = PrefabScale;
    }

    /// <summary>
    /// Launches the projectile along direction, used as given, at velocity units per second.
    /// </summary>
    public virtual void CalculateTrajectory(Vector3 direction, float velocity, int damage)
    {
        this.damage = damage;
        RB.velocity = direction * velocity;
        launched = true;
    }

    protected virtual void Update()
    {
        if (!launched)
        {
            return;
        }

        // Each effect turns the velocity the previous one left.
        for (int i = 0; i < FlightEffects.Count; i++)
        {
            RB.velocity = FlightEffects[i].Apply(this);
        }

        lifeTime -= Time.deltaTime;
        if (lifeTime <= 0)
        {
            Despawn();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!launched || !alive)
        {
            return;
        }

        EnemyBehavior enemy = collision.collider.GetComponent<EnemyBehavior>();
        if (enemy != null)
        {
            HitEnemy(enemy);
        }
    }

    /// <summary>
    /// Damages the enemy in the direction of travel and despawns.
    /// </summary>
    protected virtual void HitEnemy(EnemyBehavior enemy)
    {
        enemy.TakeDamage(damage, CurrentLinearVelocity.normalized);
        Despawn();
    }

    public void Despawn()
    {
        if (alive)
        {
            alive = false;
            launched = false;
            // Pooled when a "Projectiles" pool exists, destroyed otherwise.
            if (PoolManager.Pools.ContainsKey("Projectiles"))
            {
                PoolManager.Pools["Projectiles"].Despawn(transform);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}

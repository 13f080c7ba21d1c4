using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player bullet that carries the Slimegun's power-ups: flight effects that steer it and impact
/// effects, explosions set off where it hits an enemy.
/// </summary>
public class MutantBullet : Projectile
{
    /// <summary>
    /// Explosion name and how many times its power-up was picked; each pick adds one explosion.
    /// </summary>
    protected List<KeyValuePair<string, int>> ImpactEffects = new List<KeyValuePair<string, int>>();

    public override void Spawn()
    {
        base.Spawn();
        ImpactEffects.Clear();
    }

    /// <summary>
    /// Unknown effect names are ignored.
    /// </summary>
    public void AddFlightEffect(string effect, int level)
    {
        EffectBase e = EffectBase.Create(effect, level);
        if (e != null)
        {
            FlightEffects.Add(e);
        }
    }

    public void AddImpactEffect(string effect, int level)
    {
        ImpactEffects.Add(new KeyValuePair<string, int>(effect, level));
    }

    /// <summary>
    /// Sets off the impact explosions at the hit point; a grenade spares the enemy already hit.
    /// </summary>
    protected override void HitEnemy(EnemyBehavior enemy)
    {
        // Explosions go off before the despawn: a projectile explosion may reuse this object.
        for (int i = 0; i < ImpactEffects.Count; i++)
        {
            for (int n = 0; n < ImpactEffects[i].Value; n++)
            {
                Explosion e = SlimeTools.IM.SpawnExplosion(ImpactEffects[i].Key, transform.position);
                if (e == null)
                {
                    continue;
                }

                GrenadeExplosion grenade = e as GrenadeExplosion;
                if (grenade != null)
                {
                    grenade.Explode(enemy);
                }
                else
                {
                    e.Explode();
                }
            }
        }

        base.HitEnemy(enemy);
    }
}

/*
 * Area-damage explosion: Explode finds every collider on the Enemy layer within Range and damages
 * each EnemyBehavior by Damage, skipping captured enemies unless PopBubbles is set. Each damaged
 * enemy is also handed to OnHitEvents. The overload taking an enemy does the same but leaves that
 * one enemy out. Spawn, Despawn and Update just defer to Explosion.
 */
using System;
using PathologicalGames;
using UnityEngine;

public class GrenadeExplosion : Explosion
{

    public bool PopBubbles = true;
    public OnHit OnHitEvents = new OnHit();
    public float Range = 2f;
    public int Damage = 2;
    
    public override void Despawn()
    {
        base.Despawn();
    }

    public override void Explode()
    {
        base.Explode();
        // The layer index becomes a bit mask; if Enemy were layer 8 the mask would be 1 << 8 =
        // 256.
        LayerMask enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
        Collider[] sphered = Physics.OverlapSphere(transform.position, Range, enemyLayer);
        for (int i = 0; i < sphered.Length; i++)
        {
            EnemyBehavior eb = sphered[i].GetComponent<EnemyBehavior>();
            if (eb != null)
            {
                if (eb.IsCaptured && !PopBubbles)
                {
                    continue;
                }

                // The direction passed points from the enemy toward the blast centre.
                eb.TakeDamage(Damage, (transform.position - eb.transform.position).normalized);


                // The delegate is null when nothing is subscribed, so it is checked before
                // calling.
                if(OnHitEvents.OnHitEvent != null)
                {
                    OnHitEvents.OnHitEvent(eb);
                }
            }
        }
    }

    public void Explode(EnemyBehavior ingoreEnemy)
    {
        base.Explode();
        LayerMask enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
        Collider[] sphered = Physics.OverlapSphere(transform.position, Range, enemyLayer);
        for (int i = 0; i < sphered.Length; i++)
        {
            EnemyBehavior eb = sphered[i].GetComponent<EnemyBehavior>();
            // A collider without EnemyBehavior gives null here; it is skipped by either this test
            // or the null check below.
            if (eb == ingoreEnemy)
            {
                continue;
            }

            if (eb != null)
            {
                if (eb.IsCaptured && !PopBubbles)
                {
                    continue;
                }

                eb.TakeDamage(Damage, (transform.position - eb.transform.position).normalized);

             
                if (OnHitEvents.OnHitEvent != null)
                {
                    OnHitEvents.OnHitEvent(eb);
                }
            }
        }
    }

    public override void Spawn()
    {
        base.Spawn();
    }

    protected override void Update()
    {
        base.Update();
    }
}

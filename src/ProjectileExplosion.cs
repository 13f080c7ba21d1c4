/*
 * Burst explosion: Explode spawns Projectiles copies of Projectile_ID at height 0.5, the first
 * heading along Vector3.left and each next one turned angle degrees about the up axis. Each one
 * lives 1.5 s and flies at speed 5 with damage 5. With the defaults, 10 shots 30 degrees apart
 * cover 0 to 270 degrees rather than a full circle.
 */
using PathologicalGames;
using UnityEngine;

public class ProjectileExplosion : Explosion
{

    public bool PopBubbles = true;
    public OnHit OnHitEvents = new OnHit();
    public int Projectiles = 10;
    public string Projectile_ID = string.Empty;
    public float angle = 30.0F;
    
    public override void Despawn()
    {
        base.Despawn();
    }

    public override void Explode()
    {
        base.Explode();

        //explode into N projectiles...
        Vector3 origin = transform.position;
        // Zeroing y puts the burst at ground height, plus 0.5, whatever the explosion's height.
        origin.y = 0;
        Vector3 start = Vector3.left;
        // A zero rotation leaves dir equal to Vector3.left.
        Vector3 dir = Quaternion.Euler(0, 0, 0) * start;
        for (int i = 0; i < Projectiles; i++)
        {
            Projectile p = SlimeTools.IM.SpawnProjectile(Projectile_ID,
                                                         origin + (Vector3.up * 0.5f));
            //set as linger for a while
            p.lifeTime = 1.5f;
            p.CalculateTrajectory(dir, 5.0f, 5);

            // Turning after each spawn gives shot i a heading of i times angle from the start.
            dir = Quaternion.Euler(0, angle, 0) * dir;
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

/*
 * Homing flight: each frame it finds the nearest living, uncaptured enemy within 30 units on the
 * Enemy layer, measuring distance in the ground plane. It turns the horizontal velocity toward
 * that enemy while keeping horizontal speed and the original vertical velocity. Turning speed
 * grows with Level.
 */
using System;
using BranoRix.Utilities;
using UnityEngine;

public class HomingFlight : EffectBase
{
    public HomingFlight() { }

    //Change the velocity pattern here
    public override Vector3 Apply(Projectile p)
    {
        GameObject toFollow = null;

        //Enemyrange
        LayerMask enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
        // With no enemy inside 30 units, or none alive and free, the velocity is returned
        // unchanged.
        Collider[] sphered = Physics.OverlapSphere(p.transform.position, 30, enemyLayer);
        if (sphered.Length == 0)
        {
            return p.CurrentLinearVelocity;
        }

        int closestIndex = -1;
        float closestDist = float.MaxValue;
        //polish the locator a bit, ignore dead or captured ones...
        for (int i = 0; i < sphered.Length; i++)
        {
            EnemyBehavior b = sphered[i].transform.GetComponent<EnemyBehavior>();
            if(b)
            {
                if(b.IsCaptured || !b.Alive)
                {
                    continue;
                }
            }
            else
            {
                continue;
            }

          

            // Distance ignores height, so an enemy above or below is ranked by its ground
            // position.
            float curdist = MathUtilities.DistanceXZ(p.transform.position, sphered[i].transform.position);
            if (curdist < closestDist)
            {
                closestIndex = i;
                closestDist = curdist;
            }
        }
        if (closestIndex >= 0)
        {
            //enemyfound
            toFollow = sphered[closestIndex].gameObject;
        }

        if (null == toFollow)
        {
            return p.CurrentLinearVelocity;
        }

        float y = p.CurrentLinearVelocity.y;
        Vector3 calced = p.CurrentLinearVelocity;
        calced.y = 0;
        float calcedMag = calced.magnitude;

        // The direction is flattened first, so the turn stays in the ground plane.
        Vector3 dir = toFollow.transform.position - p.transform.position;
        dir.y = 0;
        dir.Normalize();

        // Level 3 gives 0.3, a turn of 54 degrees per second; Level 10 or more caps at 180 degrees
        // per second.
        float lvlHoming = Mathf.Clamp01(Level / 10.0f);

        // RotateTowards on a unit vector with a magnitude change of 0 keeps it unit length, and
        // multiplying by calcedMag restores the original horizontal speed.
        calced = Vector3.RotateTowards(calced.normalized, dir, lvlHoming * 180 * Mathf.Deg2Rad * Time.deltaTime, 0.0f) * calcedMag;
        // The vertical velocity saved before flattening is put back after the turn.
        calced.y = y;

        return calced;
    }
}

/*
 * Turns a projectile's velocity about the world up axis by RotSpeed degrees per second; ClockWise
 * flips the sign, and 360 makes one loop a second.
 */
using UnityEngine;

public class Circle : EffectBase
{
    public bool ClockWise = true;
    public float RotSpeed = 360.0f;

    public Circle() { }

    public override Vector3 Apply(Projectile p)
    {
        Vector3 calced = p.CurrentLinearVelocity;
        calced = Quaternion.AngleAxis((ClockWise ? RotSpeed : -RotSpeed) * Time.deltaTime, Vector3.up) * calced;
        return calced;
    }
}

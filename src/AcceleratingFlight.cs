using UnityEngine;

public class AcceleratingFlight : EffectBase
{
    //Take same level, but scale by this factor 
    public float Rate = 2.0f;

    public AcceleratingFlight() { }
    
    //Override the flight pattern
    public override Vector3 Apply(Projectile p)
    {
        Vector3 calced = p.CurrentLinearVelocity;
        calced.y = 0;
        // Speed grows Rate * Level per second, compounding frame by frame, and the vertical part
        // is dropped.
        calced = calced * (1.0f + (Time.deltaTime * (Rate * Level )));
        return calced;
    }
}

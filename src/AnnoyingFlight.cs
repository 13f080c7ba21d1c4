using UnityEngine;

/// <summary>
/// Sways the projectile from side to side across its flight direction.
/// </summary>
public class AnnoyingFlight : EffectBase
{
    //Member records the ossciltion effect
    float sine = 0.0f;
    float Current;
    private bool GoingUp = true;
    
    //Works best from 0.3 to 1.5
    float waveHeight = 1.0f;
    
    //Works best from 1 to 50 I guess
    float oscillationSpeed = 50;

    public AnnoyingFlight() { }

    //Override the flight pattern
    public override Vector3 Apply(Projectile p)
    {
        // The direction flips once the sideways speed built up in sine passes waveHeight.
        if(GoingUp)
        {
            if (sine > waveHeight)
            {
                GoingUp = false;
            }
        }
        else
        {          
            if (sine < -waveHeight)
            {              
                GoingUp = true;
            }
        }

        Vector3 calced = p.CurrentLinearVelocity;
        //orignal y velocity
        float y = p.CurrentLinearVelocity.y;
        //Ignore y
        calced.y = 0;
        // Sideways axis in the ground plane; zero if the velocity is straight up or down.
        Vector3 cross = Vector3.Cross(p.CurrentLinearVelocity.normalized, Vector3.up);

        Current = (GoingUp ? 1.0f : -1.0f) * Time.deltaTime * oscillationSpeed;
        sine += Current;
        calced += cross * Current;
        // The original vertical speed is kept.
        calced.y = y;

        return calced;
    }
}

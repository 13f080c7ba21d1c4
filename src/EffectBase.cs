/*
 * Base flight effect and its factory: Create matches the name exactly against four subclasses and
 * copies Level onto the result, returning null for any other name. The base Apply hands back the
 * projectile's velocity unchanged, and each subclass overrides it to return the velocity for this
 * frame.
 */
using UnityEngine;

public class EffectBase
{
    public int Level = 1;

    public EffectBase() { }
    //Acts as a factory
    public static EffectBase Create(string name, int Level)
    {
        EffectBase eb = null;
        if ("AnnoyingFlight" == name)
        {
            eb = new AnnoyingFlight();
        }
        else if ("Circle" == name)
        {
            eb = new Circle();
        }
        else if ("AcceleratingFlight" == name)
        {
            eb = new AcceleratingFlight();
        }
        else if ("HomingFlight" == name)
        {
            eb = new HomingFlight();
        }

        if (eb != null)
        {
            eb.Level = Level;
        }

        return eb;
    }
    //Change the velocity pattern here
    public virtual Vector3 Apply(Projectile p)
    {
        return p.CurrentLinearVelocity;
    }

    //Damage scaling for this effect
    public float DamageMultiplier()
    {
        return 0.0f;
    }
}

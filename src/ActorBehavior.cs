/*
 * Base component for game actors. It keeps Health between 0 and MaxHealth through ReduceHP and
 * GainHP, caches the Rigidbody and SoundPlayer on first use, and offers empty virtual hooks for
 * subclasses. Spawn must run first, since it stores the PropertyMap and marks the actor alive.
 */
using RalraRix.Data;
using UnityEngine;

public class ActorBehavior : MonoBehaviour
{
    protected PropertyMap Properties;

    public int Health { get; protected set; }

    public int MaxHealth { get; protected set; }

    private Rigidbody rb;

    public bool Alive { get; protected set; }

    /// <summary>
    /// Looks up the Rigidbody on first access and reuses it after that.
    /// </summary>
    public Rigidbody RB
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

    protected SoundPlayer _soundPlayer = null;
    public SoundPlayer Sounds {
        get
        {
            if (null == _soundPlayer)
                _soundPlayer = GetComponent<SoundPlayer>();
            return _soundPlayer;
        }
    }

    /// <summary>
    /// Clamps at zero, e.g. 5 health minus 8 damage gives 0.
    /// </summary>
    public virtual void ReduceHP(int Damage)
    {
        Health -= Damage;
        if (Health < 0)
        {
            Health = 0;
        }
    }

    /// <summary>
    /// Caps at MaxHealth, e.g. 90 plus 20 with a maximum of 100 gives 100.
    /// </summary>
    public virtual void GainHP(int Heal)
    {
        Health += Heal;
        if (Health > MaxHealth)
        {
            Health = MaxHealth;
        }
    }

    public virtual void TakeDamage(int Damage, Vector3 direction)
    {
        iTween.PunchScale(gameObject, -Vector3.one * 0.3f, 0.5f);

        ReduceHP(Damage);
    }

    public virtual void Spawn(PropertyMap map)
    {
        Properties = map;
        Alive = true;
    }

    public virtual void Despawn()
    {

    }

    public virtual void OnWeaponFired(Weapon source)
    {

    }

    public virtual void PowerupPicked(string name)
    {

    }
}

using RalraRix.Data;
using UnityEngine;

public class Weapon
{
    public int _specialDrain;
    protected string Proj_ID = "BlueBall";
    protected int _damage = 1;

    public float _velocity = 5;
    public int _healthDrain = 3;
    
    protected Animator anim;
    protected Transform _bulletOrigin;

    protected int hAttack = Animator.StringToHash("Attack");
    protected int hStop = Animator.StringToHash("Stop");
    protected int hStopNoAmmo = Animator.StringToHash("StopNoAmmo");
    
    /// <summary>
    /// Constructor
    /// </summary>
    public Weapon(PropertyMap properties)
    {
        // A null map keeps the field defaults and leaves Properties null, so ID and Reset cannot
        // be used.
        if (properties == null)return;
        Properties = properties;

        Proj_ID = properties.GetProperty<string>("ProjectileID");
        _damage = properties.GetProperty<int>("Damage");
        _velocity = properties.GetProperty<float>("Velocity");
        _healthDrain = properties.GetProperty<int>("HealthDrain");
        _specialDrain = properties.GetProperty<int>("SpecialDrain");
    }

    public PropertyMap Properties { get; protected set; }
    
    /// <summary>
    /// A GameObject transform that is used as a point for setting the position of the bullet (if it has one)
    /// </summary>
    public Transform BulletOrigin
    {
        get { return _bulletOrigin; }
    }
    /// <summary>
    /// The ActorBehavior that is using this weapon
    /// </summary>
    public ActorBehavior Owner { get; protected set; }

    /// <summary>
    /// Set the animator to use for firing animations
    /// </summary>
    public void SetAnimator(Animator a)
    {
        anim = a;
        if (anim)
        {
            // The weapon's visual stays hidden until Equip activates it.
            anim.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Set the transform for the weapon
    /// </summary>
    public void SetBulletOriginTransform(Transform bulletOrigin)
    {
        _bulletOrigin = bulletOrigin;
    }
    
    /// <summary>
    /// Get the ID of the weapon type
    /// </summary>
    public string ID
    {
        get { return Properties.GetProperty<string>("ID"); }
    }

    /// <summary>
    /// Equip to a character
    /// </summary>
    public virtual void Equip(ActorBehavior owner)
    {
        Owner = owner;
        if (anim)
        {
            anim.gameObject.SetActive(true);
            // Restarts from the Start state and clears triggers left from a previous equip, so a
            // stale Attack or Stop does not play.
            anim.Play("Start", 0);
            anim.ResetTrigger(hAttack);
            anim.ResetTrigger(hStop);
            anim.ResetTrigger(hStopNoAmmo);
        }
    }

    /// <summary>
    /// Un equip
    /// </summary>
    public virtual void UnEquip()
    {
        if (anim)
        {
            // Only triggers the stop animation; the object is not deactivated here.
            anim.SetTrigger(hStop);
        }
    }

    public virtual void Update()
    {
    }

    public virtual void Reset()
    {
        // Restores configured values, discarding anything added through AddBonus.
        _damage = Properties.GetProperty<int>("Damage");
        _velocity = Properties.GetProperty<float>("Velocity");
        _healthDrain = Properties.GetProperty<int>("HealthDrain");
        _specialDrain = Properties.GetProperty<int>("SpecialDrain");
    }

    /// <summary>
    /// Bonuses add on top of current values and accumulate until Reset.
    /// </summary>
    public void AddBonus(float velocity, int damage)
    {
        _damage += damage;
        _velocity += velocity;
    }
}

/*
 * Lobs a projectile in an arc that lands on the touched point. Each shot costs the owner's health,
 * or else the player's special. Running out of special switches the player to the default weapon.
 * Equip needs a PlayerBehavior owner and an existing InputHandler, because it subscribes Fire to
 * touch-down.
 */
using BranoRix.Utilities;
using RalraRix.Data;
using UnityEngine;
using UnityEngine.EventSystems;

public class Thrower : Weapon
{
    private PlayerBehavior _player;
    
    /// <summary>
    /// Constructor
    /// </summary>
    public Thrower(PropertyMap properties) : base(properties)
    {
    }
    
    /// <summary>
    /// Fire the weapon
    /// </summary>
    public void Fire(PointerEventData data)
    {
        if(data.pointerId == -1 || data.pointerId == 0)
        {
            // Health drain takes precedence, and special is checked only when the health drain is
            // zero or less. Health 3 with a drain of 3 still fires.
            if (_healthDrain > 0)
            {
                if (Owner.Health < _healthDrain)
                {
                    return;
                }
                Owner.ReduceHP(_healthDrain);
            }
            else if(_specialDrain > 0)
            {
                if (_player.Special < _specialDrain)
                {
                    // With too little special, the player drops back to the default weapon and the
                    // no-ammo animation plays.
                    _player.EquipDefaultWeapon();
                    if (anim)anim.SetTrigger(hStopNoAmmo);
                    return;
                }
                _player.ConsumeSpecial(_specialDrain);
            }
            var dest = data.pointerCurrentRaycast.worldPosition;
            var dir = dest - Owner.transform.position;
            // A target nearer than 6 units is pushed out to 6 along the same direction, so one 2
            // units away becomes 6.
            if (dir.magnitude < 6)dest = Owner.transform.position + dir.normalized * 6;
            
            
            Projectile p = SlimeTools.IM.SpawnProjectile(Proj_ID, Owner.transform.position + dir.normalized + Vector3.up * 1f);
            Debug.DrawRay(data.pointerCurrentRaycast.worldPosition, Vector3.up * 3, Color.magenta, 10);
            const float landAngle = 70f * Mathf.Deg2Rad;
            // The launch velocity is computed to reach dest at a 70-degree landing angle, then
            // split into direction and speed.
            var force = PhysicsUtilities.CalculateBallisticInitialVelocity(1, p.transform.position, dest, landAngle);
            p.CalculateTrajectory(force.normalized, force.magnitude, _damage);

            if (anim) anim.SetTrigger(hAttack);
            Owner.OnWeaponFired(this);
        }
    }

    /// <summary>
    /// Subscribe to events
    /// </summary>
    public override void Equip(ActorBehavior owner)
    {
        base.Equip(owner);
        // The cast throws if the owner is not a PlayerBehavior, and later special checks rely on
        // _player.
        _player = (PlayerBehavior)owner;
        InputHandler.Current.SceneTouchDown += Fire;
        
    }

    public override void UnEquip()
    {
        InputHandler.Current.SceneTouchDown -= Fire;
        base.UnEquip();
    }
}

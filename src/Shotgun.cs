/*
 * A tap-fired spread weapon. Equip subscribes Fire to scene touches and UnEquip removes it. Each
 * tap pays its health or special cost, then spawns the pellets from one origin at evenly stepped
 * yaw offsets.
 */
using RalraRix.Data;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Each tap fires a fan of Pellets projectiles, spread evenly over Spread degrees centred on the
/// tap direction.
/// </summary>
public class Shotgun : Weapon
{
    private const int Pellets = 5;
    private float _spread = 0.0f;
    private PlayerBehavior _player;

    public Shotgun(PropertyMap properties) : base(properties)
    {
        // A missing Spread reads as 0, and every pellet then flies straight along the tap
        // direction.
        _spread = properties.GetProperty<float>("Spread");
    }

    public void Fire(PointerEventData data)
    {
        // Only pointer -1, the left mouse button, and pointer 0, the first touch, fire the weapon.
        if (data.pointerId == -1 || data.pointerId == 0)
        {
            // A health cost takes priority over a special cost, and only one of the two is
            // charged.
            if (_healthDrain > 0)
            {
                // With 5 health and a drain of 5 the shot still fires, and ReduceHP then brings
                // health to 0, which ends the game.
                if (Owner.Health < _healthDrain)
                {
                    return;
                }
                Owner.ReduceHP(_healthDrain);
            }
            else if (_specialDrain > 0)
            {
                // When the special runs short, the player falls back to the default weapon and
                // this tap fires nothing.
                if (_player.Special < _specialDrain)
                {
                    _player.EquipDefaultWeapon();
                    if (anim) anim.SetTrigger(hStopNoAmmo);
                    return;
                }
                _player.ConsumeSpecial(_specialDrain);
            }

            Vector3 dir = data.pointerCurrentRaycast.worldPosition - Owner.transform.position;
            dir.y = 0;
            dir = dir.normalized;

            // As the Minigun: a BulletOrigin gives the XZ at owner height, else one unit toward the tap.
            Vector3 org = Owner.transform.position + dir;
            if (null != BulletOrigin)
            {
                org = BulletOrigin.position;
                org.y = Owner.transform.position.y;
            }

            for (int i = 0; i < Pellets; i++)
            {
                // With a spread of 40 and 5 pellets, the step is 40/4 = 10, which gives -20, -10,
                // 0, 10 and 20 degrees.
                float angle = -_spread / 2 + _spread * i / (Pellets - 1);
                Projectile p = SlimeTools.IM.SpawnProjectile(Proj_ID, org + (Vector3.up * 0.5f));
                p.CalculateTrajectory(Quaternion.Euler(0, angle, 0) * dir, _velocity, _damage);
            }

            if (anim) anim.SetTrigger(hAttack);
            Owner.OnWeaponFired(this);
        }
    }

    public override void Equip(ActorBehavior owner)
    {
        base.Equip(owner);
        // The owner must be a PlayerBehavior, since the special cost is read from it.
        _player = (PlayerBehavior)owner;
        InputHandler.Current.SceneTouchDown += Fire;
    }

    public override void UnEquip()
    {
        InputHandler.Current.SceneTouchDown -= Fire;
        base.UnEquip();
    }
}

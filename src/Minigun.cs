/*
 * Held-trigger rapid gun: while the left mouse button or first touch is held, Update fires a
 * Proj_ID projectile toward the last aim point about every 0.1 s. Each shot pays a health cost
 * first or, without one, a special cost. Running short of special switches the player to the
 * default weapon and plays the no-ammo animation. Equip and UnEquip add and remove the same three
 * input handlers.
 */
using BranoRix.Utilities;
using RalraRix.Data;
using UnityEngine;
using UnityEngine.EventSystems;

public class Minigun : Weapon
{
    private float _spread = 0.0f;
    private bool firing = false;
    private PlayerBehavior _player;
    private float t = 0.0f;
    private float delay;//could be deduced from firing speed...
    private Vector3 FirePos = Vector3.zero;

    public Minigun(PropertyMap properties) : base(properties) 
    { 
        _spread = properties.GetProperty<float>("Spread");
    }
    
    public void TriggerDown(PointerEventData data)
    {
        if (data.pointerId == -1 || data.pointerId == 0)
        {
            firing = true;
            FirePos = data.pointerCurrentRaycast.worldPosition;
        }
    }
    public void TriggerUp(PointerEventData data)
    {
        if (data.pointerId == -1 || data.pointerId == 0)
        {
            firing = false;
            // The aim point is cleared on release; the next press sets it again before a shot can
            // fire.
            FirePos = Vector3.zero;
        }
    }

    public void Aim(PointerEventData data)
    {
        if (data.pointerId == -1 || data.pointerId == 0)
        {
            FirePos = data.pointerCurrentRaycast.worldPosition;
        }
    }

    public override void Equip(ActorBehavior owner)
    {
        base.Equip(owner);
        _player = (PlayerBehavior)owner;
        // The delay is fixed here at 0.1 s, about ten shots per second.
        delay = 0.1f;
        InputHandler.Current.SceneTouchUp += TriggerUp;
        InputHandler.Current.SceneTouchDown += TriggerDown;
        InputHandler.Current.SceneTouchDrag += Aim;
    }

    public override void UnEquip()
    {
        base.UnEquip();
        firing = false;
        InputHandler.Current.SceneTouchUp -= TriggerUp;
        InputHandler.Current.SceneTouchDown -= TriggerDown;
        InputHandler.Current.SceneTouchDrag -= Aim;
    }

    public override void Update()
    {
        if (firing)
        {
            // t only grows while firing and is not reset on release, so progress carries over;
            // released at 0.06 s, the next press fires after about 0.04 s more.
            t += Time.deltaTime;
            if (t > delay)
            {
                // Leftover time past delay is dropped, so each gap is 0.1 s plus part of a frame.
                t = 0;
                Fire();
            }
        }
    }

    public void Fire()
    { 
        Logger.Log(Logger.Channel.Pasi, "Firepos" + FirePos.ToString());
        if (_healthDrain > 0)
        {
            // With too little HP the shot is skipped and nothing is spent.
            if (Owner.Health < _healthDrain)
            {
                return;
            }
            Owner.ReduceHP(_healthDrain);
        }
        else if (_specialDrain > 0)
        {
            if (_player.Special < _specialDrain)
            {
                _player.EquipDefaultWeapon();
                if (anim) anim.SetTrigger(hStopNoAmmo);
                return;
            }
            _player.ConsumeSpecial(_specialDrain);
        }

        Vector3 org = Owner.transform.position;
        // BulletOrigin sets the spawn point in the ground plane, but the height stays at the
        // owner's.
        if (null != BulletOrigin)
        {
            org = BulletOrigin.position;
            org.y = Owner.transform.position.y;
        }

        // The aim direction is measured from the owner, not from BulletOrigin, and flattened to
        // the ground plane.
        Vector3 dir = FirePos - Owner.transform.position;
        dir.y = 0;
        dir = dir.normalized;

        Projectile p = SlimeTools.IM.SpawnProjectile(Proj_ID,
                                                     org +  (null != BulletOrigin ? Vector3.zero : dir) + (Vector3.up * 0.5f));
        p.CalculateTrajectory(dir, _velocity, _damage);

        if (anim) 
        {
            anim.SetTrigger(hAttack);
        }
        Owner.OnWeaponFired(this);
    }
}

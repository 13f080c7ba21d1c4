/*
 * Automatic slime gun: while the left mouse button or first touch is held, Update fires an
 * AutoGunBullet toward the last pointer hit point once every delay seconds. Equip subscribes the
 * trigger and drag handlers to InputHandler.Current and UnEquip removes the same three, so the two
 * calls must pair on the same handler. Each shot copies the gun's current flight and impact
 * effects onto the bullet and costs the owner _healthDrain HP.
 */
using System.Collections.Generic;
using BranoRix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using RalraRix.Data;

public class AutoGun : Slimegun
{
    private bool firing = false;
    private PlayerBehavior _player;
    private float t = 0.0f;
    private float FireRate = 10.0f;
    private float delay = 0;
    private Vector3 FirePos = Vector3.zero;

    public AutoGun(PropertyMap properties) : base(properties) 
    { 
        Logger.Log(Logger.Channel.Pasi, "AUTOGUN EQUIPPED");
        FireRate = properties.GetProperty<float>("FireRate");
        // A FireRate of 10 gives 0.1 s between shots; zero or a negative rate falls back to 1/3 s,
        // three shots per second.
        if (FireRate > 0)
        {
            //Seconds between shots
            delay = 1.0f / FireRate;
        }
        else
        {
            delay = 1.0f / 3.0f;
        }
    }

    public override void Update()
    {
        float step = Time.deltaTime;
        // t counts down every frame, even while not firing, and is clamped to 0..delay, so a shot
        // fires on the first frame whose step brings t to 0.
        t = Mathf.Clamp(t - step, 0, delay);
        if (firing && t == 0)
        {
            t = delay;
            Fire();
        }
    }

    public void TriggerDown(PointerEventData data)
    {
        // In Unity pointer events -1 is the left mouse button and 0 the first touch; any other
        // pointer is ignored.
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
            FirePos = Vector3.zero;
            // Release restarts the cooldown, so a quick re-press waits out the rest of delay; the
            // first press after equipping fires at once because t starts at 0.
            t = delay;
        }
    }
    

    public override void Equip(ActorBehavior owner)
    {
        Owner = owner;
        if (anim)
        {
            anim.gameObject.SetActive(true);
            anim.Play("Start", 0);
            anim.ResetTrigger(hAttack);
            anim.ResetTrigger(hStop);
            anim.ResetTrigger(hStopNoAmmo);
        }

        //Hook to fire touchings
        _player = (PlayerBehavior)owner;
        InputHandler.Current.SceneTouchUp += TriggerUp;
        InputHandler.Current.SceneTouchDown += TriggerDown;
        InputHandler.Current.SceneTouchDrag += Aim;
    }
    
    public override void UnEquip()
    {
        if (anim)
        {
            anim.SetTrigger(hStop);
        }

        InputHandler.Current.SceneTouchUp -= TriggerUp;
        InputHandler.Current.SceneTouchDown -= TriggerDown;
        InputHandler.Current.SceneTouchDrag -= Aim;
    }

    public void Fire()
    {
        // World space target position
        Vector3 targetPos = FirePos;
        // Self position
        Vector3 selfPos = Owner.transform.position;
        // Direction towards the target
        Vector3 dir = targetPos - selfPos;
        // Y is zeroed before normalizing, so aiming far up or down keeps a unit direction and
        // spawn offset.
        dir.y = 0;
        dir.Normalize();
        // The bullet spawns one unit toward the target and half a unit up; the cast needs the
        // AutoGunBullet projectile to be a MutantBullet.
        MutantBullet p = (MutantBullet)SlimeTools.IM.SpawnProjectile("AutoGunBullet",
                                                       Owner.transform.position + dir + (Vector3.up * 0.5f));
        // Effects are copied at fire time, so ones picked up later only reach later shots.
        foreach (KeyValuePair<string, int> e in CurrentEffects)
        {
            p.AddFlightEffect(e.Key, e.Value);
        }
        foreach (KeyValuePair<string, int> i in CurrentImpacts)
        {
            p.AddImpactEffect(i.Key, i.Value);
        }

        p.CalculateTrajectory(dir, _velocity, _damage);
        p.transform.localScale = Vector3.one * 0.2f;
        Owner.ReduceHP(_healthDrain);
        Owner.OnWeaponFired(this);
    }

    //Aim the weapon
    public void Aim(PointerEventData data)
    {
        if (data.pointerId == -1 || data.pointerId == 0)
        {
            // FirePos changes only on press and drag, so holding still keeps the last aimed point.
            FirePos = data.pointerCurrentRaycast.worldPosition;
        }
    }
}

/*
 * Charge gun: pressing spawns a ChargeBullet, Update holds it two units in front of the player
 * toward the aim point and charges it every frame, and release, death or UnEquip launches it.
 * currentProjectile is shared by Summon, Update and Fire; Summon sets it and Fire clears it after
 * launch. While charging, HP is taken in steps of _healthDrain about every 0.3 s, but only when
 * ApplyCharge reports success. Equip must run first because TriggerDown reads _player.
 */
using System.Collections.Generic;
using BranoRix.Utilities;
using RalraRix.Data;
using UnityEngine;
using UnityEngine.EventSystems;

public class MegaGun : Slimegun
{
    private bool firing = false;
    private PlayerBehavior _player;
    /// <summary>
    /// Countdown to the next HP charge; Fire resets it to 0, so the next charge pays on its first
    /// frame.
    /// </summary>
    private float t = 0.0f;
    /// <summary>
    /// Only valid between Summon and Fire; Fire needs it to be set.
    /// </summary>
    private ChargeBullet currentProjectile = null;
    private Vector3 FirePos = Vector3.zero;

    public MegaGun(PropertyMap properties) : base(properties) 
    { 
    }

    public override void Update()
    {
        if (firing)
        {
            //Player died while charging, release the shot
            if(!_player.Alive)
            {
                firing = false;
                Fire();
            }

            //calculate the position for the projectile
            if (currentProjectile != null)
            {
                Vector3 dir = FirePos - Owner.transform.position;
                dir.y = 0;
                dir.Normalize();
                // The bullet keeps following the aim even when charging is paused for lack of HP
                // below.
                currentProjectile.transform.position = Owner.transform.position + (dir * 2.0f) + (Vector3.up * 0.5f);

                //Check HP, don't update if can't afford...
                if(_player.Health < _healthDrain)
                {
                    return;
                }

                bool damageOk = currentProjectile.ApplyCharge(Time.deltaTime);
                t = t - Time.deltaTime;
                // Held for one second with every charge succeeding, HP is taken at about 0, 0.3,
                // 0.6 and 0.9 s, four times _healthDrain.
                if (t < 0)
                {
                    //if the damage could be fully applied to the bubble, reduce player hp...
                    if (damageOk) 
                    {
                        Owner.ReduceHP(_healthDrain);
                    }
                    t = 0.3f;
                }
            }
            else
            {
                //Released too early
                firing = false;
            }
        }
    }

    public void TriggerDown(PointerEventData data)
    {
        if(_player.Alive)
        {
            if (data.pointerId == -1 || data.pointerId == 0)
            {
                //Can't fire if trying to ignite/start charging
                if (_player.Health < _healthDrain)
                {
                    return; 
                }
                FirePos = data.pointerCurrentRaycast.worldPosition;
                firing = true;
                Summon();
            }
        }
    }
    public void TriggerUp(PointerEventData data)
    {
        if (data.pointerId == -1 || data.pointerId == 0)
        {
            // This check keeps a release from firing twice, for example after death has already
            // launched the shot.
            if (firing)
            {
                firing = false;
                Fire();
            }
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

        // A shot still charging is released, as when the player dies while charging.
        if (firing)
        {
            firing = false;
            Fire();
        }

        // Unlike Equip, this guards against the handler being gone, such as during teardown.
        if (InputHandler.Current != null)
        {
            InputHandler.Current.SceneTouchUp -= TriggerUp;
            InputHandler.Current.SceneTouchDown -= TriggerDown;
            InputHandler.Current.SceneTouchDrag -= Aim;
        }
    }

    public void Summon()
    {

        // World space target position
        Vector3 targetPos = FirePos;
        // Self position
        Vector3 selfPos = Owner.transform.position;
        // Direction towards the target
        Vector3 dir = targetPos - selfPos;
        dir.y = 0;
        dir.Normalize();
        // It spawns one unit toward the aim; the next Update moves it out to two units.
        currentProjectile = (ChargeBullet)SlimeTools.IM.SpawnProjectile("ChargeBullet",
                                                       Owner.transform.position + dir + (Vector3.up * 0.5f));
    }

    private void Fire()
    {
        // World space target position
        Vector3 targetPos = FirePos;
        // Self position
        Vector3 selfPos = Owner.transform.position;
        // Direction towards the target
        Vector3 dir = targetPos - selfPos;
        dir.y = 0;
        dir.Normalize();

        // Effects are added at release, so ones picked up while charging still reach this shot.
        foreach (KeyValuePair<string, int> e in CurrentEffects)
        {
            currentProjectile.AddFlightEffect(e.Key, e.Value);
        }
        foreach (KeyValuePair<string, int> i in CurrentImpacts)
        {
            currentProjectile.AddImpactEffect(i.Key, i.Value);
        }

        currentProjectile.CalculateTrajectory(dir, _velocity, _damage);
        currentProjectile = null;

        Owner.OnWeaponFired(this);

        t = 0;
    }

    //Aim the weapon
    public void Aim(PointerEventData data)
    {
        if (data.pointerId == -1 || data.pointerId == 0)
        {
            FirePos = data.pointerCurrentRaycast.worldPosition;
        }
    }
}

/*
 * Fires a slime bullet at the clicked or touched point and pays for each shot with the owner's
 * health. Equip hooks Fire to the scene touch-down event and UnEquip unhooks it. PickupEffect
 * counts collected effects by name, and Fire hands every count to each new bullet. Reset drops
 * those counts and restores the base stats.
 */
using System.Collections.Generic;
using RalraRix.Data;
using UnityEngine;
using UnityEngine.EventSystems;

public class Slimegun : Weapon
{
    public Dictionary<string, int> CurrentEffects = new Dictionary<string, int>();
    public Dictionary<string, int> CurrentImpacts = new Dictionary<string, int>();

    /// <summary>
    /// Constructor
    /// </summary>
    public Slimegun(PropertyMap properties) : base(properties)
    {
    }
    
    /// <summary>
    /// Fire the weapon
    /// </summary>
    public void Fire(PointerEventData data)
    {
        // Only pointer -1 (left mouse button) or 0 (first touch) fires.
        if(data.pointerId == -1 || data.pointerId == 0)
        {
            // The test is strictly greater, so Health 3 with a drain of 3 does not fire.
            if (Owner.Health > _healthDrain)
            {
                var t = data.pointerCurrentRaycast.worldPosition;
                var dir = t - Owner.transform.position;
                // Flattened before normalizing, so a point above or below the owner still gives a
                // unit direction.
                dir.y = 0;
                dir.Normalize();
                // The bullet spawns one unit out along the aim and half a unit up.
                MutantBullet e = (MutantBullet) SlimeTools.IM.SpawnProjectile("MutantBullet", Owner.transform.position + dir + Vector3.up * 0.5f);
                
                // Each value is how many times that effect was picked up.
                foreach (var p in CurrentEffects)e.AddFlightEffect(p.Key, p.Value);
                
                foreach (var p in CurrentImpacts)e.AddImpactEffect(p.Key, p.Value);
                
                e.CalculateTrajectory(dir, _velocity, _damage);
                
                Owner.ReduceHP(_healthDrain);
                
                Owner.OnWeaponFired(this);
            }
        }
    }

    /// <summary>
    /// Subscribe to events
    /// </summary>
    public override void Equip(ActorBehavior owner)
    {
        // With no input handler the weapon is not equipped at all, so Owner keeps its old value.
        if (InputHandler.Current == null)
        {
            return;
        }
        
        base.Equip(owner);
        InputHandler.Current.SceneTouchDown += Fire;
    }

    public override void UnEquip()
    {
        if (InputHandler.Current != null)
        {
            InputHandler.Current.SceneTouchDown -= Fire;
        }
        base.UnEquip();
    }

    public void PickupEffect(string name, bool isFlight)
    {
        if (isFlight)
        {
            // Repeated pickups stack, so picking up the same name twice stores 2.
            if (CurrentEffects.ContainsKey(name))CurrentEffects[name]++;
            else CurrentEffects[name] = 1;
        }
        else
        {
            if (CurrentImpacts.ContainsKey(name))CurrentImpacts[name]++;
            else CurrentImpacts[name] = 1;
        }

        Owner.PowerupPicked(name);
    }

    public override void Reset()
    {
        base.Reset();
        CurrentImpacts.Clear();
        CurrentEffects.Clear();
    }
}

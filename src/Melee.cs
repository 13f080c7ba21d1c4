/*
 * Single-hit melee attack: each press of the left mouse button or first touch pays a cost, then
 * hits every enemy in a sphere of radius 1 centred three units toward the pointer. Each hit takes
 * _damage, gets an impulse of 10 along the swing and spawns a StarSplash. A health cost takes
 * precedence; without one, a special cost is taken, and too little special switches the player
 * back to the default weapon with no swing.
 */
using RalraRix.Data;
using UnityEngine;
using UnityEngine.EventSystems;

public class Melee : Weapon
{
    private PlayerBehavior player;

    public Melee(PropertyMap properties) : base(properties) { }

    public void Fire(PointerEventData data)
    {
        if (data.pointerId == -1 || data.pointerId == 0)
        {
            if (_healthDrain > 0)
            {
                // With too little HP the swing is skipped and nothing is spent.
                if (Owner.Health < _healthDrain)
                {
                    return;
                }

                Owner.ReduceHP(_healthDrain);
            }
            else if (_specialDrain > 0)
            {
                if (player.Special < _specialDrain)
                {
                    // Running out of special also swaps weapons, which unsubscribes this Fire
                    // through UnEquip if the swap unequips it.
                    player.EquipDefaultWeapon();
                    return;
                }
                else
                {
                    player.ConsumeSpecial(_specialDrain);
                }
            }


            

            Vector3 fireTarget = data.pointerCurrentRaycast.worldPosition;
            // The direction keeps its vertical part, so a pointer hit above or below the player
            // tilts the sphere centre.
            Vector3 dir = (fireTarget - Owner.transform.position).normalized;
            LayerMask enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
            Collider[] colliders = Physics.OverlapSphere(Owner.transform.position + dir * 3, 1, enemyLayer);
            for (int i = 0; i < colliders.Length; i++)
            {
                EnemyBehavior eb = colliders[i].GetComponent<EnemyBehavior>();
                if (eb != null)
                {
                    eb.TakeDamage(_damage, dir);
                    eb.RB.AddForce(dir * 10, ForceMode.Impulse);
                    SlimeTools.IM.SpawnExplosion("StarSplash", eb.transform.position);
                }
            }
        }
    }

    public override void Equip(ActorBehavior owner)
    {
        base.Equip(owner);
        InputHandler.Current.SceneTouchDown += Fire;
        // player is set after subscribing and is used only on the special-cost branch of Fire.
        player = (PlayerBehavior)owner;
    }

    public override void UnEquip()
    {
        InputHandler.Current.SceneTouchDown -= Fire;
    }
}

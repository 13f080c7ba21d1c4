using System;
using BranoRix.Utilities;
using RalraRix.Data;
using UnityEngine;

/// <summary>
/// The player's blob: health, special energy and a default and a special weapon from its
/// Characters row. Tells its observers and the HUD of every change; it is never destroyed on
/// death, since enemies keep a reference to it for the whole round.
/// </summary>
public class PlayerBehavior : ActorBehavior, ISubject<PlayerEventArgs>
{
    public int Special { get; private set; }

    public int MaxSpecial { get; private set; }

    /// <summary>
    /// The basic gun, built from the row's DefaultWeapon; power-ups upgrade it when it is a Slimegun.
    /// </summary>
    public Weapon DefaultWeapon { get; private set; }

    private Weapon _specialWeapon;
    private Weapon _currentWeapon;

    /// <summary>
    /// The HUD, taken on the first Update after SetCharacter: its sliders are looked up in its own
    /// Start, so it is not updated before then.
    /// </summary>
    private GameScreenUI _hud;

    private event EventHandler<PlayerEventArgs> Events;

    /// <summary>
    /// Sets up the player from its Characters row (MaxHealth, MaxSpecial, DefaultWeapon,
    /// SpecialWeapon), attaches the session and its HUD as observers and equips the default weapon.
    /// Called once, right after the game scene spawns the player; a menu preview never calls it.
    /// </summary>
    public void SetCharacter(PropertyMap map)
    {
        Spawn(map);
        MaxHealth = map.GetProperty<int>("MaxHealth");
        Health = MaxHealth;
        MaxSpecial = map.GetProperty<int>("MaxSpecial");
        Special = 0;

        // Each weapon's visual is the child named after its slot; its bullet origin is a child
        // "BulletOrigin" of that visual.
        DefaultWeapon = CreateWeapon(map.GetProperty<string>("DefaultWeapon"), "DefaultWeapon");
        _specialWeapon = CreateWeapon(map.GetProperty<string>("SpecialWeapon"), "SpecialWeapon");

        Attach(GameSession.Current);
        Attach(GameSession.Current.UI);

        _currentWeapon = DefaultWeapon;
        _currentWeapon.Equip(this);
    }

    private Weapon CreateWeapon(string weaponID, string slot)
    {
        Weapon weapon = WeaponFactory.CreateWeapon(SlimeTools.DataTool["WeaponData", weaponID]);
        Animator visual = FindUtilities.SearchHierarchyForComponent<Animator>(transform, slot);
        weapon.SetAnimator(visual);
        if (visual)
        {
            weapon.SetBulletOriginTransform(FindUtilities.SearchHierarchyForTransform(visual.transform, "BulletOrigin"));
        }
        return weapon;
    }

    private void Update()
    {
        // A menu preview has no character set and does nothing.
        if (Properties == null)
        {
            return;
        }

        if (_hud == null)
        {
            _hud = GameSession.Current.UI;
            UpdateHUD();
        }

        // Hold-to-fire and charging weapons fire from their Update.
        _currentWeapon.Update();
    }

    private void UpdateHUD()
    {
        if (_hud)
        {
            _hud.UpdateHealth();
            _hud.UpdateSpecial();
        }
    }

    /// <summary>
    /// Swaps between the default and the special weapon.
    /// </summary>
    public void ToggleWeapon()
    {
        Equip(_currentWeapon == DefaultWeapon ? _specialWeapon : DefaultWeapon);
    }

    public void EquipDefaultWeapon()
    {
        Equip(DefaultWeapon);
    }

    private void Equip(Weapon weapon)
    {
        _currentWeapon.UnEquip();
        _currentWeapon = weapon;
        _currentWeapon.Equip(this);
    }

    /// <summary>
    /// Bonuses go to the default weapon, the one power-ups upgrade.
    /// </summary>
    public void AddWeaponBonus(float velocity, int damage)
    {
        DefaultWeapon.AddBonus(velocity, damage);
    }

    public void GainSpecial(int amount)
    {
        Special = Mathf.Clamp(Special + amount, 0, MaxSpecial);
        SpecialChanged();
    }

    public void ConsumeSpecial(int amount)
    {
        GainSpecial(-amount);
    }

    private void SpecialChanged()
    {
        Raise(PlayerEvents.SPECIAL_UPDATE);
        if (_hud)
        {
            _hud.UpdateSpecial();
        }
    }

    public override void TakeDamage(int Damage, Vector3 direction)
    {
        Raise(PlayerEvents.TOOK_HIT);
        base.TakeDamage(Damage, direction);
    }

    /// <summary>
    /// Any loss of health, a shot's cost included, that reaches zero ends the game once.
    /// </summary>
    public override void ReduceHP(int Damage)
    {
        base.ReduceHP(Damage);
        HealthChanged();
        if (Alive && Health == 0)
        {
            Alive = false;
            Raise(PlayerEvents.GAME_OVER);
        }
    }

    public override void GainHP(int Heal)
    {
        base.GainHP(Heal);
        HealthChanged();
    }

    private void HealthChanged()
    {
        Raise(PlayerEvents.HEALTH_UPDATE);
        if (_hud)
        {
            _hud.UpdateHealth();
        }
    }

    public override void OnWeaponFired(Weapon source)
    {
        Raise(PlayerEvents.WEAPON_FIRED);
    }

    /// <summary>
    /// Starts the player over for a retry: full health, no special, weapons back to their data
    /// with the default one equipped.
    /// </summary>
    public void Reset()
    {
        Alive = true;
        Health = MaxHealth;
        Special = 0;
        DefaultWeapon.Reset();
        _specialWeapon.Reset();
        EquipDefaultWeapon();
        HealthChanged();
        SpecialChanged();
    }

    private void Raise(PlayerEvents eventType)
    {
        if (Events != null)
        {
            Events(this, new PlayerEventArgs(eventType));
        }
    }

    public void Attach(IObserver<PlayerEventArgs> observer)
    {
        Events += observer.HandleEvent;
    }

    public void Detach(IObserver<PlayerEventArgs> observer)
    {
        Events -= observer.HandleEvent;
    }
}

using System.Linq;
using RalraRix.Data;
using UnityEngine;

/// <summary>
/// A factory for making weapon instances from a weapon config
/// </summary>
public static class WeaponFactory
{
    /// <summary>
    /// Create a Weapon instance from a weapon configuration
    /// </summary>
    public static Weapon CreateWeapon(PropertyMap properties)
    {
        // The type name must match one of the cases exactly, including case.
        string weaponType = properties.GetProperty<string>("WeaponType");
        switch (weaponType)
        {
            case "Slimegun":
                return new Slimegun(properties);
            case "Shotgun":
                return new Shotgun(properties);
            case "Minigun":
                return new Minigun(properties);
            case "Thrower":
                return new Thrower(properties);
            case "Melee":
                return new Melee(properties);
            case "AutoGun":
                return new AutoGun(properties);
            case "MegaGun":
                return new MegaGun(properties);
        }
        // Unknown or missing types still produce a working weapon with the given properties, so a
        // config typo shows only as this warning.
        Debug.LogWarning(weaponType + "WeaponType not found defaulting to Slimegun..");
        return new Slimegun(properties);
    }
}

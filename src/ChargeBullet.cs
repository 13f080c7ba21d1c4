using UnityEngine;

/// <summary>
/// The MegaGun's bubble: it sits still while charged, growing in size and in the damage it will
/// deal, up to MaxCharge seconds of charge (three times the size and damage).
/// </summary>
public class ChargeBullet : MutantBullet
{
    public float MaxCharge = 2f;

    private float charge;

    public override void Spawn()
    {
        base.Spawn();
        charge = 0;
    }

    /// <summary>
    /// Adds deltaTime seconds of charge; false once the charge is at its maximum and the step could
    /// not be applied in full.
    /// </summary>
    public bool ApplyCharge(float deltaTime)
    {
        bool whole = charge + deltaTime <= MaxCharge;
        charge = Mathf.Min(charge + deltaTime, MaxCharge);
        transform.localScale = PrefabScale * (1f + charge);
        return whole;
    }

    /// <summary>
    /// Each second of charge adds the weapon's damage once more.
    /// </summary>
    public override void CalculateTrajectory(Vector3 direction, float velocity, int damage)
    {
        base.CalculateTrajectory(direction, velocity, Mathf.RoundToInt(damage * (1f + charge)));
    }
}

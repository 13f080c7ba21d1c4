using System;

/// <summary>
/// Per-enemy callback of an explosion, called for each enemy it hits; the delegate is set in code,
/// not serialized.
/// </summary>
[Serializable]
public class OnHit
{
    public Action<EnemyBehavior> OnHitEvent;
}

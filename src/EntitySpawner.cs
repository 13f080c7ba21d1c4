using UnityEngine;

/// <summary>
/// Thrown by the boss: flies its arc without harming anything and, on reaching the ground (height
/// 0), spawns count enemies of EnemyID where it landed, then despawns.
/// </summary>
public class EntitySpawner : Projectile
{
    public string EnemyID = string.Empty;
    public int count = 1;
    public bool SpawnedIsWorthScore = true;

    public override void Spawn()
    {
        base.Spawn();
        EnemyID = string.Empty;
        count = 1;
        SpawnedIsWorthScore = true;
    }

    protected override void Update()
    {
        if (launched && transform.position.y <= 0f)
        {
            Land();
        }

        base.Update();
    }

    private void Land()
    {
        Vector3 landing = transform.position;
        landing.y = 0f;
        for (int i = 0; i < count; i++)
        {
            EnemyBehavior enemy = SlimeTools.IM.SpawnEnemy(SlimeTools.DataTool["EnemyData", EnemyID], landing);
            if (enemy != null)
            {
                enemy.IsWorthScore = SpawnedIsWorthScore;
            }
        }

        Despawn();
    }

    /// <summary>
    /// Passes through enemies: it deals no damage.
    /// </summary>
    protected override void HitEnemy(EnemyBehavior enemy)
    {
    }
}

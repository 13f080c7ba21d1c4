/// <summary>
/// Per-spawn entry for a wave: enemy id, level, angle, distance and boss flag.
/// </summary>
public struct WaveData
{
    public string EnemyID;
    public int Level;
    public int CustomInt;
    public float SpawnAngle;
    public float Distance;
    public bool isBoss;
}

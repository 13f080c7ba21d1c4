/// <summary>
/// Names four game-level events, such as restart, enemy kill and count updates.
/// </summary>
public enum GameEvents
{
    RESTART, ENEMY_KILL, STAMINA_UPDATE, BLOBCOUNT_UPDATE
}

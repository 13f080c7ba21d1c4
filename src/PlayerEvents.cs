/// <summary>
/// Names player-level events such as taking a hit, firing and game over.
/// </summary>
public enum PlayerEvents
{
    TOOK_HIT, WEAPON_FIRED, HEALTH_UPDATE, SPECIAL_UPDATE, GAME_OVER
}

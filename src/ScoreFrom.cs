/// <summary>
/// Lists sources a score can come from, such as kills and rank-ups.
/// </summary>
public enum ScoreFrom{ EnemyKill, BossKill, RankUp, BonusDrop }

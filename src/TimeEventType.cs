/// <summary>
/// Kinds of time event: real time, ticks, or daily.
/// </summary>
public enum TimeEventType
{
    Real,
    Tick,
    Daily
}

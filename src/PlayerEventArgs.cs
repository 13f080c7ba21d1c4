using System;

/// <summary>
/// An event raised by the player, such as GAME_OVER.
/// </summary>
public class PlayerEventArgs : EventArgs
{
    public PlayerEvents eventType;

    public PlayerEventArgs(PlayerEvents eventType)
    {
        this.eventType = eventType;
    }
}

using System;

/// <summary>
/// A game-wide event, such as BLOBCOUNT_UPDATE from the game manager.
/// </summary>
public class GameEventArgs : EventArgs
{
    public GameEvents eventType;

    public GameEventArgs(GameEvents eventType)
    {
        this.eventType = eventType;
    }
}

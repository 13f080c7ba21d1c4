using UnityEngine;

/// <summary>
/// Project log by channel: each message goes to the Unity console prefixed with "[channel] ".
/// </summary>
public static class Logger
{
    public enum Channel
    {
        Bratenor, Pasi, Dralator, UI
    }

    public static void Log(Channel channel, string message)
    {
        Debug.Log("[" + channel + "] " + message);
    }

    public static void LogWarning(Channel channel, string message)
    {
        Debug.LogWarning("[" + channel + "] " + message);
    }

    public static void LogError(Channel channel, string message)
    {
        Debug.LogError("[" + channel + "] " + message);
    }
}

using System;

/// <summary>
/// An event of a TimeTracker.
/// </summary>
public class TimeEventArgs : EventArgs
{
}

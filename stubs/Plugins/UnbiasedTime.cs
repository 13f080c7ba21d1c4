// Stand-in for the Unbiased Time plugin: the time is read from the machine's clock.
using System;
using UnityEngine;

/// <summary>
/// Current time for timestamps a player could otherwise move by changing the device clock.
/// </summary>
public class UnbiasedTime : MonoBehaviour
{
    public DateTime Now()
    {
        return DateTime.Now;
    }
}

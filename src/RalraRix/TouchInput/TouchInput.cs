/*
 * Value record of one touch's finger, tap count, position, phase, timestamp and active flag.
 */
using UnityEngine;

namespace RalraRix.TouchInput
{
    public struct TouchInput
    {
        public int fingerId;
        public int tapCount;
        public Vector2 position;
        public bool Active;

        public float timestamp;
        public TouchPhase phase;
    }
}

// Plain stand-in for the Unity engine: float maths helpers.
using System;

namespace UnityEngine
{
    /// <summary>Float maths, in radians unless a name says otherwise.</summary>
    public struct Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);
        public const float PI = (float)Math.PI;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Acos(float f) { return (float)Math.Acos(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Log(float f) { return (float)Math.Log(f); }
        public static float Log(float f, float p) { return (float)Math.Log(f, p); }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }

        /// <summary>The nearest int; halves go to the even one.</summary>
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        /// <summary>current moved toward target by at most maxDelta.</summary>
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

        /// <summary>True when a and b are within a millionth of each other (the callers compare values near 1).</summary>
        public static bool Approximately(float a, float b)
        {
            return Math.Abs(a - b) < 1e-6f;
        }

        /// <summary>
        /// Moves current toward target by this frame's share of the gap, so that it covers most of the gap in
        /// about smoothTime seconds and slows as it nears, at most maxSpeed per second and never past target.
        /// currentVelocity is set to the speed of this frame's move, for the caller to keep.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
        {
            float dt = Time.deltaTime;
            if (dt <= 0f)
            {
                return current;
            }
            // A third of smoothTime per e-fold: about 95% of the gap is covered in smoothTime.
            float gap = target - current;
            currentVelocity = Clamp(gap * 3f / smoothTime, -maxSpeed, maxSpeed);
            float step = currentVelocity * dt;
            if (Math.Abs(step) >= Math.Abs(gap))
            {
                currentVelocity = 0f;
                return target;
            }
            return current + step;
        }
    }
}

// Plain stand-in for the Unity engine: the shared random number generator.
namespace UnityEngine
{
    /// <summary>Random numbers from one seeded generator, so runs repeat.</summary>
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random(12345);

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max)
        {
            return min + (float)s_Random.NextDouble() * (max - min);
        }

        /// <summary>An int in [min, max), or min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Random.Next(min, max);
        }
    }
}

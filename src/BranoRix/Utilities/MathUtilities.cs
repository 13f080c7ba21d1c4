using UnityEngine;

namespace BranoRix.Utilities
{
    /// <summary>
    /// Small math helpers.
    /// </summary>
    public static class MathUtilities
    {
        /// <summary>
        /// Distance between a and b on the ground plane, ignoring height.
        /// </summary>
        public static float DistanceXZ(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dz = a.z - b.z;

            return Mathf.Sqrt(dx * dx + dz * dz);
        }

        /// <summary>
        /// Moves current toward target by at most maxStep, without overshooting.
        /// </summary>
        public static float ConstantValueInterpolation(float current, float target, float maxStep)
        {
            return Mathf.MoveTowards(current, target, maxStep);
        }
    }
}

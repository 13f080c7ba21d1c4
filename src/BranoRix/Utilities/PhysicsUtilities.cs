using UnityEngine;

namespace BranoRix.Utilities
{
    /// <summary>
    /// Clamps a Rigidbody's speed to the maximum given with SetData, keeping its direction.
    /// </summary>
    public class LimitVelocityFunctor
    {
        private float _maxVelocity;

        public void SetData(float maxVelocity)
        {
            _maxVelocity = maxVelocity;
        }

        public void Execute(Rigidbody body)
        {
            if (body.velocity.magnitude > _maxVelocity)
            {
                body.velocity = body.velocity.normalized * _maxVelocity;
            }
        }
    }

    /// <summary>
    /// Physics helpers.
    /// </summary>
    public static class PhysicsUtilities
    {
        /// <summary>
        /// Shared velocity limiter; callers set its data right before running it.
        /// </summary>
        public static readonly LimitVelocityFunctor _staticLimitVelocityFunctor = new LimitVelocityFunctor();

        /// <summary>
        /// Runs the functor on the object's Rigidbody; does nothing when it has none.
        /// </summary>
        public static void ExecutePhysicsFunctor(GameObject target, LimitVelocityFunctor functor)
        {
            Rigidbody body = target.GetComponent<Rigidbody>();

            if (null != body)
            {
                functor.Execute(body);
            }
        }

        /// <summary>
        /// Launch velocity, at elevation angle (radians), that carries a body from start to target
        /// under Physics.gravity scaled by gravityScale.
        /// </summary>
        public static Vector3 CalculateBallisticInitialVelocity(float gravityScale, Vector3 start, Vector3 target, float angle)
        {
            Vector3 flat = target - start;
            flat.y = 0.0f;

            float distance = flat.magnitude;
            float height = target.y - start.y;
            float gravity = Mathf.Abs(Physics.gravity.y) * gravityScale;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            // v^2 = g d^2 / (2 cos^2 (d tan - h)), from the flight time d / (v cos).
            float speed = Mathf.Sqrt(gravity * distance * distance / (2.0f * cos * cos * (distance * sin / cos - height)));

            return flat.normalized * speed * cos + Vector3.up * speed * sin;
        }
    }
}

// Plain stand-in for the Unity engine: the rigid body (moved by its velocity each fixed step, no solver).
namespace UnityEngine
{
    /// <summary>How AddForce changes the velocity.</summary>
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    /// <summary>
    /// A body that Physics.Simulate moves by its velocity each fixed step (after adding gravity when
    /// useGravity is set); kinematic bodies are not moved. There is no collision response.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public float mass { get; set; } = 1f;

        /// <summary>Off unless a layout or the code sets it: nothing stops a falling body.</summary>
        public bool useGravity { get; set; }

        public bool isKinematic { get; set; }

        /// <summary>Force and Acceleration act over one fixed step; Impulse and VelocityChange at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    velocity += force * (Time.fixedDeltaTime / mass);
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocity += force * (1f / mass);
                    break;
                default:
                    velocity += force;
                    break;
            }
        }
    }
}

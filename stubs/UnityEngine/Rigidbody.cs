// Plain stand-in for the Unity engine: the rigid body (moved by its velocity each fixed step, no solver).
namespace UnityEngine
{
    /// <summary>How AddForce changes the velocity.</summary>
    public enum ForceMode
    {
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

        /// <summary>Off unless a layout or the code sets it: nothing stops a falling body.</summary>
        public bool useGravity { get; set; }

        public bool isKinematic { get; set; }

        /// <summary>Both modes change the velocity at once; every body has mass 1, so an impulse is a velocity change.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force;
        }
    }
}

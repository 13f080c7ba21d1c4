// Plain stand-in for the Unity engine: the plane.
namespace UnityEngine
{
    /// <summary>A plane through a point with a unit normal.</summary>
    public struct Plane
    {
        Vector3 m_Normal;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
        }

        public Vector3 normal { get { return m_Normal; } }
    }
}

// Plain stand-in for the Unity engine: the axis-aligned box.
using System;

namespace UnityEngine
{
    /// <summary>An axis-aligned box given by its center and size.</summary>
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Size;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Size = size;
        }

        /// <summary>
        /// Read-only in this stub, unlike Unity, where center, extents, size, min and max can all
        /// be set.
        /// </summary>
        public Vector3 center { get { return m_Center; } }

        /// <summary>Half the size.</summary>
        public Vector3 extents { get { return m_Size * 0.5f; } }

        /// <summary>
        /// Internal here, so code outside this assembly can't call min, max, Intersects,
        /// ClosestPoint or IntersectRay, all public in Unity.
        /// </summary>
        internal Vector3 min { get { return m_Center - extents; } }

        internal Vector3 max { get { return m_Center + extents; } }

        internal bool Intersects(Bounds other)
        {
            Vector3 a0 = min, a1 = max, b0 = other.min, b1 = other.max;
            return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
        }

        /// <summary>The point of the box nearest to point.</summary>
        internal Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 a = min, b = max;
            return new Vector3(Mathf.Clamp(point.x, a.x, b.x), Mathf.Clamp(point.y, a.y, b.y), Mathf.Clamp(point.z, a.z, b.z));
        }

        /// <summary>Distance along the ray to where it enters the box (0 when it starts inside), or false.</summary>
        internal bool IntersectRay(Ray ray, out float distance)
        {
            float near = 0f, far = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, a = min, b = max;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? a.x : i == 1 ? a.y : a.z;
                float hi = i == 0 ? b.x : i == 1 ? b.y : b.z;
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t0 = (lo - oi) / di, t1 = (hi - oi) / di;
                if (t0 > t1)
                {
                    float t = t0;
                    t0 = t1;
                    t1 = t;
                }
                near = Math.Max(near, t0);
                far = Math.Min(far, t1);
                if (near > far)
                {
                    return false;
                }
            }
            distance = near;
            return true;
        }
    }
}

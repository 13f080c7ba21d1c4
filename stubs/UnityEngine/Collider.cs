// Plain stand-in for the Unity engine: colliders (world-space boxes for overlap and ray tests).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A collider. Physics tests it by its world-space axis-aligned bounds, taken from the
    /// transform's position, rotation and scale.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>World-space bounds.</summary>
        public Bounds bounds { get { return GetWorldBounds(); } }

        internal virtual Bounds GetWorldBounds()
        {
            return WorldBounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>Casts the ray against this collider alone.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float distance;
            if (!enabled || !bounds.IntersectRay(ray, out distance) || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit(this, ray.origin + ray.direction * distance, distance);
            return true;
        }

        /// <summary>The Rigidbody this collider moves with (its own object's or a parent's), or null.</summary>
        internal Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal bool isLive { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        /// <summary>The world bounds of a local box (center, size) scaled and rotated with the transform.</summary>
        internal Bounds WorldBounds(Vector3 localCenter, Vector3 localSize)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Quaternion rotation = t.rotation;
            Vector3 center = t.position + rotation * new Vector3(localCenter.x * scale.x, localCenter.y * scale.y, localCenter.z * scale.z);
            Vector3 e = new Vector3(Math.Abs(localSize.x * scale.x), Math.Abs(localSize.y * scale.y), Math.Abs(localSize.z * scale.z)) * 0.5f;
            Vector3 ax = rotation * new Vector3(e.x, 0f, 0f), ay = rotation * new Vector3(0f, e.y, 0f), az = rotation * new Vector3(0f, 0f, e.z);
            Vector3 extents = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(center, extents * 2f);
        }
    }

    /// <summary>A box collider: size (1, 1, 1) around center by default.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds GetWorldBounds()
        {
            return WorldBounds(center, size);
        }
    }

    /// <summary>A sphere collider: radius 0.5 around its object's position by default, tested by its bounding box.</summary>
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override Bounds GetWorldBounds()
        {
            return WorldBounds(Vector3.zero, Vector3.one * (radius * 2f));
        }
    }

    /// <summary>A 2D collider; only found and switched on and off.</summary>
    public class Collider2D : Behaviour
    {
    }
}

// Plain stand-in for the Unity engine: physics queries and the fixed-step move (no solver).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>What a ray hit.</summary>
    public struct RaycastHit
    {
        Collider m_Collider;
        Vector3 m_Point;
        float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }

        public Vector3 point { get { return m_Point; } }

        internal float distance { get { return m_Distance; } }
    }

    /// <summary>A point where two colliders touch.</summary>
    public struct ContactPoint
    {
        Vector3 m_Normal;

        internal ContactPoint(Vector3 normal)
        {
            m_Normal = normal;
        }

        /// <summary>Points from the other collider toward the one that receives the message.</summary>
        public Vector3 normal { get { return m_Normal; } }
    }

    /// <summary>What OnCollisionEnter receives: the other collider and how the two met.</summary>
    public class Collision
    {
        internal Collision(Collider other, ContactPoint contact, Vector3 relativeVelocity)
        {
            collider = other;
            contacts = new ContactPoint[] { contact };
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; private set; }

        public ContactPoint[] contacts { get; private set; }

        public Vector3 relativeVelocity { get; private set; }
    }

    /// <summary>
    /// Ray and sphere queries against the world bounds of the enabled colliders on active objects,
    /// and the fixed step that moves bodies and reports new overlaps as OnCollisionEnter.
    /// </summary>
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>Pairs of colliders that overlapped at the last step.</summary>
        static HashSet<Pair> s_Touching = new HashSet<Pair>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The colliders whose bounds come within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Live(layerMask))
            {
                if (Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        /// <summary>Every hit along the ray, nearest first (for the event system's physics raycaster).</summary>
        internal static List<RaycastHit> RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Live(layerMask))
            {
                RaycastHit hit;
                if (c.Raycast(ray, out hit, maxDistance))
                {
                    hits.Add(hit);
                }
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        /// <summary>
        /// One fixed step: moves each non-kinematic Rigidbody by its velocity (gravity added first
        /// when useGravity), then sends OnCollisionEnter to both sides of each pair of colliders,
        /// one with a Rigidbody, that overlap now and did not at the last step.
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.isKinematic)
                {
                    continue;
                }
                if (body.useGravity)
                {
                    body.velocity += gravity * dt;
                }
                body.transform.position += body.velocity * dt;
            }

            List<Collider> colliders = Live(~0);
            Bounds[] bounds = new Bounds[colliders.Count];
            Rigidbody[] bodies = new Rigidbody[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                bounds[i] = colliders[i].bounds;
                bodies[i] = colliders[i].attachedRigidbody;
            }
            HashSet<Pair> touching = new HashSet<Pair>();
            List<int[]> entered = new List<int[]>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((bodies[i] == null && bodies[j] == null) || (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) || !bounds[i].Intersects(bounds[j]))
                    {
                        continue;
                    }
                    Pair pair = new Pair(colliders[i], colliders[j]);
                    touching.Add(pair);
                    if (!s_Touching.Contains(pair))
                    {
                        entered.Add(new[] { i, j });
                    }
                }
            }
            s_Touching = touching;

            foreach (int[] e in entered)
            {
                Send(colliders[e[0]], bodies[e[0]], bounds[e[0]], colliders[e[1]], bodies[e[1]], bounds[e[1]]);
                Send(colliders[e[1]], bodies[e[1]], bounds[e[1]], colliders[e[0]], bodies[e[0]], bounds[e[0]]);
            }
        }

        /// <summary>Tells the receiver's body (or its own object, without one) that it met other.</summary>
        static void Send(Collider self, Rigidbody selfBody, Bounds selfBounds, Collider other, Rigidbody otherBody, Bounds otherBounds)
        {
            // A receiver switched off or destroyed by the pair's earlier message hears nothing.
            if (!self.isLive || other == null)
            {
                return;
            }
            Vector3 normal = (selfBounds.center - otherBounds.center).normalized;
            if (normal.magnitude < 0.5f)
            {
                normal = Vector3.up;
            }
            Vector3 selfVelocity = selfBody != null ? selfBody.velocity : Vector3.zero;
            Vector3 otherVelocity = otherBody != null ? otherBody.velocity : Vector3.zero;
            Collision collision = new Collision(other, new ContactPoint(normal), selfVelocity - otherVelocity);
            GameObject receiver = selfBody != null ? selfBody.gameObject : self.gameObject;
            receiver.SendMessage("OnCollisionEnter", collision);
        }

        /// <summary>Enabled colliders on active objects whose layer is in the mask.</summary>
        static List<Collider> Live(int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.isLive && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        /// <summary>An unordered pair of colliders, compared by reference.</summary>
        struct Pair : System.IEquatable<Pair>
        {
            readonly Collider m_A;
            readonly Collider m_B;

            public Pair(Collider a, Collider b)
            {
                m_A = a;
                m_B = b;
            }

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(m_A, other.m_A) && ReferenceEquals(m_B, other.m_B)) || (ReferenceEquals(m_A, other.m_B) && ReferenceEquals(m_B, other.m_A));
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(m_A) ^ RuntimeHelpers.GetHashCode(m_B);
            }
        }
    }
}

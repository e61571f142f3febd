// Stand-in for the Unity engine's physics, kept plain: each fixed step moves non-kinematic bodies by their
// velocity, then sends OnTriggerEnter/OnTriggerExit and OnCollisionEnter for colliders whose bounds overlap.
// Bodies do not push each other and there is no gravity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126 }

    /// <summary>
    /// Only a data holder. There is no mass, drag, angularVelocity or force API as in Unity, and
    /// the rotation constraints have no effect because nothing turns bodies.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>World centre and half extents of the box around this collider.</summary>
        internal abstract void Bounds(out Vector3 worldCenter, out Vector3 extents, out float radius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override void Bounds(out Vector3 c, out Vector3 e, out float radius)
        {
            c = transform.TransformPoint(center);
            Vector3 h = Vector3.Scale(transform.lossyScale, size) / 2f;
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
            // Widens a rotated box to the axis-aligned box around it, so rotated boxes overlap
            // sooner than in Unity, which tests the oriented shapes.
            e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            radius = -1f;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override void Bounds(out Vector3 c, out Vector3 e, out float r)
        {
            c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            e = new Vector3(r, r, r);
        }
    }

    /// <summary>
    /// Only the other collider and object are filled. Unity's Collision also gives contacts,
    /// relativeVelocity, impulse, rigidbody and transform.
    /// </summary>
    public class Collision
    {
        public Collider collider;
        public GameObject gameObject;
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void Step(float dt)
        {
            var colliders = new List<Collider>();
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (c is Rigidbody rb && !rb.isKinematic)
                    {
                        Vector3 v = rb.velocity * dt;
                        if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                        if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                        if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                        rb.transform.position += v;
                    }
                    if (c is Collider col && col.enabled) colliders.Add(col);
                }
            }

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // A message earlier in this step may have turned a collider off.
                    if (!a.enabled || !b.enabled || !a || !b) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || !Overlap(a, b)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic)) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    if (trigger)
                    {
                        Notify(a, "OnTriggerEnter", b);
                        Notify(b, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Notify(a, "OnCollisionEnter", new Collision { collider = b, gameObject = rb != null ? rb.gameObject : b.gameObject });
                        Notify(b, "OnCollisionEnter", new Collision { collider = a, gameObject = ra != null ? ra.gameObject : a.gameObject });
                    }
                }
            foreach (var pair in contacts)
            {
                // Only a pair whose colliders are both still there and enabled reports leaving.
                if (now.Contains(pair) || !pair.Item1 || !pair.Item2 || !pair.Item1.enabled || !pair.Item2.enabled) continue;
                if (!pair.Item1.gameObject.activeInHierarchy || !pair.Item2.gameObject.activeInHierarchy) continue;
                if (pair.Item1.isTrigger || pair.Item2.isTrigger)
                {
                    Notify(pair.Item1, "OnTriggerExit", pair.Item2);
                    Notify(pair.Item2, "OnTriggerExit", pair.Item1);
                }
            }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static bool Overlap(Collider a, Collider b)
        {
            a.Bounds(out var ca, out var ea, out var ra);
            b.Bounds(out var cb, out var eb, out var rb);
            if (ra >= 0 && rb >= 0) return Vector3.Distance(ca, cb) <= ra + rb;
            if (ra >= 0 || rb >= 0)
            {
                // Sphere against box: the box's closest point to the sphere's centre.
                Vector3 sc = ra >= 0 ? ca : cb, bc = ra >= 0 ? cb : ca, be = ra >= 0 ? eb : ea;
                var p = new Vector3(Mathf.Clamp(sc.x, bc.x - be.x, bc.x + be.x), Mathf.Clamp(sc.y, bc.y - be.y, bc.y + be.y),
                    Mathf.Clamp(sc.z, bc.z - be.z, bc.z + be.z));
                return Vector3.Distance(p, sc) <= Mathf.Max(ra, rb);
            }
            return Mathf.Abs(ca.x - cb.x) <= ea.x + eb.x && Mathf.Abs(ca.y - cb.y) <= ea.y + eb.y && Mathf.Abs(ca.z - cb.z) <= ea.z + eb.z;
        }

        /// <summary>The collider's own object hears the message, and so does its body's object.</summary>
        static void Notify(Collider self, string message, object other)
        {
            var body = self.attachedRigidbody;
            self.gameObject.SendMessage(message, other);
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, other);
        }
    }
}

// Stand-in for Unity's 2D physics, just enough for the game: Rigidbody2D bodies under gravity with
// AddForce (ForceMode2D.Force over one 0.02 s step) and AddTorque, and trigger overlaps between
// circle and box Collider2Ds sent as OnTriggerEnter2D. No solid collisions. Cloth and SphereCollider
// are kept as data (the net is drawn by Unity's cloth, which is not simulated here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool isKinematic;
        [NonSerialized] public Vector2 velocity;
        [NonSerialized] public float angularVelocity;

        public void AddForce(Vector2 force) { velocity += force * (Physics2D.Step_ / mass); }
        public void AddTorque(float torque) { angularVelocity += torque * Physics2D.Step_ / mass; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
        internal Vector2 Center { get { var s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); } }
        internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfSize { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float Radius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public class SphereCollider : Behaviour
    {
        public float radius = 0.5f;
    }

    public struct ClothSphereColliderPair
    {
        public SphereCollider first;
        public SphereCollider second;
        public ClothSphereColliderPair(SphereCollider a) { first = a; second = null; }
    }

    public class Cloth : Behaviour
    {
        [NonSerialized] public ClothSphereColliderPair[] sphereColliders = new ClothSphereColliderPair[0];
    }

    public static class Physics2D
    {
        internal const float Step_ = 0.02f;
        const int SubSteps = 10;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> sContacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step(float dt)
        {
            var bodies = Host.Active<Rigidbody2D>().ToList();
            if (bodies.Count == 0) { sContacts.Clear(); return; }
            float h = dt / SubSteps;
            for (int i = 0; i < SubSteps; i++)
            {
                foreach (var b in bodies)
                {
                    if (b.destroyed || !b.gameObject.activeInHierarchy || b.isKinematic) continue;
                    var g = gravity * b.gravityScale;
                    var p = b.transform.position;
                    b.transform.position = new Vector3(p.x + b.velocity.x * h + 0.5f * g.x * h * h, p.y + b.velocity.y * h + 0.5f * g.y * h * h, p.z);
                    b.velocity += g * h;
                }
                Triggers(bodies);
            }
        }

        static void Triggers(List<Rigidbody2D> bodies)
        {
            var colliders = Host.Active<Collider2D>().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var b in bodies)
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
                foreach (var mine in b.gameObject.GetComponents<Collider2D>())
                {
                    if (!mine.enabled) continue;
                    foreach (var other in colliders)
                    {
                        if (other.gameObject == b.gameObject || !other.enabled || !(mine.isTrigger || other.isTrigger)) continue;
                        var key = mine.GetHashCode() < other.GetHashCode() ? (mine, other) : (other, mine);
                        if (now.Contains(key) || !Overlap(mine, other)) continue;
                        now.Add(key);
                        if (sContacts.Contains(key)) continue;
                        Host.SendMessage(mine.gameObject, "OnTriggerEnter2D", other);
                        Host.SendMessage(other.gameObject, "OnTriggerEnter2D", mine);
                    }
                }
            }
            sContacts = now;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
                return (ca.Center - cb.Center).magnitude <= ca.Radius + cb.Radius;
            if (a is CircleCollider2D c) return CircleBox(c, b);
            if (b is CircleCollider2D c2) return CircleBox(c2, a);
            var d = a.Center - b.Center;
            return Math.Abs(d.x) <= a.HalfSize.x + b.HalfSize.x && Math.Abs(d.y) <= a.HalfSize.y + b.HalfSize.y;
        }

        static bool CircleBox(CircleCollider2D c, Collider2D box)
        {
            var p = c.Center;
            var m = box.Center;
            var half = box.HalfSize;
            var nearest = new Vector2(Mathf.Clamp(p.x, m.x - half.x, m.x + half.x), Mathf.Clamp(p.y, m.y - half.y, m.y + half.y));
            return (p - nearest).magnitude <= c.Radius;
        }
    }
}

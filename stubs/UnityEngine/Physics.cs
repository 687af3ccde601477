// Stand-in for Unity's 2D physics, just enough for the game: Rigidbody2D bodies under gravity with
// AddForce (ForceMode2D.Force over one 0.02 s step) and AddTorque, and trigger overlaps between
// circle and box Collider2Ds (their bounding boxes, swept over each step) sent as OnTriggerEnter2D.
// Fixed steps of 0.02 s as Unity's FixedUpdate. No solid collisions. Cloth and SphereCollider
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

        public void AddForce(Vector2 force) { velocity += force * (Physics2D.FixedStep / mass); }
        public void AddTorque(float torque) { angularVelocity += torque * Physics2D.FixedStep / mass; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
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
        /// <summary>The fixed step (Time.fixedDeltaTime); AddForce acts over one step.</summary>
        internal const float FixedStep = 0.02f;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static float sAccumulated;
        static HashSet<(Collider2D, Collider2D)> sContacts = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Runs the fixed steps that fall in dt of scaled time (semi-implicit Euler, as Unity).</summary>
        internal static void Step(float dt, List<Rigidbody2D> allBodies, List<Collider2D> colliders)
        {
            for (sAccumulated += dt; sAccumulated >= FixedStep; sAccumulated -= FixedStep)
            {
                var bodies = allBodies.Where(b => !b.isKinematic && !b.destroyed && b.gameObject.activeInHierarchy).ToList();
                var moves = new Dictionary<GameObject, Vector2>();
                foreach (var b in bodies)
                {
                    b.velocity += gravity * (b.gravityScale * FixedStep);
                    var p = b.transform.position;
                    moves[b.gameObject] = p;
                    b.transform.position = new Vector3(p.x + b.velocity.x * FixedStep, p.y + b.velocity.y * FixedStep, p.z);
                }
                Triggers(bodies, colliders.Where(c => !c.destroyed && c.isActiveAndEnabled).ToList(), moves);
            }
        }

        static void Triggers(List<Rigidbody2D> bodies, List<Collider2D> colliders, Dictionary<GameObject, Vector2> moves)
        {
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
                        if (now.Contains(key) || !Overlap(mine, other, moves[b.gameObject] - (Vector2)b.transform.position)) continue;
                        now.Add(key);
                        if (sContacts.Contains(key)) continue;
                        Host.SendMessage(mine.gameObject, "OnTriggerEnter2D", other);
                        Host.SendMessage(other.gameObject, "OnTriggerEnter2D", mine);
                    }
                }
            }
            sContacts = now;
        }

        /// <summary>Whether a, swept back by 'back' to where it was a step ago, touches b (continuous detection).</summary>
        static bool Overlap(Collider2D a, Collider2D b, Vector2 back)
        {
            var ra = a is CircleCollider2D ca ? new Vector2(ca.Radius, ca.Radius) : a.HalfSize;
            var rb = b is CircleCollider2D cb ? new Vector2(cb.Radius, cb.Radius) : b.HalfSize;
            var half = ra + rb;
            var from = a.Center + back - b.Center;
            var to = a.Center - b.Center;
            float t0 = 0, t1 = 1;
            return Slab(from.x, to.x, half.x, ref t0, ref t1) && Slab(from.y, to.y, half.y, ref t0, ref t1);
        }

        static bool Slab(float from, float to, float half, ref float t0, ref float t1)
        {
            float d = to - from;
            if (Math.Abs(d) < 1e-9f) return Math.Abs(from) <= half;
            float a = (-half - from) / d, b = (half - from) / d;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }
    }
}

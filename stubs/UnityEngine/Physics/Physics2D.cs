// Stand-in for UnityEngine.Physics2D, RaycastHit2D, Collision2D and ContactPoint2D: one step of 2D simulation per fixed
// step (bodies move, solid contacts push out and stop the bodies, triggers and collisions give their messages) and rays
// against the 2D colliders (plain stand-in of the Unity engine, written from the game's callers).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        /// <summary>Points from the other collider towards the one receiving the message.</summary>
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal ContactPoint2D[] m_Contacts;

        /// <summary>The collider that was hit (the other one).</summary>
        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public Transform transform
        {
            get
            {
                Rigidbody2D body = m_Collider.attachedRigidbody;
                return body != null ? body.transform : m_Collider.transform;
            }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public ContactPoint2D[] contacts
        {
            get { return m_Contacts; }
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public Collider2D collider;

        public Transform transform
        {
            get
            {
                if (collider == null)
                    return null;
                Rigidbody2D body = collider.attachedRigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        // Shapes closer than this are in contact; slower approaches than this do not bounce (Unity's defaults).
        const float ContactOffset = 0.01f;
        const float VelocityThreshold = 1f;
        const int Iterations = 4;

        class Contact
        {
            public Collider2D a;
            public Collider2D b;
            public Vector2 normal;
            public Vector2 point;
        }

        static Dictionary<long, Contact> s_Touching = new Dictionary<long, Contact>();
        static Dictionary<long, Contact> s_Triggering = new Dictionary<long, Contact>();

        // ---- rays ----

        /// <summary>The nearest collider on the ray within distance (rays starting inside a collider meet it at once).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        /// <summary>Every collider on the ray within distance, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero)
                return hits.ToArray();
            foreach (Collider2D c in PhysicsWorld.s_Colliders2D.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Shape2D shape = Shape2D.Of(c);
                float t;
                Vector2 normal;
                if (shape.Empty || !shape.Raycast(origin, dir, distance, out t, out normal))
                    continue;
                hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + dir * t, normal = normal });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // ---- the step ----

        // The same key whichever side comes first.
        static long Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        static bool IsDynamic(Shape2D s)
        {
            return s.body != null && s.body.Dynamic;
        }

        static float InverseMass(Shape2D s)
        {
            return s.body == null ? 0f : s.body.InverseMass;
        }

        static Vector2 Velocity(Shape2D s)
        {
            return s.body == null ? Vector2.zero : s.body.velocity;
        }

        internal static void Step(float dt)
        {
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (Rigidbody2D body in PhysicsWorld.s_Bodies2D)
            {
                if (PhysicsWorld.Live(body))
                    bodies.Add(body);
            }
            foreach (Rigidbody2D body in bodies)
                body.Integrate(dt);

            List<Shape2D> shapes = new List<Shape2D>();
            foreach (Collider2D c in PhysicsWorld.s_Colliders2D)
            {
                if (!c.Live)
                    continue;
                Shape2D shape = Shape2D.Of(c);
                if (!shape.Empty)
                    shapes.Add(shape);
            }
            Dictionary<Rigidbody2D, List<Shape2D>> shapesOf = new Dictionary<Rigidbody2D, List<Shape2D>>();
            foreach (Shape2D s in shapes)
            {
                if (s.body == null)
                    continue;
                if (!shapesOf.ContainsKey(s.body))
                    shapesOf[s.body] = new List<Shape2D>();
                shapesOf[s.body].Add(s);
            }

            // The pairs that can meet: at least one side has a body, the two sides are not the same body.
            List<KeyValuePair<Shape2D, Shape2D>> pairs = new List<KeyValuePair<Shape2D, Shape2D>>();
            for (int i = 0; i < shapes.Count; i++)
            {
                Shape2D a = shapes[i];
                if (a.body == null)
                    continue;
                for (int j = 0; j < shapes.Count; j++)
                {
                    Shape2D b = shapes[j];
                    if (j == i || (b.body != null && j < i) || b.body == a.body)
                        continue;
                    pairs.Add(new KeyValuePair<Shape2D, Shape2D>(a, b));
                }
            }

            // Solid contacts, the deepest first: a body sliding over the joint of two pieces is lifted by the piece it
            // lies on before the next piece's end could stop it. A few rounds settle bodies touching several pieces.
            Dictionary<long, Contact> touching = new Dictionary<long, Contact>();
            for (int iteration = 0; iteration < Iterations; iteration++)
            {
                List<KeyValuePair<float, KeyValuePair<Shape2D, Shape2D>>> found = new List<KeyValuePair<float, KeyValuePair<Shape2D, Shape2D>>>();
                foreach (KeyValuePair<Shape2D, Shape2D> pair in pairs)
                {
                    Shape2D a = pair.Key, b = pair.Value;
                    if (a.collider.isTrigger || b.collider.isTrigger || (!IsDynamic(a) && !IsDynamic(b)) || !a.Near(b, ContactOffset))
                        continue;
                    Vector2 normal, point;
                    float depth;
                    if (Shape2D.Collide(a, b, ContactOffset, out normal, out depth, out point))
                        found.Add(new KeyValuePair<float, KeyValuePair<Shape2D, Shape2D>>(depth, pair));
                }
                if (found.Count == 0)
                    break;
                found.Sort((x, y) => y.Key.CompareTo(x.Key));
                foreach (KeyValuePair<float, KeyValuePair<Shape2D, Shape2D>> entry in found)
                {
                    Shape2D a = entry.Value.Key, b = entry.Value.Value;
                    Vector2 normal, point;
                    float depth;
                    if (!Shape2D.Collide(a, b, ContactOffset, out normal, out depth, out point))
                        continue;
                    touching[Key(a.collider, b.collider)] = new Contact { a = a.collider, b = b.collider, normal = normal, point = point };
                    Resolve(a, b, normal, depth, shapesOf);
                }
            }
            foreach (Rigidbody2D body in bodies)
            {
                if (body.Dynamic && shapesOf.ContainsKey(body))
                    body.WritePosition();
            }

            Dictionary<long, Contact> triggering = new Dictionary<long, Contact>();
            foreach (KeyValuePair<Shape2D, Shape2D> pair in pairs)
            {
                Shape2D a = pair.Key, b = pair.Value;
                if (!a.collider.isTrigger && !b.collider.isTrigger)
                    continue;
                Vector2 normal, point;
                float depth;
                if (a.Near(b, 0f) && Shape2D.Collide(a, b, 0f, out normal, out depth, out point))
                    triggering[Key(a.collider, b.collider)] = new Contact { a = a.collider, b = b.collider, normal = normal, point = point };
            }

            Dictionary<long, Contact> touchedBefore = s_Touching, triggeredBefore = s_Triggering;
            s_Touching = touching;
            s_Triggering = triggering;
            foreach (KeyValuePair<long, Contact> entry in triggering)
                TellTrigger(entry.Value, triggeredBefore.ContainsKey(entry.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (KeyValuePair<long, Contact> entry in triggeredBefore)
            {
                if (!triggering.ContainsKey(entry.Key))
                    TellTrigger(entry.Value, "OnTriggerExit2D");
            }
            foreach (KeyValuePair<long, Contact> entry in touching)
                TellCollision(entry.Value, touchedBefore.ContainsKey(entry.Key) ? "OnCollisionStay2D" : "OnCollisionEnter2D");
            foreach (KeyValuePair<long, Contact> entry in touchedBefore)
            {
                if (!touching.ContainsKey(entry.Key))
                    TellCollision(entry.Value, "OnCollisionExit2D");
            }
        }

        // Pushes overlapping bodies apart along the normal (by their inverse masses) and takes away the velocity that
        // closes the contact, with bounciness (the larger of the two materials) and friction (from the materials; none without).
        static void Resolve(Shape2D a, Shape2D b, Vector2 normal, float depth, Dictionary<Rigidbody2D, List<Shape2D>> shapesOf)
        {
            float ia = InverseMass(a), ib = InverseMass(b);
            float total = ia + ib;
            if (total <= 0f)
                return;
            // Shapes only near each other (within the contact offset) are touching, but nothing pushes them.
            if (depth <= 0f)
                return;
            Move(a.body, normal * (depth * ia / total), shapesOf);
            Move(b.body, -normal * (depth * ib / total), shapesOf);
            Vector2 relative = Velocity(a) - Velocity(b);
            float vn = Vector2.Dot(relative, normal);
            if (vn >= 0f)
                return;
            PhysicsMaterial2D ma = a.collider.sharedMaterial, mb = b.collider.sharedMaterial;
            float bounce = Mathf.Max(ma == null ? 0f : ma.bounciness, mb == null ? 0f : mb.bounciness);
            if (-vn < VelocityThreshold)
                bounce = 0f;
            // The impulse changes only linear velocity: angularVelocity is never touched, so a
            // body hit off its centre does not start to spin, unlike Unity, which applies contact
            // impulses at the contact point.
            float j = -(1f + bounce) * vn / total;
            Vector2 impulse = normal * j;
            Vector2 tangent = relative - normal * vn;
            // With no material on either collider this gives no friction, and a single material
            // gives its own friction alone, unlike Unity, which uses a default material, one that
            // has friction, for a collider that has none.
            float friction = ma != null && mb != null ? Mathf.Sqrt(ma.friction * mb.friction) : ma != null ? ma.friction : mb != null ? mb.friction : 0f;
            float slide = tangent.magnitude;
            if (friction > 0f && slide > 1e-9f)
            {
                float jt = Mathf.Min(slide / total, friction * j);
                impulse -= tangent / slide * jt;
            }
            if (a.body != null && ia > 0f)
                a.body.velocity += impulse * ia;
            if (b.body != null && ib > 0f)
                b.body.velocity -= impulse * ib;
        }

        static void Move(Rigidbody2D body, Vector2 d, Dictionary<Rigidbody2D, List<Shape2D>> shapesOf)
        {
            if (body == null || d == Vector2.zero)
                return;
            body.m_Position += d;
            List<Shape2D> moved;
            if (shapesOf.TryGetValue(body, out moved))
            {
                foreach (Shape2D s in moved)
                    s.Translate(d);
            }
        }

        static GameObject BodyObject(Collider2D c)
        {
            Rigidbody2D body = c.attachedRigidbody;
            return body == null ? null : body.gameObject;
        }

        static void TellTrigger(Contact contact, string message)
        {
            if (!contact.a.m_Destroyed)
                PhysicsWorld.Send(contact.a.gameObject, BodyObject(contact.a), message, contact.b);
            if (!contact.b.m_Destroyed)
                PhysicsWorld.Send(contact.b.gameObject, BodyObject(contact.b), message, contact.a);
        }

        static void TellCollision(Contact contact, string message)
        {
            if (!contact.a.m_Destroyed)
            {
                // Each message carries exactly one contact point, the one Collide found, unlike
                // Unity, which can report two points for one contact, such as a box lying flat on
                // a surface.
                Collision2D toA = new Collision2D
                {
                    m_Collider = contact.b,
                    m_Contacts = new[] { new ContactPoint2D { point = contact.point, normal = contact.normal } }
                };
                PhysicsWorld.Send(contact.a.gameObject, BodyObject(contact.a), message, toA);
            }
            if (!contact.b.m_Destroyed)
            {
                Collision2D toB = new Collision2D
                {
                    m_Collider = contact.a,
                    m_Contacts = new[] { new ContactPoint2D { point = contact.point, normal = -contact.normal } }
                };
                PhysicsWorld.Send(contact.b.gameObject, BodyObject(contact.b), message, toB);
            }
        }

        internal static void Forget()
        {
            s_Touching.Clear();
            s_Triggering.Clear();
        }
    }
}

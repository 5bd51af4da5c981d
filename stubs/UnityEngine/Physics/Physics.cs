// Stand-in for UnityEngine.Physics and RaycastHit: rays and trigger overlaps against the bounds of the 3D colliders
// (plain stand-in of the Unity engine, written from the game's callers).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get
            {
                if (collider == null)
                    return null;
                Rigidbody body = collider.attachedRigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        // The pairs of colliders whose bounds overlapped at the last step, one of them a trigger.
        static Dictionary<long, KeyValuePair<Collider, Collider>> s_Overlaps = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        /// <summary>The nearest collider whose bounds the ray enters within maxDistance, on a layer in layerMask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in PhysicsWorld.s_Colliders.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                // Each collider is tested as its world-space axis-aligned bounds, so hits,
                // distances and normals on a rotated box or a mesh follow that box, unlike Unity,
                // which tests the collider's own shape.
                Bounds b = c.bounds;
                float distance;
                // A ray that starts inside a collider does not hit it, as in Unity.
                if (!b.IntersectRay(ray, out distance) || distance < 0f || distance > maxDistance)
                    continue;
                if (found && distance >= hitInfo.distance)
                    continue;
                found = true;
                hitInfo.collider = c;
                hitInfo.distance = distance;
                hitInfo.point = ray.GetPoint(distance);
                hitInfo.normal = EntryNormal(b, ray);
            }
            return found;
        }

        // The face of the box through which the ray enters: the axis whose entry is the latest.
        static Vector3 EntryNormal(Bounds b, Ray ray)
        {
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            int axis = 0;
            float latest = float.NegativeInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                    continue;
                float t = ((d[i] > 0f ? min[i] : max[i]) - o[i]) / d[i];
                if (t > latest)
                {
                    latest = t;
                    axis = i;
                }
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return normal;
        }

        static long Key(Collider a, Collider b)
        {
            return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        // One step: OnTriggerEnter when the bounds of two colliders, one a trigger, start overlapping; OnTriggerExit when they stop.
        internal static void Step()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in PhysicsWorld.s_Colliders)
            {
                if (c.Live)
                    live.Add(c);
            }
            List<KeyValuePair<Collider, Bounds>> boxes = new List<KeyValuePair<Collider, Bounds>>();
            foreach (Collider c in live)
                boxes.Add(new KeyValuePair<Collider, Bounds>(c, c.bounds));
            boxes.Sort((p, q) => p.Value.min.x.CompareTo(q.Value.min.x));

            Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < boxes.Count; i++)
            {
                Collider a = boxes[i].Key;
                Bounds ba = boxes[i].Value;
                float maxX = ba.max.x;
                for (int j = i + 1; j < boxes.Count && boxes[j].Value.min.x < maxX; j++)
                {
                    Collider b = boxes[j].Key;
                    // Pairs are reported here even when neither collider has a Rigidbody, unlike
                    // Unity, which sends trigger messages only when at least one of the two
                    // colliders has a Rigidbody attached.
                    if (!a.isTrigger && !b.isTrigger)
                        continue;
                    if (a.gameObject == b.gameObject)
                        continue;
                    Rigidbody ra = a.attachedRigidbody;
                    if (ra != null && ra == b.attachedRigidbody)
                        continue;
                    if (!Overlap(ba, boxes[j].Value))
                        continue;
                    Collider first = a.GetInstanceID() < b.GetInstanceID() ? a : b;
                    Collider second = first == a ? b : a;
                    now[Key(first, second)] = new KeyValuePair<Collider, Collider>(first, second);
                }
            }

            Dictionary<long, KeyValuePair<Collider, Collider>> before = s_Overlaps;
            s_Overlaps = now;
            // Only OnTriggerEnter and OnTriggerExit are sent, unlike Unity, which also sends
            // OnTriggerStay on each step while a pair keeps overlapping.
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in now)
            {
                if (!before.ContainsKey(pair.Key))
                    Tell(pair.Value.Key, pair.Value.Value, "OnTriggerEnter");
            }
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in before)
            {
                if (!now.ContainsKey(pair.Key))
                    Tell(pair.Value.Key, pair.Value.Value, "OnTriggerExit");
            }
        }

        static void Tell(Collider a, Collider b, string message)
        {
            if (!a.m_Destroyed)
                PhysicsWorld.Send(a.gameObject, Body(a), message, b);
            if (!b.m_Destroyed)
                PhysicsWorld.Send(b.gameObject, Body(b), message, a);
        }

        static GameObject Body(Collider c)
        {
            Rigidbody body = c.attachedRigidbody;
            return body == null ? null : body.gameObject;
        }

        internal static void Forget()
        {
            s_Overlaps.Clear();
        }
    }
}

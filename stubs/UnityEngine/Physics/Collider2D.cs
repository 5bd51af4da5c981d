// Stand-in for UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D, PolygonCollider2D, EdgeCollider2D and
// PhysicsMaterial2D: each collider gives its world-space shape through its transform (plain stand-in of the Unity engine,
// written from the game's callers).
using System.Collections.Generic;

namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
        public float bounciness;

        public PhysicsMaterial2D()
        {
        }

        public PhysicsMaterial2D(string name)
        {
            this.name = name;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset = Vector2.zero;
        public PhysicsMaterial2D sharedMaterial;

        public Collider2D()
        {
            PhysicsWorld.Add(this);
        }

        public Rigidbody2D attachedRigidbody
        {
            get { return m_GameObject == null ? null : m_GameObject.GetComponentInParent<Rigidbody2D>(); }
        }

        internal bool Live
        {
            get { return enabled && PhysicsWorld.Live(this); }
        }

        /// <summary>Fills the shape with this collider's outline in world space.</summary>
        internal virtual void Build(Shape2D shape)
        {
        }

        // Local points (offset added) through the transform, in the plane.
        internal Vector2[] World(IList<Vector2> local)
        {
            Vector2[] world = new Vector2[local.Count];
            for (int i = 0; i < local.Count; i++)
                world[i] = transform.TransformPoint(local[i] + offset);
            return world;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void Build(Shape2D shape)
        {
            float hx = size.x * 0.5f, hy = size.y * 0.5f;
            shape.AddPolygon(World(new[] { new Vector2(-hx, -hy), new Vector2(hx, -hy), new Vector2(hx, hy), new Vector2(-hx, hy) }));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override void Build(Shape2D shape)
        {
            Vector3 scale = transform.lossyScale;
            shape.SetCircle(transform.TransformPoint(offset), radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y)));
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        /// <summary>The outline; when none is given, the stand-in uses the object's rect (art is not there to trace).</summary>
        public Vector2[] points;

        internal override void Build(Shape2D shape)
        {
            Vector2[] outline = points;
            if (outline == null)
            {
                Rect r = ((RectTransform)transform).rect;
                outline = new[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMax, r.yMin), new Vector2(r.xMax, r.yMax), new Vector2(r.xMin, r.yMax) };
            }
            // As in Unity, a path of fewer than three points makes no shape.
            if (outline.Length >= 3)
                shape.AddPolygon(World(outline));
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        internal override void Build(Shape2D shape)
        {
            if (points == null)
                return;
            Vector2[] world = World(points);
            for (int i = 0; i + 1 < world.Length; i++)
                shape.AddSegment(world[i], world[i + 1]);
        }
    }
}

// Stand-in for UnityEngine.Collider, BoxCollider, MeshCollider and Rigidbody: 3D colliders are their
// world-space bounds (plain stand-in of the Unity engine, written from the game's callers).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Collider()
        {
            PhysicsWorld.Add(this);
        }

        /// <summary>The world-space box around the collider: its local box's corners through the transform.</summary>
        public Bounds bounds
        {
            get
            {
                // The box is worked out even for a disabled collider, where Unity gives an empty
                // box.
                return transform.TransformBounds(LocalBounds());
            }
        }

        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.one);
        }

        public Rigidbody attachedRigidbody
        {
            get { return m_GameObject == null ? null : m_GameObject.GetComponentInParent<Rigidbody>(); }
        }

        internal bool Live
        {
            get { return enabled && PhysicsWorld.Live(this); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        // The box around the mesh's vertices (Mesh keeps it); a unit box when there is no mesh.
        internal override Bounds LocalBounds()
        {
            if (sharedMesh == null || sharedMesh.vertexCount == 0)
                return base.LocalBounds();
            return sharedMesh.bounds;
        }
    }

    /// <summary>A 3D body: nothing in the game moves by 3D physics, so it only gathers its colliders' trigger messages.</summary>
    public class Rigidbody : Component
    {
    }
}

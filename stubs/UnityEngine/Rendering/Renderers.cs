// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer, LineRenderer, MeshFilter and TextMesh: data holders
// that keep what the code sets and reads; nothing is drawn. Part of the plain stand-in of the Unity engine, written from the game's callers.
namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_Enabled = true;
        int m_SortingOrder;
        Material m_Material;
        // Set once this renderer has a material of its own (Unity copies the shared one on the first read of .material).
        [System.NonSerialized]
        bool m_OwnMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>This renderer's own material: the one assigned is copied on the first read, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (m_Material != null && !m_OwnMaterial)
                {
                    Material shared = m_Material;
                    m_Material = new Material(shared);
                    m_Material.name = shared.name + " (Instance)";
                    m_OwnMaterial = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_OwnMaterial = false;
            }
        }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                m_OwnMaterial = false;
            }
        }

        /// <summary>The world-space box around what this renderer shows.</summary>
        public Bounds bounds
        {
            get
            {
                return transform.TransformBounds(LocalBounds());
            }
        }

        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMesh == null)
                return base.LocalBounds();
            return filter.sharedMesh.bounds;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override Bounds LocalBounds()
        {
            return sprite == null ? base.LocalBounds() : sprite.bounds;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        public float startWidth = 1f;
        public float endWidth = 1f;

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index " + index + " out of bounds (" + m_Positions.Length + " positions)");
                return;
            }
            m_Positions[index] = position;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        // Set once this filter has a mesh of its own (Unity copies the shared one on the first read of .mesh).
        [System.NonSerialized]
        bool m_OwnMesh;

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    m_OwnMesh = true;
                }
                else if (!m_OwnMesh)
                {
                    Mesh shared = m_Mesh;
                    m_Mesh = (Mesh)Object.Instantiate(shared);
                    m_Mesh.name = shared.name + " Instance";
                    m_OwnMesh = true;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_OwnMesh = true;
            }
        }

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_OwnMesh = false;
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }
}

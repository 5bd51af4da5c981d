// Stand-in for UnityEngine.Material and Shader: materials keep their shader and the main texture's tiling and offset;
// nothing is drawn. Part of the plain stand-in of the Unity engine, written from the game's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        public Shader()
        {
        }

        /// <summary>The shader of that name (one instance per name).</summary>
        public static Shader Find(string name)
        {
            if (!s_Found.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Found[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

        // A blank material (Resources.Load and layouts make these).
        public Material() : this(Shader.Find("Standard"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            CopyFrom(source);
            name = source.name;
        }

        void CopyFrom(Material source)
        {
            shader = source.shader;
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
        }

        // The main texture's tiling and offset, kept as Unity does in the vector "_MainTex_ST" (scale x, y, offset x, y).
        Vector4 MainTextureST
        {
            get { return m_Vectors.TryGetValue("_MainTex_ST", out Vector4 st) ? st : new Vector4(1f, 1f, 0f, 0f); }
            set { m_Vectors["_MainTex_ST"] = value; }
        }

        public Vector2 mainTextureScale
        {
            get
            {
                Vector4 st = MainTextureST;
                return new Vector2(st.x, st.y);
            }
            set
            {
                Vector4 st = MainTextureST;
                MainTextureST = new Vector4(value.x, value.y, st.z, st.w);
            }
        }

        public Vector2 mainTextureOffset
        {
            get
            {
                Vector4 st = MainTextureST;
                return new Vector2(st.z, st.w);
            }
            set
            {
                Vector4 st = MainTextureST;
                MainTextureST = new Vector4(st.x, st.y, value.x, value.y);
            }
        }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.CopyFrom(this);
            return copy;
        }
    }
}

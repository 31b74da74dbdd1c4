// Stand-in for Unity's Material: nothing is drawn; a shader, a render queue and named properties kept as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        // Instantiate copies a material member by member; a copy takes its own property tables before its first change.
        Material m_TablesOwner;
        int m_RenderQueue = -1;

        public Shader shader;

        /// <summary>A material whose shader is named in the shader source ("Shader \"Name\" {...}").</summary>
        public Material(string contents)
        {
            m_TablesOwner = this;
            string shaderName = contents;
            if (contents != null)
            {
                int q1 = contents.IndexOf('"');
                int q2 = q1 >= 0 ? contents.IndexOf('"', q1 + 1) : -1;
                if (q2 > q1) shaderName = contents.Substring(q1 + 1, q2 - q1 - 1);
            }
            shader = new Shader(shaderName);
            name = shaderName;
        }

        public Material(Shader shader)
        {
            m_TablesOwner = this;
            this.shader = shader;
            if (shader != null) name = shader.name;
        }

        /// <summary>A copy of the other material: shader, queue and every property.</summary>
        public Material(Material source)
        {
            m_TablesOwner = this;
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            m_RenderQueue = source.m_RenderQueue;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        void OwnTables()
        {
            if (ReferenceEquals(m_TablesOwner, this)) return;
            m_Floats = new Dictionary<string, float>(m_Floats);
            m_Vectors = new Dictionary<string, Vector4>(m_Vectors);
            m_Textures = new Dictionary<string, Texture>(m_Textures);
            m_TablesOwner = this;
        }

        /// <summary>The queue this material draws in: its own if set, else its shader's.</summary>
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }

        /// <summary>Sets the "_Color" property.</summary>
        public Color color
        {
            set { SetColor("_Color", value); }
        }

        /// <summary>The "_MainTex" property.</summary>
        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public float GetFloat(string propertyName) { float v; return m_Floats.TryGetValue(propertyName, out v) ? v : 0f; }

        public void SetVector(string propertyName, Vector4 vector) { OwnTables(); m_Vectors[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { Vector4 v; return m_Vectors.TryGetValue(propertyName, out v) ? v : new Vector4(0f, 0f, 0f, 0f); }

        public void SetColor(string propertyName, Color color) { SetVector(propertyName, color); }
        public Color GetColor(string propertyName) { return GetVector(propertyName); }

        public void SetTexture(string propertyName, Texture texture) { OwnTables(); m_Textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }

        /// <summary>Nothing is drawn; the pass is always there.</summary>
        public bool SetPass(int pass) { return true; }
    }
}

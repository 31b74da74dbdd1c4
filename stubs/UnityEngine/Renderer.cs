// Stand-in for Unity's Renderer: nothing is drawn; it keeps its materials (the per-renderer instances Unity makes on .material / .materials) and gives world bounds.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        // Which slots hold a copy this renderer made for itself (through material / materials).
        bool[] m_Owned = new bool[0];
        bool m_Enabled = true;
        /// <summary>Whether a camera saw it in the last rendered frame (Rendering).</summary>
        internal bool m_Visible;

        /// <summary>The drawn box in the object's local space, which bounds puts into world space; the unit cube by default.</summary>
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The world-space box around localBounds under the transform.</summary>
        public Bounds bounds { get { return Collider.WorldBounds(transform, localBounds.center, localBounds.size); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) { m_Materials = new Material[1]; m_Owned = new bool[1]; }
                m_Materials[0] = value;
                m_Owned[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Owned = new bool[m_Materials.Length];
            }
        }

        /// <summary>This renderer's own copy of the first material, made on first use as Unity does.</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set
            {
                if (m_Materials.Length == 0) { m_Materials = new Material[1]; m_Owned = new bool[1]; }
                m_Materials[0] = value;
                m_Owned[0] = true;
            }
        }

        /// <summary>This renderer's own copies of all its materials.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Owned = new bool[m_Materials.Length];
                for (int i = 0; i < m_Owned.Length; i++) m_Owned[i] = true;
            }
        }

        Material Own(int i)
        {
            if (!m_Owned[i] && m_Materials[i] != null)
            {
                var copy = new Material(m_Materials[i]);
                copy.name = m_Materials[i].name + " (Instance)";
                m_Materials[i] = copy;
            }
            m_Owned[i] = true;
            return m_Materials[i];
        }

        internal override void EngineAfterClone(Component source)
        {
            // The copy shares the original's materials until it asks for its own.
            m_Owned = new bool[m_Materials.Length];
        }
    }
}

// Stand-in for Unity's LineRenderer: nothing is drawn; it keeps its points and widths.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public bool useWorldSpace = true;
        public float startWidth = 1f;
        public float endWidth = 1f;

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        public void SetVertexCount(int count)
        {
            var resized = new Vector3[count < 0 ? 0 : count];
            System.Array.Copy(m_Positions, resized, System.Math.Min(m_Positions.Length, resized.Length));
            m_Positions = resized;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
        }
    }
}

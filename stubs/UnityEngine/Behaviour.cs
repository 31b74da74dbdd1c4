// Stand-in for Unity's Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Lifecycle.Refresh(mb);
            }
        }

        public bool isActiveAndEnabled { get { return IsLive; } }

        internal override bool IsLive { get { return base.IsLive && m_Enabled; } }
    }
}

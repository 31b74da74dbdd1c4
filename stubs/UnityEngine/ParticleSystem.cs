// Stand-in for Unity's ParticleSystem: no particles are simulated; it keeps whether it plays and what is set.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;

        public float startSpeed = 5f;
        public float emissionRate = 10f;
        public bool enableEmission = true;

        /// <summary>Particles emitted by Emit since the last Clear (none are simulated, so none die).</summary>
        public int particleCount { get; private set; }

        public bool isPlaying { get { return m_Playing; } }
        public bool isPaused { get { return m_Paused; } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren)) { ps.m_Playing = true; ps.m_Paused = false; }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren)) if (ps.m_Playing) { ps.m_Playing = false; ps.m_Paused = true; }
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.particleCount = 0;
        }

        public void Emit(int count)
        {
            if (count > 0) particleCount += count;
        }

        // This system, and with children the systems below it too, as Unity's calls take them.
        ParticleSystem[] Family(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }
    }
}

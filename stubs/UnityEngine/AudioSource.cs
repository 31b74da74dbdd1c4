// Stand-in for Unity's AudioSource: nothing is heard; a clip plays for its length (scaled by pitch), looping if set, and one-shots for theirs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float pitch = 1f;
        public float minDistance = 1f;

        float m_Volume = 1f;
        bool m_Playing;
        bool m_Paused;
        float m_Time;
        // Seconds left of each sound started by PlayOneShot.
        List<float> m_OneShots = new List<float>();

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        /// <summary>Playback position in the clip, in seconds.</summary>
        public float time { get { return m_Time; } set { m_Time = value < 0f ? 0f : value; } }

        /// <summary>True while the clip (or a one-shot) is sounding: not when paused, stopped, run out, or the source is off.</summary>
        public bool isPlaying
        {
            get
            {
                if (!IsLive) { Halt(); return false; }
                return (m_Playing && !m_Paused) || m_OneShots.Count > 0;
            }
        }

        /// <summary>Plays the clip from the start, or resumes it after Pause. Does nothing without a clip or on a source that is off.</summary>
        public void Play()
        {
            if (clip == null || !IsLive) return;
            if (m_Playing && m_Paused) { m_Paused = false; return; }
            m_Playing = true;
            m_Paused = false;
            m_Time = 0f;
        }

        public void Stop()
        {
            Halt();
        }

        public void Pause()
        {
            if (m_Playing) m_Paused = true;
        }

        /// <summary>Plays the clip once over whatever the source is playing.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null || !IsLive) return;
            m_OneShots.Add(clip.length);
        }

        void Halt()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_OneShots.Clear();
        }

        internal override void EngineUpdate()
        {
            // Sound runs on real time, untouched by Time.timeScale, as in Unity.
            float step = Time.unscaledDeltaTime * Math.Abs(pitch);
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
            {
                m_OneShots[i] -= step;
                if (m_OneShots[i] <= 0f) m_OneShots.RemoveAt(i);
            }
            if (!m_Playing || m_Paused) return;
            if (clip == null) { m_Playing = false; m_Time = 0f; return; }
            m_Time += step;
            if (m_Time >= clip.length)
            {
                if (loop && clip.length > 0f) m_Time %= clip.length;
                else { m_Playing = false; m_Time = 0f; }
            }
        }

        internal override void EngineAfterClone(Component source)
        {
            // A copy starts silent, with its own list of one-shots.
            m_OneShots = new List<float>();
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
        }
    }
}

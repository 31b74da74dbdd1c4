// Stand-in for Unity's AnimationState: one clip's playback in an Animation — time, speed, weight, wrap mode, layer — advanced by its Animation each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1,
    }

    public class AnimationState
    {
        internal readonly Animation m_Animation;
        internal bool m_Enabled;
        float m_Weight;
        // A fade in progress (CrossFade, Blend): the weight moves to m_FadeTarget at m_FadeSpeed per second.
        internal bool m_Fading;
        internal float m_FadeTarget;
        internal float m_FadeSpeed;
        // Set by CrossFade on the states it fades out: they stop when their weight reaches 0.
        internal bool m_StopWhenFaded;
        readonly List<Transform> m_MixingTransforms = new List<Transform>();

        internal AnimationState(Animation animation, string name, AnimationClip clip)
        {
            m_Animation = animation;
            this.name = name;
            this.clip = clip;
            speed = 1f;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }

        /// <summary>Seconds into the clip. For Loop, PingPong and ClampForever it keeps counting past the end, as in Unity.</summary>
        public float time { get; set; }

        public float speed { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }

        /// <summary>The state's own wrap mode; Default takes the Animation's.</summary>
        public WrapMode wrapMode { get; set; }

        /// <summary>The clip's length in seconds.</summary>
        public float length { get { return clip != null ? clip.length : 0f; } }

        /// <summary>time over length: 1 at the end of the first pass, above 1 on later loops.</summary>
        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set { time = value * length; }
        }

        /// <summary>Setting it ends any fade in progress on this state.</summary>
        public float weight
        {
            get { return m_Weight; }
            set { m_Weight = value; m_Fading = false; m_StopWhenFaded = false; }
        }

        /// <summary>Whether the state plays (its time advances). Turning it off keeps its time.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                if (!value) { m_Fading = false; m_StopWhenFaded = false; }
            }
        }

        /// <summary>Limits the state to this bone (and its children when recursive); kept only, as nothing is posed here.</summary>
        public void AddMixingTransform(Transform mix, bool recursive = true)
        {
            if (mix != null && !m_MixingTransforms.Contains(mix)) m_MixingTransforms.Add(mix);
        }

        /// <summary>The wrap mode in force: the state's, else the Animation's, else Once.</summary>
        internal WrapMode EffectiveWrapMode
        {
            get
            {
                if (wrapMode != WrapMode.Default) return wrapMode;
                if (m_Animation != null && m_Animation.wrapMode != WrapMode.Default) return m_Animation.wrapMode;
                return WrapMode.Once;
            }
        }

        /// <summary>Moves a fade on by the seconds; true when a CrossFade's fade-out has reached 0 and the state is to stop.</summary>
        internal bool StepFade(float dt)
        {
            if (!m_Fading) return false;
            float step = m_FadeSpeed * dt;
            if (System.Math.Abs(m_FadeTarget - m_Weight) <= step)
            {
                m_Weight = m_FadeTarget;
                m_Fading = false;
                bool stop = m_StopWhenFaded && m_FadeTarget <= 0f;
                m_StopWhenFaded = false;
                return stop;
            }
            m_Weight += m_FadeTarget > m_Weight ? step : -step;
            return false;
        }

        internal void FadeTo(float target, float seconds, bool stopWhenFaded)
        {
            if (seconds <= 0f)
            {
                m_Weight = target;
                m_Fading = false;
                m_StopWhenFaded = false;
                return;
            }
            m_Fading = true;
            m_FadeTarget = target;
            m_FadeSpeed = System.Math.Abs(target - m_Weight) / seconds;
            m_StopWhenFaded = stopWhenFaded;
        }

        /// <summary>Stopped as Unity stops a state: off, rewound, fade dropped.</summary>
        internal void StopAndRewind()
        {
            m_Enabled = false;
            time = 0f;
            m_Fading = false;
            m_StopWhenFaded = false;
        }

        // TrackedReference in Unity: a state is true when it exists.
        public static implicit operator bool(AnimationState state) { return !ReferenceEquals(state, null); }
        public static bool operator ==(AnimationState a, AnimationState b) { return ReferenceEquals(a, b); }
        public static bool operator !=(AnimationState a, AnimationState b) { return !ReferenceEquals(a, b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
    }
}

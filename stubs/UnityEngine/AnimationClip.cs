// Stand-in for Unity's AnimationClip: no curves; a named clip with a length in seconds, a wrap mode and its events, made by the host.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Length of the clip in seconds.</summary>
        public float length { get; set; }

        /// <summary>The wrap mode states of this clip start with.</summary>
        public WrapMode wrapMode { get; set; }

        readonly System.Collections.Generic.List<AnimationEvent> m_Events = new System.Collections.Generic.List<AnimationEvent>();

        /// <summary>The clip's events, in time order.</summary>
        public AnimationEvent[] events { get { return m_Events.ToArray(); } }

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public AnimationClip() { }

        public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
        {
            this.name = name;
            this.length = length;
            this.wrapMode = wrapMode;
        }
    }
}

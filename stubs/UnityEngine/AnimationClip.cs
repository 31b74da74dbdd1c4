// Stand-in for Unity's AnimationClip: no curves; a named clip with a length in seconds and a wrap mode, made by the host.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Length of the clip in seconds.</summary>
        public float length { get; set; }

        /// <summary>The wrap mode states of this clip start with.</summary>
        public WrapMode wrapMode { get; set; }

        public AnimationClip() { }

        public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
        {
            this.name = name;
            this.length = length;
            this.wrapMode = wrapMode;
        }
    }
}

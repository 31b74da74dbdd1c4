// Stand-in for Unity's AudioClip: no samples; a named sound with a length in seconds, made by the host.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length of the sound in seconds.</summary>
        public float length { get; set; }

        public AudioClip() { }

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }
}

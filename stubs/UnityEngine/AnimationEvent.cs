// Stand-in for Unity's AnimationEvent: a function named on a clip at a time; the Animation playing the clip sends it to its object when the state's time passes it.
namespace UnityEngine
{
    public class AnimationEvent
    {
        /// <summary>Seconds into the clip.</summary>
        public float time { get; set; }

        /// <summary>The method the message calls on the Animation's object.</summary>
        public string functionName { get; set; }

        public AnimationEvent() { }

        public AnimationEvent(float time, string functionName)
        {
            this.time = time;
            this.functionName = functionName;
        }
    }
}

// Stand-in for Unity's WrapMode: what an animation state does when its time passes the clip's end.
namespace UnityEngine
{
    public enum WrapMode
    {
        /// <summary>Take the mode from further up (the state from its clip, the clip from its Animation); Once when none is set.</summary>
        Default = 0,
        /// <summary>Stop at the end and rewind.</summary>
        Once = 1,
        Clamp = 1,
        /// <summary>Start over at the end; the state's time keeps counting up.</summary>
        Loop = 2,
        /// <summary>Back and forth; the state's time keeps counting up.</summary>
        PingPong = 4,
        /// <summary>Hold the last frame and keep playing; the state's time keeps counting up.</summary>
        ClampForever = 8,
    }
}

// Stand-in for Unity's Rigidbody: there is no physics simulation; it only keeps what is set.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool freezeRotation;
    }
}

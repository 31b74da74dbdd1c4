// Stand-in for Unity's Light: nothing is lit, and the scripts set nothing on it.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}

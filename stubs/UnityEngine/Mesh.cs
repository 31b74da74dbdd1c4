// Stand-in for Unity's Mesh: no geometry; a named asset.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Mesh() { }
    }
}

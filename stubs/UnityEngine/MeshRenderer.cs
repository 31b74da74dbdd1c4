// Stand-in for Unity's MeshRenderer: a Renderer.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}

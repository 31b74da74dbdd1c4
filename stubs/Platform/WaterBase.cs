// Stands in for Unity's standard-asset WaterBase: the water's shared material; nothing is rendered.
using UnityEngine;

public class WaterBase : MonoBehaviour
{
    public Material sharedMaterial;

    /// <summary>Also use depth-based edge blending.</summary>
    public bool edgeBlend = true;

    /// <summary>Called per camera rendering a water tile; the stand-in renders nothing.</summary>
    public void WaterTileBeingRendered(Transform tr, Camera currentCam)
    {
    }
}

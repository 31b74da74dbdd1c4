// Stands in for Unity's standard-asset PlanarReflection: the water's reflection pass; nothing is rendered.
using UnityEngine;

public class PlanarReflection : MonoBehaviour
{
    /// <summary>Layers seen in the reflection.</summary>
    public LayerMask reflectionMask = -1;

    /// <summary>Called per camera rendering a water tile; the stand-in renders no reflection.</summary>
    public void WaterTileBeingRendered(Transform tr, Camera currentCam)
    {
    }
}

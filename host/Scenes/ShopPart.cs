// Main scene part: the shop with gifting, the closet and the kiosk.
using UnityEngine;

public static class ShopPart
{
    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
    }
}

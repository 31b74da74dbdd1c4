// Main scene part: the feeding and toileting chores.
using UnityEngine;

public static class FeedingToiletingPart
{
    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
    }
}

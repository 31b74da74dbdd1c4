// Main scene part: the minigames' shared GUI groups, Balance and Walkies.
using UnityEngine;

public static class MinigamesPart
{
    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
    }
}

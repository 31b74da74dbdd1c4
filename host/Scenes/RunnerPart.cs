// Main scene part: the runner minigame.
using UnityEngine;

public static class RunnerPart
{
    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
    }
}

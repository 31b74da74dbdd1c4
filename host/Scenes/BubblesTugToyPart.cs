// Main scene part: the Bubbles and Tug toy minigames.
using UnityEngine;

public static class BubblesTugToyPart
{
    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
    }
}

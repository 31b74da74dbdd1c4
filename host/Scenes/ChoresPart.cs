// Main scene part: the chores' shared GUI and stations, bathing and brushing.
using UnityEngine;

public static class ChoresPart
{
    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
    }
}

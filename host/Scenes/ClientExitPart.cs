// Main scene part: the lease's end (ClientExit with its award panel), the lease and force-client debug buttons, room upgrades.
using UnityEngine;

public static class ClientExitPart
{
    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
    }
}

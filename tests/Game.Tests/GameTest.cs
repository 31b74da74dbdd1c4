// Base of the tests: each starts the engine afresh with its own saved-data folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string m_DataFolder;

    protected GameTest()
    {
        m_DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_DataFolder);
        Environment.SetEnvironmentVariable("GAME_DATA", m_DataFolder);
        PSNHelper.ResetService();
        GameHost.Start();
    }

    /// <summary>Closes the game and starts it again on the same saved data, as a second start does.</summary>
    protected void Restart()
    {
        Engine.Reset();
        GameHost.Start();
    }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(m_DataFolder, true); } catch (IOException) { }
    }
}

// Base of the tests: each starts the engine afresh with its own saved-data folder.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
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
        // The stand-in's own device (SystemInfo), unless a test says otherwise.
        Environment.SetEnvironmentVariable("GAME_DEVICE", null);
        PSNHelper.ResetService();
        // The same draws every run, so a test takes the same path each time.
        UnityEngine.Random.seed = 7;
        // The shop's and closet's tabs as a fresh start of the game has them (statics outlive a scene).
        ShopMain.FunctionState = ShopMain.EFunctions.None;
        ShopMain.CategoryState = ShopMain.ECategories.None;
        ClosetMain.CategoryState = ShopMain.ECategories.None;
        GameHost.Start();
    }

    /// <summary>What the screen shows for a label or slider, by its path.</summary>
    protected static string Shown(string screen, string label)
    {
        Match m = Regex.Match(screen, "(?:label|slider) " + label + ": (.*)");
        Assert.True(m.Success, label + " not in:\n" + screen);
        return m.Groups[1].Value;
    }

    /// <summary>The active GUI group's name on the screen.</summary>
    protected static string Group(string screen)
    {
        return Regex.Match(screen, "group (\\S+)").Groups[1].Value;
    }

    /// <summary>The game started, the first client welcomed, the room showing for that many seconds.</summary>
    protected static void ToTheRoom(float settle)
    {
        GameHost.Launch();
        GameHost.Do("click StartButton");
        GameHost.Do("wait 3");
        for (int i = 0; i < 3; i++) GameHost.Do("click ContinueButton");
        GameHost.Do("wait " + settle.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>A later start on the same saved data: the client is back, the room shows.</summary>
    protected static void BackToTheRoom()
    {
        GameHost.Launch();
        GameHost.Do("click StartButton");
        GameHost.Do("wait 3");
        GameHost.Do("click ContinueButton");
        GameHost.Do("wait 2");
    }

    /// <summary>The object tapped and used, the camera settled each time: the screen then.</summary>
    protected static string Use(string obj)
    {
        Assert.StartsWith("tapped " + obj, GameHost.Do("tap " + obj));
        GameHost.Do("wait 1.5");
        Assert.StartsWith("clicked", GameHost.Do("click UseButton"));
        GameHost.Do("wait 1.5");
        return GameHost.Do("screen");
    }

    /// <summary>The screen once it shows the text, waited for in quarter seconds, up to the seconds given.</summary>
    protected static string WaitFor(string text, float seconds = 10f)
    {
        string screen = GameHost.Do("screen");
        for (float t = 0f; t < seconds && !screen.Contains(text); t += 0.25f)
        {
            GameHost.Do("wait 0.25");
            screen = GameHost.Do("screen");
        }
        return screen;
    }

    /// <summary>The screen once the group shows.</summary>
    protected static string WaitForGroup(string group) { return WaitFor("group " + group + "\n"); }

    /// <summary>A lane game's patterns file, registered under the name: the rows (one string a row) in every section.</summary>
    protected static void Patterns(string name, params string[] rows)
    {
        string pattern = "<Pattern pattern=\"P\" laneCount=\"3\"><Rows><Row>" + string.Join("</Row><Row>", rows) + "</Row></Rows></Pattern>";
        string xml = "<P><Start>" + pattern + "</Start><Middle>" + pattern + "</Middle><ImpossibleLoop>" + pattern + "</ImpossibleLoop></P>";
        Resources.Register(name, new TextAsset(System.Text.Encoding.UTF8.GetBytes(xml)));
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

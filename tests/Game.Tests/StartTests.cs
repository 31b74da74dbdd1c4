/*
 * Covers the game's start: the splash logos, the OBB downloader, the error screen for a splash
 * whose level is not in the build, and a client's first and returning arrival with its lease.
 * Tests launch through GameHost.Launch, advance time with wait commands and read the screen dump.
 * Saved data carries over between launches within a test, which the returning-client test relies
 * on. Lease parses the room's lease label so two starts can be compared.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    static TimeSpan Lease(string screen)
    {
        // Drops the "Lease " prefix and splits h:m:s; "Lease 01:02:03" gives 1 h 2 min 3 s, and
        // any other shape makes int.Parse throw.
        string[] hms = Shown(screen, "Roaming/LeaseLabel").Substring("Lease ".Length).Split(':');
        return new TimeSpan(int.Parse(hms[0]), int.Parse(hms[1]), int.Parse(hms[2]));
    }

    [Fact]
    public void AClientArrivesByNameThenTheNextStartFindsItBackWithTheLeaseLeft()
    {
        // Recorded so the test can end by asserting no error was logged.
        int errors = Debug.ErrorCount;
        GameHost.Launch();
        string splash = GameHost.Do("screen");
        Assert.StartsWith("scene Splash", splash);
        Assert.DoesNotContain("ErrorGUI", splash);
        GameHost.Do("click StartButton");
        GameHost.Do("wait 3");
        string arrived = GameHost.Do("screen");
        Assert.Contains("group PuppyArriveLeave", arrived);
        Assert.Contains("Hello! I'm staying with you", arrived);
        string name = Shown(arrived, "PuppyArriveLeave/NameLabel");

        GameHost.Do("click ContinueButton");
        Assert.Contains("Meet " + name + ", your new client!", GameHost.Do("screen"));
        GameHost.Do("click ContinueButton");
        Assert.Contains("group HowToPlayFirstTime", GameHost.Do("screen"));
        GameHost.Do("click ContinueButton");
        // A minute in the room runs the lease down before it is read.
        GameHost.Do("wait 60");
        TimeSpan left = Lease(GameHost.Do("screen"));

        // The next start, with the same saved data.
        GameHost.Launch();
        GameHost.Do("click StartButton");
        GameHost.Do("wait 3");
        string back = GameHost.Do("screen");
        Assert.Contains("I'm back! Did you miss me?", back);
        Assert.Equal(name, Shown(back, "PuppyArriveLeave/NameLabel"));
        GameHost.Do("click ContinueButton");
        string roaming = GameHost.Do("screen");
        Assert.Contains("group Roaming", roaming);
        TimeSpan leftNow = Lease(roaming);
        // The lease may have lost up to 10 s across the restart but never gained: it continues
        // rather than starting over.
        Assert.InRange(leftNow, left - TimeSpan.FromSeconds(10), left);
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void TheSplashShowsEachLogoInTurnThenStartsTheMainScene()
    {
        GameHost.Launch();
        string first = GameHost.Do("screen");
        Assert.Contains("[StudioLogo]", first);
        Assert.DoesNotContain("[GameLogo]", first);
        // Just past DisplayTime the first logo gives way to the second.
        GameHost.Do("wait " + (SplashScene.DisplayTime + 0.1f));
        string second = GameHost.Do("screen");
        Assert.Contains("[GameLogo]", second);
        Assert.DoesNotContain("[StudioLogo]", second);
        // The last logo stays up, frame by frame, until the main scene is ready.
        string screen = second;
        // At most 100 frames of 0.02 s, 2 seconds, for the main scene to take over.
        for (int frame = 0; frame < 100 && screen.StartsWith("scene Splash"); frame++)
        {
            Assert.Contains("[GameLogo]", screen);
            GameHost.Do("wait 0.02");
            screen = GameHost.Do("screen");
        }
        GameHost.Do("wait 0.1");
        // The main scene opens on its press-start screen.
        Assert.StartsWith("scene " + MainScene.Name + ", group PressStartScreen", GameHost.Do("screen"));
    }

    [Fact]
    public void WithoutTheMainObbTheDownloaderWaitsForItsButtonAndTheFileThenStartsAndWithItTheGameGoesStraightOn()
    {
        string obbFolder = Path.Combine(m_DataFolder, "obb");
        Directory.CreateDirectory(obbFolder);
        // An empty OBB folder makes the splash show the downloader.
        Environment.SetEnvironmentVariable("GAME_OBB", obbFolder);
        try
        {
            GameHost.Launch();
            // Both logos' display times plus a margin, so the downloader has had time to show.
            GameHost.Do("wait " + (2f * SplashScene.DisplayTime + 0.5f));
            string downloader = GameHost.Do("screen");
            Assert.StartsWith("scene Splash", downloader);
            Assert.Contains("button OBBDownloader/DownloadButton", downloader);

            GameHost.Do("click DownloadButton");
            GameHost.Do("wait 1");
            // The button alone does not start the game while the file is missing.
            Assert.StartsWith("scene Splash", GameHost.Do("screen"));
            // The store's download arrives.
            File.WriteAllText(Path.Combine(obbFolder, "main.1.example.obb"), "");
            GameHost.Do("wait 1");
            // Within a second of the file appearing, the main scene starts.
            Assert.StartsWith("scene " + MainScene.Name, GameHost.Do("screen"));

            GameHost.Launch();
            GameHost.Do("wait " + (2f * SplashScene.DisplayTime + 0.2f));
            // With the file already present the next launch goes straight on.
            Assert.StartsWith("scene " + MainScene.Name, GameHost.Do("screen"));
        }
        finally
        {
            // Cleared in finally so other tests do not see the OBB folder.
            Environment.SetEnvironmentVariable("GAME_OBB", null);
        }
    }

    [Fact]
    public void ASplashWhoseLevelIsNotInTheBuildShowsTheError()
    {
        // Only the splash scene is registered, so the level it would load is not in the build.
        Engine.RegisterScene(SplashScene.Name, SplashScene.Build);
        Engine.LoadSceneNow(SplashScene.Name);
        Engine.Step();
        Assert.Contains("label ErrorGUI/ErrorLabel: ERROR", GameHost.Do("screen"));
        // DeactivateOnAwake is disabled, so the error screen is not hidden.
        Assert.False(GameObject.Find("ErrorGUI").GetComponent<DeactivateOnAwake>().enabled);
    }
}

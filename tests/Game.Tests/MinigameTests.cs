// The minigames Balance and Walkies, driven as a user does: the room object, PlayButton, the instructions, play,
// game over with its award, pause, quit through the advert back to the room; then the rules they rest on.
using System.Globalization;
using UnityEngine;
using Xunit;

public class MinigameTests : GameTest
{
    /// <summary>From the room: the game's object tapped, Play, the instructions' Start.</summary>
    static void StartGame(string name)
    {
        GameHost.Do("tap " + name + "Object");
        GameHost.Do("click PlayButton");
        GameHost.Do("click StartButton");
    }

    /// <summary>The user keeps the dog upright: every quarter second, a tilt against the lean the slider shows.</summary>
    static string Balance(float seconds)
    {
        string screen = GameHost.Do("screen");
        for (float t = 0f; t < seconds && Group(screen) == "Balance"; t += 0.25f)
        {
            float lean = 1f - 2f * float.Parse(Shown(screen, "Balance/BalanceSlider"), CultureInfo.InvariantCulture);
            GameHost.Do("tilt " + Mathf.Clamp(-2f * lean, -1f, 1f).ToString("0.00", CultureInfo.InvariantCulture) + " 0 0");
            GameHost.Do("wait 0.25");
            screen = GameHost.Do("screen");
        }
        return screen;
    }

    [Fact]
    public void BalanceRoundWonThenAFallEndsTheGameWithItsAwardAndTheResultsAreKeptOnTheNextStart()
    {
        int errors = Debug.ErrorCount;
        ToTheRoom(3f);
        GameHost.Do("tap BalanceObject");
        string inspect = GameHost.Do("screen");
        Assert.Equal("MiniGameInspect", Group(inspect));
        Assert.Equal("Balance", Shown(inspect, "MiniGameInspect/TitleLabel"));
        Assert.Equal("High score 0", Shown(inspect, "MiniGameInspect/HighScoreLabel"));
        GameHost.Do("click PlayButton");
        Assert.Contains("Tilt the device to keep the dog upright", GameHost.Do("screen"));
        GameHost.Do("click StartButton");
        GameHost.Do("wait 3");

        // Kept upright to the end of the first round (6 s): the round is won, the next (10 s) starts.
        Assert.Equal("MiniGameRoundWon", Group(Balance(8f)));
        GameHost.Do("wait 3");
        string round2 = GameHost.Do("screen");
        Assert.Equal("1", Shown(round2, "Balance/RoundLabel"));
        Assert.StartsWith("00:09", Shown(round2, "Balance/TimeLabel"));

        // Leaning past the end: the dog falls, then the game over with the round's 5 points (2 credit, 1 XP each).
        GameHost.Do("tilt 1 0 0");
        GameHost.Do("wait 4.5");
        string over = GameHost.Do("screen");
        Assert.Equal("MiniGameGameOver", Group(over));
        Assert.Equal("High score 5", Shown(over, "MiniGameGameOver/HighScoreLabel"));
        Assert.Equal("Best round 1", Shown(over, "MiniGameGameOver/BestRoundLabel"));
        Assert.Equal("10", Shown(over, "MiniGameGameOver/GameOver/AwardPanel/CreditLabel"));
        Assert.Equal("5", Shown(over, "MiniGameGameOver/GameOver/AwardPanel/XPLabel"));

        // Restart: the first round again, the best round kept; pause by button and by the app resuming.
        GameHost.Do("tilt 0 0 0");
        GameHost.Do("click RestartButton");
        string again = GameHost.Do("screen");
        Assert.Equal("0", Shown(again, "Balance/RoundLabel"));
        Assert.Equal("1", Shown(again, "Balance/BestRoundLabel"));
        GameHost.Do("click PauseButton");
        Assert.Equal("MiniGamePause", Group(GameHost.Do("screen")));
        GameHost.Do("click ResumeButton");
        Assert.Equal("Balance", Group(GameHost.Do("screen")));
        GameHost.Do("pause");
        GameHost.Do("resume");
        Assert.Equal("MiniGamePause", Group(GameHost.Do("screen")));

        GameHost.Do("click QuitButton");
        Assert.Equal("AdvertMiniGame", Group(GameHost.Do("screen")));
        GameHost.Do("click ContinueButton");
        GameHost.Do("wait 3");
        string room = GameHost.Do("screen");
        Assert.Equal("Roaming", Group(room));
        Assert.Equal("10", Shown(room, "Roaming/CreditLabel"));
        Assert.Equal("XP 5/100", Shown(room, "Roaming/XPLabel"));

        // The next start finds the high score and best round.
        BackToTheRoom();
        GameHost.Do("wait 1");
        GameHost.Do("tap BalanceObject");
        string back = GameHost.Do("screen");
        Assert.Equal("High score 5", Shown(back, "MiniGameInspect/HighScoreLabel"));
        Assert.Equal("Best round 1", Shown(back, "MiniGameInspect/BestRoundLabel"));
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void ADogOfTheGamesOwnIsACopyThatLeansWithoutAStartClipWaitsOutTheRoundWonClipAndGoesAtTheEnd()
    {
        int errors = Debug.ErrorCount;
        ToTheRoom(3f);
        // The dog a prefab of the game's own (not the client's), with the client's clips; no start clip set.
        BalanceDog dog = Object.FindObjectOfType<BalanceDog>();
        GameObject prefab = SceneBuilder.Prefab("OwnDog");
        Animation clips = prefab.AddComponent<Animation>();
        foreach (AnimationState s in ClientManager.MainClient.GetComponentInChildren<Animation>()) clips.AddClip(s.clip, s.name);
        dog.m_UseClientDog = false;
        dog.m_DogPrefab = prefab;
        dog.m_GameStartAnim = null;
        StartGame("Balance");
        GameHost.Do("wait 0.5");
        Animation copy = dog.GetComponentInChildren<Animation>();
        Assert.NotSame(clips, copy);
        Assert.False(prefab.activeInHierarchy);
        Assert.True(copy.IsPlaying("balance_idle"));

        // The round won: its clip plays alone to its end (2.5 s), then the dog leans again.
        Assert.Equal("MiniGameRoundWon", Group(Balance(8f)));
        GameHost.Do("wait 1");
        Assert.True(copy.IsPlaying("balance_round_won"));
        Assert.False(copy.IsPlaying("balance_idle"));
        GameHost.Do("wait 2");
        Assert.True(copy.IsPlaying("balance_idle"));

        GameHost.Do("click PauseButton");
        GameHost.Do("click QuitButton");
        Assert.True(copy == null);
        Assert.Equal(errors, Debug.ErrorCount);
    }

    /// <summary>Walking with the device: the acceleration's size rising and falling, a step each time but the first.</summary>
    static void Walk(int strides)
    {
        for (int i = 0; i < strides; i++)
        {
            GameHost.Do("tilt 0 0 1");
            GameHost.Do("wait 0.2");
            GameHost.Do("tilt 0 0 2");
            GameHost.Do("wait 0.2");
        }
        GameHost.Do("tilt 0 0 1");
        GameHost.Do("wait 0.2");
    }

    static bool DogPlays(string clip)
    {
        return ClientManager.MainClient.GetComponentInChildren<Animation>().IsPlaying(clip);
    }

    [Fact]
    public void WalkiesCountsStepsIntoASavedTotalAndTheDogSleepsWithoutThem()
    {
        int errors = Debug.ErrorCount;
        ToTheRoom(3f);
        StartGame("Walkies");
        // Played straight from the tap, the room's idle lines are off while it is played.
        Assert.Equal(EVOEventError.FAILED_TO_FIND, VOEventController.PlayNextEvent(true));
        GameHost.Do("click DebugStepButton");
        Walk(4);
        Assert.Equal("4", Shown(GameHost.Do("screen"), "Walkies/ScoreTotalLabel"));

        // Paused, the steps don't count.
        GameHost.Do("click PauseButton");
        Walk(4);
        GameHost.Do("click ResumeButton");
        Assert.Equal("4", Shown(GameHost.Do("screen"), "Walkies/ScoreTotalLabel"));

        // Without steps the dog goes to sleep; a step wakes it.
        GameHost.Do("wait 12");
        Assert.True(DogPlays("walkies_sleep"));
        GameHost.Do("click DebugStepButton");
        Assert.True(DogPlays("walkies_wake_up"));

        GameHost.Do("click GameOverButton");
        string over = GameHost.Do("screen");
        Assert.Equal("High score 5", Shown(over, "MiniGameGameOver/HighScoreLabel"));
        Assert.Equal(5, PlayerPrefs.GetInt("WalkiesMain_ScoreTotal", 0));
        GameHost.Do("click ContinueButton");
        GameHost.Do("click ContinueButton");
        GameHost.Do("wait 3");
        Assert.Equal("Roaming", Group(GameHost.Do("screen")));

        // The next game goes on from the saved total.
        StartGame("Walkies");
        GameHost.Do("click DebugStepButton");
        Assert.Equal("6", Shown(GameHost.Do("screen"), "Walkies/ScoreTotalLabel"));
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void ASecondPlayWhilePreparedIsRefusedAndBackFromTheInstructionsClosesTheGame()
    {
        ToTheRoom(3f);
        GameHost.Do("pause");
        GameHost.Do("resume");
        Assert.Equal("Roaming", Group(GameHost.Do("screen")));

        GameHost.Do("tap BalanceObject");
        GameHost.Do("click PlayButton");
        Assert.Equal("MiniGameInstructions", Group(GameHost.Do("screen")));
        GUIController.SwitchToGroup(MinigamesPart.InspectGUI);
        GameHost.Do("click PlayButton");
        Assert.Equal("MiniGameInspect", Group(GameHost.Do("screen")));

        GUIController.SwitchToGroup(MinigamesPart.InstructionsGUI);
        GameHost.Do("click BackButton");
        Assert.Equal("AdvertMiniGame", Group(GameHost.Do("screen")));
        GameHost.Do("wait 2");
        GameHost.Do("click ContinueButton");
        GameHost.Do("wait 3");
        Assert.Equal("Roaming", Group(GameHost.Do("screen")));
        GameHost.Do("tap BalanceObject");
        GameHost.Do("click PlayButton");
        Assert.Equal("MiniGameInstructions", Group(GameHost.Do("screen")));
    }

    [Fact]
    public void TheLeanMovesTheCameraByEachAxisStrengthAndPastEitherEndTheDogFalls()
    {
        ToTheRoom(3f);
        StartGame("Balance");
        GameHost.Do("wait 3");
        Transform cam = Camera.main.transform;
        Vector3 rest = cam.position;
        Quaternion restRotation = cam.rotation;

        // Strengths x 1, y 0.5, z 2 (camera space): leaning, the camera moves four times as far in z as in y.
        GameHost.Do("tilt 0.3 0 0");
        GameHost.Do("wait 0.5");
        Vector3 offset = Quaternion.Inverse(restRotation) * (cam.position - rest);
        Assert.InRange(offset.z / offset.y, 3.5f, 4.5f);

        // Past the other end from the first test's fall, the dog falls too.
        GameHost.Do("tilt -1 0 0");
        GameHost.Do("wait 2");
        Assert.Equal("1.00", Shown(GameHost.Do("screen"), "Balance/BalanceSlider"));
        GameHost.Do("wait 2");
        Assert.Equal("MiniGameGameOver", Group(GameHost.Do("screen")));
    }

    [Fact]
    public void BalanceRoundsPastTheSettingsAreMadeHarderWithoutChangingTheSettingsForTheNextGame()
    {
        ToTheRoom(3f);
        StartGame("Balance");
        GameHost.Do("wait 3");
        for (int round = 0; round < 3; round++)
        {
            Assert.Equal("MiniGameRoundWon", Group(Balance(20f)));
            GameHost.Do("wait 3");
        }
        // Past the last round (15 s), it lasts 5 s more.
        Assert.StartsWith("00:19", Shown(GameHost.Do("screen"), "Balance/TimeLabel"));

        GameHost.Do("tilt 1 0 0");
        GameHost.Do("wait 4.5");
        GameHost.Do("tilt 0 0 0");
        GameHost.Do("click RestartButton");
        GameHost.Do("wait 3");
        for (int round = 0; round < 2; round++)
        {
            Assert.Equal("MiniGameRoundWon", Group(Balance(20f)));
            GameHost.Do("wait 3");
        }
        Assert.StartsWith("00:14", Shown(GameHost.Do("screen"), "Balance/TimeLabel"));
    }
}

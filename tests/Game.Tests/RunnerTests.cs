using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RunnerTests : GameTest
{
    /// <summary>The first client welcomed, then the runner tapped in the room; its inspect screen showing.</summary>
    static void ToTheRunner()
    {
        ToTheRoom(1f);
        Assert.StartsWith("tapped RunnerObject", GameHost.Do("tap RunnerObject"));
    }

    static void Play()
    {
        Assert.StartsWith("clicked", GameHost.Do("click PlayButton"));
        Assert.StartsWith("clicked", GameHost.Do("click MiniGameInstructions/StartButton"));
    }

    [Fact]
    public void TheDogCollectsTreatsSwitchesLaneAndCrashesItsScoreIsAwardedAndKeptAsTheHighScore()
    {
        int errors = Debug.ErrorCount;
        ToTheRunner();
        Play();
        Assert.Equal("0", Shown(GameHost.Do("screen"), "Runner/ScoreLabel"));

        // Three treats come down the middle lane, then a hydrant between two treats: the dog swerves right to one.
        GameHost.Do("wait 6.6");
        Assert.Equal("3", Shown(GameHost.Do("screen"), "Runner/ScoreLabel"));
        GameHost.Do("swipe right");
        GameHost.Do("wait 1");
        string running = GameHost.Do("screen");
        Assert.Equal("4", Shown(running, "Runner/ScoreLabel"));
        Assert.Equal("4", Shown(running, "Runner/HighScoreLabel"));
        Assert.Contains("New high score!", running);

        // It runs on in the right lane (more treats there or not, by the pattern drawn) until it runs into something.
        string score = "4", screen = running;
        for (int i = 0; i < 60 && !screen.Contains("group " + MinigamesPart.GameOverGUI + "\n"); i++)
        {
            score = Shown(screen, "Runner/ScoreLabel");
            GameHost.Do("wait 0.5");
            screen = GameHost.Do("screen");
        }
        int points = int.Parse(score);
        Assert.Contains(points, new[] { 4, 6 });
        Assert.Equal("High score " + score, Shown(screen, "MiniGameGameOver/HighScoreLabel"));
        // The award panel counts the challenge award up: two credits and an XP point a point of score.
        GameHost.Do("wait 3");
        screen = GameHost.Do("screen");
        Assert.Equal((2 * points).ToString(), Shown(screen, "MiniGameGameOver/GameOver/AwardPanel/CreditLabel"));
        Assert.Equal(score, Shown(screen, "MiniGameGameOver/GameOver/AwardPanel/XPLabel"));
        Assert.Equal(points, PlayerPrefs.GetInt("RunnerObjectHighScore"));

        GameHost.Do("click ContinueButton");
        GameHost.Do("click AdvertMiniGame/ContinueButton");
        Assert.Contains("group Roaming\n", GameHost.Do("screen"));

        // Back in the room, the runner shows the kept high score, and a second game starts from it.
        GameHost.Do("wait 2");
        GameHost.Do("tap RunnerObject");
        Assert.Equal("High score " + score, Shown(GameHost.Do("screen"), "MiniGameInspect/HighScoreLabel"));
        Play();
        Assert.Equal(score, Shown(GameHost.Do("screen"), "Runner/HighScoreLabel"));
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void APoolItemTakenAgainAsAnotherKindBurstsIntoItsOwnParticlesWhenCollected()
    {
        ToTheRunner();
        GameObject runner = GameObject.Find("Runner");
        RunnerSettings settings = runner.GetComponent<RunnerSettings>();
        // A treat, then two bones, down the dog's lane; both burst into particles when collected.
        Patterns("RunnerTreatBoneBone", "010", "020", "020");
        settings.m_XMLFileName = "RunnerTreatBoneBone";
        foreach (GameObject item in new[] { settings.m_RewardCollectables[0], settings.m_HighRewardCollectables[0] })
        {
            SceneBuilder.Obj("Sparkle", item.transform).AddComponent<ParticleSystem>();
            item.GetComponent<RunnerCollectableSettings>().m_OnCollectedShowParticles = true;
        }
        Play();

        // Past the first 64 items (22 treats, 42 bones: 232 points) the pool's slots are taken again, two in
        // three by the other kind.
        MiniGameInfo info = runner.GetComponent<RunnerMain>().GameInfo;
        for (int i = 0; i < 120 && info.Score <= 240; i++) GameHost.Do("wait 0.5");
        Assert.True(info.Score > 240);
        foreach (RunnerCollectable c in runner.GetComponentsInChildren<RunnerCollectable>())
        {
            if (c.m_IsCollected) Assert.True(c.m_CollectableInstance.GetComponentInChildren<ParticleSystem>().particleCount > 0);
        }
    }

    /// <summary>The turn (degrees) of the nearest live hurdle still coming, 0 at the dog.</summary>
    static float HurdleAngle(GameObject runner)
    {
        float nearest = -180f;
        foreach (RunnerCollectable c in runner.GetComponentsInChildren<RunnerCollectable>())
        {
            float angle = Mathf.DeltaAngle(0f, c.transform.eulerAngles.y);
            if (c.m_IsAlive && c.m_CollectableType == RunnerMain.eCollectableType.JumpObstacle && angle < 1f && angle > nearest) nearest = angle;
        }
        return nearest;
    }

    [Fact]
    public void AJumpClearsAHurdleLaneSwipesWaitForTheLandingAndOnTheGroundAHurdleCrashes()
    {
        ToTheRunner();
        GameObject runner = GameObject.Find("Runner");
        // Every pattern brings rows of hurdles across all lanes.
        Patterns("RunnerHurdlePatterns", "000", "444", "000", "000", "000", "444", "000");
        runner.GetComponent<RunnerSettings>().m_XMLFileName = "RunnerHurdlePatterns";
        RunnerDog dog = runner.GetComponentInChildren<RunnerDog>();
        Play();

        for (int i = 0; i < 500 && HurdleAngle(runner) < -10f; i++) GameHost.Do("wait 0.02");
        GameHost.Do("swipe up");
        Assert.True(dog.IsJumping());
        // In the air, two lane swipes: neither moves the dog yet, and only the last is kept.
        GameHost.Do("swipe right");
        GameHost.Do("swipe left");
        Assert.True(dog.IsJumping());
        Assert.Equal(0f, dog.transform.localPosition.x);
        GameHost.Do("wait 1");
        Assert.False(dog.IsJumping());
        Assert.Equal(-10f, dog.transform.localPosition.x);
        Assert.Contains("group Runner\n", GameHost.Do("screen"));

        // The next row of hurdles, met on the ground.
        for (int i = 0; i < 100 && HurdleAngle(runner) < 0f; i++) GameHost.Do("wait 0.1");
        GameHost.Do("wait 2.5");
        Assert.Contains("group " + MinigamesPart.GameOverGUI + "\n", GameHost.Do("screen"));
    }
}

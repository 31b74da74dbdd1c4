using System;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    [Fact]
    public void TheHudsRewardButtonsAddCreditXpAndLevelsItsLabelsFollowTheLevelUnlocksTheShopAndRevertUndoesItAll()
    {
        ToTheRoom(2f);
        string roaming = GameHost.Do("screen");
        Assert.Equal(ClientManager.MainClient.Profile.m_Gender == Client.EGenderType.Male ? "Boy" : "Girl", Shown(roaming, "Roaming/ClientGenderLabel"));
        Assert.Equal("Level 0", Shown(roaming, "Roaming/LevelLabel"));

        GameHost.Do("click RewardXPButton");
        Assert.Equal("XP 50/100", Shown(GameHost.Do("screen"), "Roaming/XPLabel"));
        GameHost.Do("click RewardXPButton");
        GameHost.Do("click RewardLevelButton");
        GameHost.Do("click RewardCreditButton");
        GameHost.Do("wait 6");
        roaming = GameHost.Do("screen");
        Assert.Equal("Level 2", Shown(roaming, "Roaming/LevelLabel"));
        Assert.Equal("XP 0/200", Shown(roaming, "Roaming/XPLabel"));
        Assert.Equal("100", Shown(roaming, "Roaming/CreditLabel"));

        // The level 2 jacket is for sale.
        GameHost.Do("tap ShopCounter");
        GameHost.Do("wait 1.2");
        GameHost.Do("click UseButton");
        GameHost.Do("click ShoppingTab");
        string jackets = GameHost.Do("click JacketsTab") + GameHost.Do("screen");
        Assert.Contains("Item [0002 000120 Rain Jacket]", jackets);
        Assert.DoesNotContain("LockedLabel", jackets);
        GameHost.Do("click QuitButton");
        GameHost.Do("wait 2");

        GameHost.Do("click RevertButton");
        Assert.Equal(0, PlayerLevel.Instance.Level);
        Assert.Equal(0, PlayerPrefs.GetInt("InGameCredit"));
    }

    [Fact]
    public void XpPastTheThresholdRaisesTheLevelKeepsTheRestAndIsSaved()
    {
        var level = new GameObject("PlayerLevel").AddComponent<PlayerLevel>();
        int threshold = PlayerLevel.GetLevelData(0).XPToNextLevel;

        level.XP = threshold + 7;
        Assert.Equal(1, level.Level);
        Assert.Equal(7, level.XP);

        level.XP = 3 * threshold + 10000;
        Assert.True(level.Level > 2);

        int reached = level.Level, xp = level.XP;
        Restart();
        var reloaded = new GameObject("PlayerLevel").AddComponent<PlayerLevel>();
        Assert.Equal(reached, reloaded.Level);
        Assert.Equal(xp, reloaded.XP);
    }

    [Fact]
    public void HighScoreAndBestRoundStayFixedInPlayAndAreKeptAcrossARestart()
    {
        var info = new GameObject("BalanceGame").AddComponent<MiniGameInfo>();
        info.Score = 40;
        info.Round = 3;
        Assert.True(info.SubmitHighScore());
        Assert.True(info.SubmitBestRound());
        info.Score = 25;
        info.Round = 2;
        Assert.False(info.SubmitHighScore());
        Assert.False(info.SubmitBestRound());
        Assert.Equal(40, info.HighScore);
        info.Save();

        Restart();
        var reloaded = new GameObject("BalanceGame").AddComponent<MiniGameInfo>();
        Assert.Equal(40, reloaded.HighScore);
        Assert.Equal(3, reloaded.BestRound);
    }
}

public class LeaseTimerTests : GameTest
{
    class Listener : MonoBehaviour
    {
        public int m_Finished;
        void OnLeaseTimerFinished() { m_Finished++; }
    }

    [Fact]
    public void LeaseCountsDownOnGameTimeAndTellsItsObjectOnceWhenDone()
    {
        var go = new GameObject("ClientManager");
        go.AddComponent<UserDataDistributor>();
        var timer = go.AddComponent<LeaseTimer>();
        var listener = go.AddComponent<Listener>();

        timer.SetTimer(TimeSpan.FromSeconds(10), true);
        Engine.Run(2f);
        Assert.Equal(10, timer.RemainingTime.TotalSeconds, 3);

        timer.StartTimer();
        Engine.Run(4.5f);
        Assert.Equal(5.5, timer.RemainingTime.TotalSeconds, 1);
        Assert.Equal("5", UserDataDistributor.GetRefOfType(UserDataDistributor.eUserDataType.LeaseTimeSeconds).ToString());

        timer.Advance(TimeSpan.FromSeconds(5));
        Engine.Run(2f);
        Assert.Equal(TimeSpan.Zero, timer.RemainingTime);
        Engine.Run(1f);
        Assert.Equal(1, listener.m_Finished);
    }
}

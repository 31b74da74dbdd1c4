/*
 * End-to-end tests that drive the running game through GameHost text commands ("tap", "click",
 * "wait", "screen") and check screen dumps against GameCredit, PlayerLevel and PlayerPrefs. They
 * cover a lease running out and the exit panel's parlour and happy-client awards, which are added
 * only on the Continue after the count. They also cover the forced next client arriving, and
 * buying dog bed and rug upgrades with saved credit. Each test reaches the room itself through
 * ToTheRoom or GameHost.Launch; the helpers Model and LeaseRunsOut only read or advance the state
 * already set up.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ClientExitTests : GameTest
{
    /// <summary>Whether the dog bed's model for a level shows.</summary>
    static bool Model(string name)
    {
        // Looks up the child by name under the scene's DogBed and reads activeSelf, so the model's
        // own flag counts even if a parent is hidden.
        return GameObject.Find("DogBed").transform.Find(name).gameObject.activeSelf;
    }

    /// <summary>The lease moved on to its end by the debug button and the dog gone to the door.</summary>
    static string LeaseRunsOut()
    {
        while (ClientManager.Timer.RemainingTime > System.TimeSpan.Zero) GameHost.Do("click AdvanceLeaseButton");
        // The timer is checked before each click, so a lease already at zero gets no click; the
        // arrive/leave group's screen dump is returned for the caller to check.
        return WaitForGroup(ClientManager.kArriveLeaveGUIName);
    }

    [Fact]
    public void ALeaseRunsOutTheClientLeavesWithItsAwardsAndTheForcedClientComesOnANewLease()
    {
        // Errors logged so far, so the last assert shows the whole run added none.
        int errors = Debug.ErrorCount;
        ToTheRoom(1f);
        GameHost.Do("click ForceClient2");
        // Forcing element 2 is what makes the next client a Husky, as checked after the awards are
        // added.
        Assert.Equal("Next client: element 2", Shown(GameHost.Do("screen"), "Roaming/ForceClientLabel"));
        // Read now, because MainClient becomes the new client once this one leaves.
        string name = ClientManager.MainClient.Profile.m_Name;

        string leaving = LeaseRunsOut();
        Assert.Contains("group PuppyArriveLeave", leaving);
        Assert.Contains("Time for me to go home. Bye bye!", leaving);

        GameHost.Do("click ContinueButton");
        // The wait lets the award count finish, so the labels read below hold their final totals.
        GameHost.Do("wait 5");
        string exit = GameHost.Do("screen");
        Assert.Equal(name + "'s lease is over!", Shown(exit, "ClientExit/TitleLabel"));
        Assert.Contains("Parlour award", exit);
        // Nothing done for the dog: no happiness award.
        Assert.DoesNotContain("Happy client award", exit);
        // int.Parse throws if a label holds anything but a number, failing the test.
        int credit = int.Parse(Shown(exit, "ClientExit/AwardPanel/CreditLabel"));
        int xp = int.Parse(Shown(exit, "ClientExit/AwardPanel/XPLabel"));
        Assert.True(credit > 0 && xp > 0, exit);

        // Credit and XP start at zero here, so after this Continue they equal the panel's totals
        // exactly.
        GameHost.Do("click ContinueButton");
        Assert.Equal(credit, GameCredit.Instance.InGameCredit);
        Assert.Equal(xp, PlayerLevel.Instance.XP);
        Assert.Equal(ClientGenerator.EClientType.Husky, ClientManager.MainClient.Definition.m_Type);

        // Two Continues pass the new client's arrival and welcome screens before the room shows
        // again.
        Assert.Contains("Hello! I'm staying with you", WaitForGroup(ClientManager.kArriveLeaveGUIName));
        GameHost.Do("click ContinueButton");
        GameHost.Do("click ContinueButton");
        GameHost.Do("wait 5");
        string roaming = GameHost.Do("screen");
        Assert.Equal(credit.ToString(), Shown(roaming, "Roaming/CreditLabel"));
        Assert.Equal("XP " + xp + "/100", Shown(roaming, "Roaming/XPLabel"));
        // The new client's whole lease, running.
        Assert.InRange(ClientManager.MainClient.Profile.m_LeaseTime - ClientManager.Timer.RemainingTime, System.TimeSpan.FromSeconds(4), System.TimeSpan.FromSeconds(20));
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void AnotherTapOnTheArrivalScreenLeavesItsContinueWorking()
    {
        // Launched fresh rather than through ToTheRoom, so the arrival screen is the one showing.
        GameHost.Launch();
        GameHost.Do("click StartButton");
        GameHost.Do("wait 3");
        // A widget of the screen other than Continue, its taps going to the managers as a button's do.
        UIButtonMessage other = GameHost.FindActive("PuppyArriveLeave/NameLabel").AddComponent<UIButtonMessage>();
        other.target = Camera.main.gameObject;
        other.functionName = "OnClick";
        GameHost.Do("click PuppyArriveLeave/NameLabel");
        GameHost.Do("click ContinueButton");
        Assert.Contains("group ClientWelcome", GameHost.Do("screen"));
    }

    [Fact]
    public void AHappyClientAddsItsAwardAndTheFirstContinueOnlySkipsTheCount()
    {
        // Three points for every chore type, from the first to Max, so the happiness award is
        // above zero.
        ToTheRoom(1f);
        // Chores done well through the lease (as the chores award them).
        for (int chore = 0; chore < (int)ChoreObjectInfo.EChoreType.Max; chore++)
            ClientManager.instance.AwardChorePoints((ChoreObjectInfo.EChoreType)chore, 3f);

        LeaseRunsOut();
        // The first Continue leaves the goodbye screen; the second comes mid-count and only skips
        // it.
        GameHost.Do("click ContinueButton");
        GameHost.Do("click ContinueButton");
        // Skipped, not committed: still on the panel, nothing added yet.
        Assert.Contains("group ClientExit", GameHost.Do("screen"));
        Assert.Equal(0, GameCredit.Instance.InGameCredit);

        // Once the count has run, the credit label must equal the parlour award plus the happiness
        // award, each worked out again below.
        GameHost.Do("wait 2");
        string exit = GameHost.Do("screen");
        Assert.Contains("Parlour award", exit);
        Assert.Contains("Happy client award", exit);
        int credit = int.Parse(Shown(exit, "ClientExit/AwardPanel/CreditLabel"));
        int happiness = ClientManager.instance.CalculateClientAward().CreditValue;
        Assert.True(happiness > 0);
        Assert.Equal(ClientManager.instance.CalculateParlourAward().CreditValue + happiness, credit);

        GameHost.Do("click ContinueButton");
        Assert.Equal(credit, GameCredit.Instance.InGameCredit);
    }

    [Fact]
    public void AnUpgradeBoughtWithTheCreditIsSavedAndSwitchesTheModelWithoutItIsDenied()
    {
        // Set before the room loads: 60 less the bed's 50 leaves 10, short of the next level's
        // 120.
        PlayerPrefs.SetInt("InGameCredit", 60);
        ToTheRoom(1f);
        GameHost.Do("tap DogBed");
        GameHost.Do("wait 1.2");
        string inspect = GameHost.Do("screen");
        Assert.Contains("group InspectObject", inspect);
        Assert.Equal("Dog bed", Shown(inspect, "InspectObject/TitleLabel"));
        Assert.Equal("Next upgrade: 50 credits", Shown(inspect, "InspectObject/CostLabel"));

        GameHost.Do("click UpgradeButton");
        Assert.Equal("Upgrade the Dog bed for 50 credits?", Shown(GameHost.Do("screen"), "EnsureUpgrade/QuestionLabel"));
        GameHost.Do("click ConfirmUpgradeButton");
        string upgraded = GameHost.Do("screen");
        Assert.Equal("Upgrade level 1", Shown(upgraded, "InspectObject/LevelLabel"));
        Assert.Contains("That looks lovely!", upgraded);
        Assert.Equal(10, GameCredit.Instance.InGameCredit);
        // The level saved under DogBedLevel is what the relaunch below reads back.
        Assert.Equal(1, PlayerPrefs.GetInt("DogBedLevel"));
        Assert.False(Model("DogBed_Level0"));
        Assert.True(Model("DogBed_Level1"));

        // The next level costs more than is left.
        GameHost.Do("wait 2");
        // With 10 credits left, the click opens the denied panel instead of the confirm question.
        GameHost.Do("click UpgradeButton");
        string denied = GameHost.Do("screen");
        Assert.Equal("You need 120 credits for this upgrade.", Shown(denied, "DeniedUpgrade/DeniedLabel"));
        Assert.Contains("we can't afford that yet", denied);
        GameHost.Do("click CancelUpgradeButton");
        GameHost.Do("click BackButton");
        GameHost.Do("wait 1.2");
        Assert.Contains("group Roaming", GameHost.Do("screen"));
        Assert.Equal(10, GameCredit.Instance.InGameCredit);

        // The next start finds the bed upgraded.
        GameHost.Launch();
        // After the relaunch, the wait lets the room load and pick the bed's model from the saved
        // level.
        GameHost.Do("wait 4");
        Assert.True(Model("DogBed_Level1"));
        Assert.False(Model("DogBed_Level0"));
    }

    [Fact]
    public void UpgradeClicksWaitForTheCameraCancelCostsNothingAndTheLastLevelOffersNoUpgrade()
    {
        // 20 credits, all spent by the rug's single upgrade, as the zero balance at the end shows.
        PlayerPrefs.SetInt("InGameCredit", 20);
        ToTheRoom(1f);
        GameHost.Do("tap Rug");
        // Clicked before the camera has settled: no question opens and the inspect group stays.
        GameHost.Do("click UpgradeButton");
        Assert.Contains("group InspectObject", GameHost.Do("screen"));

        GameHost.Do("wait 1.2");
        GameHost.Do("click UpgradeButton");
        GameHost.Do("click CancelUpgradeButton");
        Assert.Contains("group InspectObject", GameHost.Do("screen"));
        Assert.Equal(20, GameCredit.Instance.InGameCredit);
        // Cancel left both the credit and the saved rug level untouched.
        Assert.False(PlayerPrefs.HasKey("RugLevel"));

        GameHost.Do("click UpgradeButton");
        GameHost.Do("click ConfirmUpgradeButton");
        string top = GameHost.Do("screen");
        Assert.Equal("Fully upgraded", Shown(top, "InspectObject/MaxLevelLabel"));
        // At the top level the upgrade button and cost label are gone from the screen dump.
        Assert.DoesNotContain("UpgradeButton", top);
        Assert.DoesNotContain("CostLabel", top);
        Assert.Equal(0, GameCredit.Instance.InGameCredit);
    }
}

/*
 * Drives the room's reward buttons as a user does, then reads the HUD labels, the shop's jacket
 * tab and the saved values: each XP reward adds 50, a level's remainder carries over, and the
 * revert brings level and credit back to zero.
 */
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    [Fact]
    public void TheHudsRewardButtonsAddCreditXpAndLevelsItsLabelsFollowTheLevelUnlocksTheShopAndRevertUndoesItAll()
    {
        ToTheRoom(2f);
        string roaming = GameHost.Do("screen");
        // The gender label is checked against the main client's own profile, so either gender
        // passes.
        Assert.Equal(ClientManager.MainClient.Profile.m_Gender == Client.EGenderType.Male ? "Boy" : "Girl", Shown(roaming, "Roaming/ClientGenderLabel"));
        Assert.Equal("Level 0", Shown(roaming, "Roaming/LevelLabel"));

        GameHost.Do("click RewardXPButton");
        Assert.Equal("XP 50/100", Shown(GameHost.Do("screen"), "Roaming/XPLabel"));
        // Past the threshold, the rest is kept.
        GameHost.Do("click RewardXPButton");
        // The third reward makes 150: 100 is spent on level 1, and the 50 left shows against level
        // 1's threshold of 150.
        GameHost.Do("click RewardXPButton");
        roaming = GameHost.Do("screen");
        Assert.Equal("Level 1", Shown(roaming, "Roaming/LevelLabel"));
        Assert.Equal("XP 50/150", Shown(roaming, "Roaming/XPLabel"));
        // A level reward keeps the 50 XP; only the threshold rises, to 200.
        GameHost.Do("click RewardLevelButton");
        GameHost.Do("click RewardCreditButton");
        GameHost.Do("wait 6");
        roaming = GameHost.Do("screen");
        Assert.Equal("Level 2", Shown(roaming, "Roaming/LevelLabel"));
        Assert.Equal("XP 50/200", Shown(roaming, "Roaming/XPLabel"));
        Assert.Equal("100", Shown(roaming, "Roaming/CreditLabel"));

        // The level 2 jacket is for sale.
        GameHost.Do("tap ShopCounter");
        GameHost.Do("wait 1.2");
        GameHost.Do("click UseButton");
        GameHost.Do("click ShoppingTab");
        // The tab click's reply and the following screen are searched together for the item and
        // any lock label.
        string jackets = GameHost.Do("click JacketsTab") + GameHost.Do("screen");
        Assert.Contains("Item [0002 000120 Rain Jacket]", jackets);
        Assert.DoesNotContain("LockedLabel", jackets);
        GameHost.Do("click QuitButton");
        GameHost.Do("wait 2");

        GameHost.Do("click RevertButton");
        Assert.Equal(0, PlayerLevel.Instance.Level);
        Assert.Equal(0, PlayerPrefs.GetInt("InGameCredit"));
    }
}

using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    static TimeSpan Lease(string screen)
    {
        string[] hms = Shown(screen, "Roaming/LeaseLabel").Substring("Lease ".Length).Split(':');
        return new TimeSpan(int.Parse(hms[0]), int.Parse(hms[1]), int.Parse(hms[2]));
    }

    [Fact]
    public void AClientArrivesByNameThenTheNextStartFindsItBackWithTheLeaseLeft()
    {
        int errors = Debug.ErrorCount;
        GameHost.Launch();
        Assert.StartsWith("scene Splash", GameHost.Do("screen"));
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
        Assert.InRange(leftNow, left - TimeSpan.FromSeconds(10), left);
        Assert.Equal(errors, Debug.ErrorCount);
    }
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class VOTests : GameTest
{
    [Fact]
    public void ALinePlayingBlocksTheNextUntilItEndsAndAnOverrideCutsIt()
    {
        GameHost.Launch();
        GameHost.Do("click StartButton");
        GameHost.Do("wait 3");
        Assert.True(VOEventController.IsPlaying);
        var finished = new List<string>();
        VOEventController.OnFinish = data => { finished.Add(data.DialogueKey); return false; };

        Assert.Equal(EVOEventError.BLOCKED, VOEventController.PlayEvent("PuppyRevisited"));
        Assert.Contains("Hello! I'm staying", GameHost.Do("screen"));

        Assert.Equal(EVOEventError.OK, VOEventController.PlayEvent("PuppyRevisited", true));
        Assert.Empty(finished);
        Assert.True(VOEventController.TimeRemaining > 0f);
        Engine.Step();
        Assert.Equal(new[] { "PuppyArrived_<Type>" }, finished);
        Assert.Contains("I'm back!", GameHost.Do("screen"));

        Engine.Run(VOEventController.TimeRemaining + 0.5f);
        Assert.False(VOEventController.IsPlaying);
        Assert.Equal(new[] { "PuppyArrived_<Type>", "PuppyRevisited_<Type>" }, finished);
        VOEventController.OnFinish = null;
    }
}

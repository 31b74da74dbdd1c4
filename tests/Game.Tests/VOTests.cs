/*
 * Drives the voice-over controller through the game host and checks what it plays, blocks or
 * skips. One test shows that a forced line cuts the playing one, and that the cut line's finish
 * callback runs a step later, before the new line's. The other samples idle lines in the room. It
 * checks their sound, speech animation and subtitle lifetime, warnings for unknown keys, and that
 * idle lines stop once the options screen is open.
 */
using System.Collections.Generic;
using System.Linq;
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
        // Three seconds after start, the arrival line is already playing.
        Assert.True(VOEventController.IsPlaying);
        var finished = new List<string>();
        VOEventController.OnFinish = data => { finished.Add(data.DialogueKey); return false; };

        // Without the force flag the request is refused and the current subtitle stays on screen.
        Assert.Equal(EVOEventError.BLOCKED, VOEventController.PlayEvent("PuppyRevisited"));
        Assert.Contains("Hello! I'm staying", GameHost.Do("screen"));

        Assert.Equal(EVOEventError.OK, VOEventController.PlayEvent("PuppyRevisited", true));
        // The forced request returns at once, but the cut line is not reported finished until the
        // next engine step.
        Assert.Empty(finished);
        Assert.True(VOEventController.TimeRemaining > 0f);
        Engine.Step();
        Assert.Equal(new[] { "PuppyArrived_<Type>" }, finished);
        Assert.Contains("I'm back!", GameHost.Do("screen"));

        // Half a second past the remaining time lets the forced line end on its own, so both keys
        // arrive in order.
        Engine.Run(VOEventController.TimeRemaining + 0.5f);
        Assert.False(VOEventController.IsPlaying);
        Assert.Equal(new[] { "PuppyArrived_<Type>", "PuppyRevisited_<Type>" }, finished);
        // The hook is static, so clearing it keeps later tests from adding to this list.
        VOEventController.OnFinish = null;
    }

    [Fact]
    public void InTheRoomTheDogsIdleLinesArePickedByWhatItNeedsEachWithItsSoundAnimationAndSubtitleForItsLength()
    {
        // All the shop has unlocked already bought.
        PlayerPrefs.SetInt("HatRedPurchased", 1);
        PlayerPrefs.SetInt("HatTopPurchased", 1);
        ToTheRoom(2f);
        string[] idle = { "IdleBath", "IdleBrush", "IdleFood", "IdleWee", "IdleUpgrade", "IdleShop" };
        var picked = new HashSet<string>();
        // Thirty forced picks give enough samples to expect more than two distinct lines.
        for (int i = 0; i < 30; i++)
        {
            Assert.Equal(EVOEventError.OK, VOEventController.PlayNextEvent(true));
            GameHost.Do("wait 0.02");
            string text = Shown(GameHost.Do("screen"), "Roaming/DialoguePlayer/DialogueLabel");
            // Single throws unless the subtitle matches exactly one idle key.
            picked.Add(idle.Single(uid => Localization.Localize(uid) == text));
        }
        // Nothing in the shop to buy, so no shop hint.
        Assert.DoesNotContain("IdleShop", picked);
        Assert.True(picked.Count > 2, string.Join(",", picked));

        Client dog = ClientManager.MainClient;
        Assert.True(dog.GetComponent<AudioSource>().isPlaying);
        Animation anim = dog.transform.GetChild(0).animation;
        Assert.Contains(anim.Cast<AnimationState>(), s => s.name.StartsWith("sp_lab_gen_speech") && anim.IsPlaying(s.name));
        // Invariant culture keeps a dot as the decimal point in the wait command.
        GameHost.Do("wait " + (VOEventController.TimeRemaining + 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Assert.False(VOEventController.IsPlaying);
        Assert.DoesNotContain("DialogueLabel", GameHost.Do("screen"));

        // An unknown line is skipped with a warning; the camera away from the room takes its idle lines away.
        var log = new List<string>();
        Debug.Listener = log.Add;
        Assert.Equal(EVOEventError.FAILED_TO_FIND, VOEventManager.PlayEvent("NoSuchLine", true));
        Assert.Equal(EVOEventError.FAILED_TO_FIND, VOEventManager.PlayEventAfterDelay("NoQueuedLine", 1f));
        Debug.Listener = null;
        Assert.Contains("Warning: VO event 'NoSuchLine' not found: skipped", log);
        Assert.Contains("Warning: VO event 'NoQueuedLine' not found: skipped", log);
        GameHost.Do("swipe left");
        GameHost.Do("wait 3");
        // After the swipe, idle lines can still play.
        Assert.Equal(EVOEventError.OK, VOEventController.PlayNextEvent(true));
        GameHost.Do("click OptionsButton");
        GameHost.Do("wait 3");
        Assert.Equal(EVOEventError.FAILED_TO_FIND, VOEventController.PlayNextEvent(true));
    }
}

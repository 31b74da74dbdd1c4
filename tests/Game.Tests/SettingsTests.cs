/*
 * Drives the game through GameHost text commands to check the options screens, pausing, saved
 * toggles and sliders, and diagnostics such as the FPS counter and the animation log. Each test
 * first reaches the room through the inherited ToTheRoom, and most then open the options.
 * Assertions read the dump returned by the "screen" command, often through Shown, and check
 * PlayerPrefs directly to see what was saved. Where warnings or notifications must be checked,
 * Debug.Listener is pointed at a list and set back to null afterwards, so later output is not
 * captured.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
    /// <summary>
    /// Reads the current target of the CameraTargetController on Camera.main; tests compare its
    /// name, such as CT_Options or CT_Room, to see where the camera has settled.
    /// </summary>
    static CameraTarget CameraOn()
    {
        return Camera.main.GetComponent<CameraTargetController>().CurrentTarget;
    }

    /// <summary>The room showing, then the options opened and the camera settled on them.</summary>
    static void ToTheOptions()
    {
        ToTheRoom(1f);
        GameHost.Do("click OptionsButton");
        // Three seconds of game time let the camera move to the options view finish before the
        // test touches the screen.
        GameHost.Do("wait 3");
    }

    [Fact]
    public void OptionsOpenOverTheirViewHelpGoesBackToThemAndBackReturnsToTheRoom()
    {
        ToTheRoom(2f);
        GameHost.Do("click OptionsButton");
        // Asked again while the camera moves: refused, the screen stays.
        GameHost.Do("click Options/BackButton");
        // After the wait the camera has reached CT_Options, so the Back click sent during the move
        // had no effect.
        GameHost.Do("wait 3");
        Assert.Contains("group Options", GameHost.Do("screen"));
        Assert.Equal("CT_Options", CameraOn().name);

        GameHost.Do("click HelpButton");
        Assert.Contains("group Help", GameHost.Do("screen"));
        // No literal "<name>" placeholder may be left in the help text.
        Assert.DoesNotContain("<name>", GameHost.Do("screen"));
        GameHost.Do("click Help/BackButton");
        Assert.Contains("group Options", GameHost.Do("screen"));

        GameHost.Do("click Options/BackButton");
        // Back also moves the camera, so the same wait is needed before checking CT_Room.
        GameHost.Do("wait 3");
        Assert.Contains("group Roaming", GameHost.Do("screen"));
        Assert.Equal("CT_Room", CameraOn().name);

        var log = new List<string>();
        Debug.Listener = log.Add;
        // An unknown group name makes SwitchToGroup return false and log a warning, and the
        // current group stays showing.
        Assert.False(GUIController.SwitchToGroup("Nowhere"));
        Debug.Listener = null;
        Assert.Contains("Warning: Failed to find the GUI group name 'Nowhere'", log);
        Assert.Contains("group Roaming", GameHost.Do("screen"));

        // A slot of the room's group left empty is passed over with a warning as the room's group is put away.
        GUIController.FindGroup("Roaming").m_GUIObjects.Add(null);
        // The null slot added to the Roaming group's list is met when the Options button puts that
        // group away; the switch still completes.
        Debug.Listener = log.Add;
        GameHost.Do("click OptionsButton");
        Debug.Listener = null;
        Assert.Contains("Warning: An empty GUIObj detected in GUIGroup 'Roaming'", log);
        Assert.Contains("group Options", GameHost.Do("screen"));
    }

    [Fact]
    public void ThePauseButtonStopsTheLeaseUnderThePausedScreenAndResumeRestoresTime()
    {
        ToTheRoom(1f);
        string before = Shown(GameHost.Do("screen"), "Roaming/LeaseLabel");
        GameHost.Do("click PauseButton");
        // Pausing sets Time.timeScale to 0, so the 3 seconds waited next do not count the lease
        // down.
        Assert.Equal(0f, Time.timeScale);
        GameHost.Do("wait 3");
        string paused = GameHost.Do("screen");
        Assert.Contains("group RoomPaused", paused);
        // The paused screen does not offer the room's Options button.
        Assert.DoesNotContain("OptionsButton", paused);

        GameHost.Do("click ResumeButton");
        Assert.Equal(1f, Time.timeScale);
        // Right after resuming, the lease still reads what it did before the pause; only the 3
        // seconds at normal time change it.
        Assert.Equal(before, Shown(GameHost.Do("screen"), "Roaming/LeaseLabel"));
        GameHost.Do("wait 3");
        Assert.NotEqual(before, Shown(GameHost.Do("screen"), "Roaming/LeaseLabel"));
    }

    [Fact]
    public void SubtitlesAndNotificationsSwitchedOffAreSavedAndStayOffOnTheNextStart()
    {
        ToTheOptions();
        var log = new List<string>();
        // Captured so the notification message logged by the next start can be found.
        Debug.Listener = log.Add;
        GameHost.Do("click SubtitlesToggle");
        GameHost.Do("click NotificationsToggle");
        string options = GameHost.Do("screen");
        Assert.Contains("Options/SubtitlesToggle/Off: Off", options);
        Assert.Contains("Options/NotificationsToggle/Off: Off", options);
        // Turning subtitles off saves SubtitlesActive as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("SubtitlesActive"));

        // A new process starts with subtitles on.
        VOEventController.ToggleEnabledAll<VODialogue>(true);
        // Drops messages from the first run, so log.Last only sees what the relaunch logs.
        log.Clear();
        GameHost.Launch();
        GameHost.Do("click StartButton");
        GameHost.Do("wait 3");
        Debug.Listener = null;
        string arrived = GameHost.Do("screen");
        // Dialogue voice plays, yet no DialogueLabel shows: the saved subtitle setting is applied
        // on the new start.
        Assert.True(VOEventController.IsPlaying);
        Assert.DoesNotContain("DialogueLabel", arrived);
        Assert.Equal("Notifications disabled", log.Last(l => l.StartsWith("Notifications")));
        VOEventController.ToggleEnabledAll<VODialogue>(true);
    }

    [Fact]
    public void DraggingTheMusicAndSoundSlidersSetsTheVolumesAndTheSavedValuesComeBack()
    {
        ToTheOptions();
        // Each slider is dragged left; the asserted results are 0.50 for music after 100 and 0.25
        // for sound after 150.
        GameHost.Do("drag MusicSlider -100 0 0.3");
        GameHost.Do("drag SFXSlider -150 0 0.3");
        string options = GameHost.Do("screen");
        Assert.Equal("0.50", Shown(options, "Options/MusicSlider"));
        Assert.Equal("0.25", Shown(options, "Options/SFXSlider"));
        // Music volume goes to the music AudioSource and sound volume to NGUITools.soundVolume,
        // compared to three decimal places.
        Assert.Equal(0.5f, VolumeController.instance.m_MusicSource.volume, 3);
        Assert.Equal(0.25f, NGUITools.soundVolume, 3);

        // The next start: the client is back, straight to the room.
        BackToTheRoom();
        GameHost.Do("click OptionsButton");
        GameHost.Do("wait 3");
        options = GameHost.Do("screen");
        // After the restart the sliders show the saved values and the music source has them
        // applied again.
        Assert.Equal("0.50", Shown(options, "Options/MusicSlider"));
        Assert.Equal("0.25", Shown(options, "Options/SFXSlider"));
        Assert.Equal(0.5f, VolumeController.instance.m_MusicSource.volume, 3);
    }

    [Fact]
    public void TheOptionsTitleTakesItsLanguagesScaleTheFpsCountsAndTheDogsAnimationIsLoggedUpToItsCap()
    {
        ToTheRoom(3f);
        string roaming = GameHost.Do("screen");
        // At a steady 0.02 s frame the counter shows 50 fps as average, minimum and maximum alike.
        Assert.Equal("50.00", Shown(roaming, "Roaming/FPS/FPS_Average"));
        Assert.Equal("[50.00, 50.00]", Shown(roaming, "Roaming/FPS/FPS_MinMax"));
        // Slower frames (25 fps): the next average is theirs alone.
        for (int i = 0; i < 6; i++) Engine.Step(0.04f);
        // Six steps of 0.04 s give 1 / 0.04 = 25 fps; the average equals that exactly, so none of
        // the earlier 50 fps frames is in it.
        Assert.Equal("25.00", Shown(GameHost.Do("screen"), "Roaming/FPS/FPS_Average"));

        GameHost.Do("click OptionsButton");
        Transform title = GameHost.FindActive("Options/TitleLabel").transform;
        // In English the options title takes the scale OptionsPart gives for English.
        Assert.Equal(OptionsPart.EnglishTitleScale, title.localScale.x, 3);

        // The pending animation messages include the dog's state entry; fetching them empties the
        // list, so the second call returns null.
        Assert.Contains(CustomLog.GetPendingAnimMessages(), m => m.messageString.Contains("OnStateEnter of AnimState"));
        Assert.Null(CustomLog.GetPendingAnimMessages());
        for (int i = 0; i < CustomLog.MAX_ANIM_MESSAGES; i++) CustomLog.LogAnim("more");
        // Logging exactly MAX_ANIM_MESSAGES into the emptied list leaves the count at that cap.
        Assert.Equal(CustomLog.MAX_ANIM_MESSAGES, CustomLog.GetAnimMessagesCount());
        var log = new List<string>();
        Debug.Listener = log.Add;
        CustomLog.Log("not shown");
        Debug.Listener = null;
        // CustomLog.Log sends nothing to Debug here, so the captured list stays empty.
        Assert.Empty(log);
    }
}

using UnityEngine;
using Xunit;

public class PauseTests : GameTest
{
    [Fact]
    public void PauseButtonStopsTimeAndTheSecondPressRestoresIt()
    {
        var button = new GameObject("PauseButton");
        button.AddComponent<BS_SetPause>().m_Type = BS_SetPause.ESetType.Toggle;
        Time.timeScale = 0.5f;

        NGUIEvents.Tap(button);
        Assert.Equal(0f, Time.timeScale);
        float before = Time.time;
        Engine.Run(1f);
        Assert.Equal(before, Time.time);

        NGUIEvents.Tap(button);
        Assert.Equal(0.5f, Time.timeScale);
        Engine.Run(1f);
        Assert.True(Time.time > before);
    }
}

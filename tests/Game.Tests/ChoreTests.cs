using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ChoreTests : GameTest
{
    // Strokes in the chore's view: across the dog (in the middle of the screen), and down the screen's left edge, off it.
    const string OverTheDog = "drag 420 384 640 384 2.5";
    const string OffTheDog = "drag 100 100 100 700 2.5";
    static int Credit() { return int.Parse(Shown(GameHost.Do("screen"), "Roaming/CreditLabel")); }

    static float Value(ChoreObjectInfo.EChoreType type)
    {
        bool refused;
        return ClientManager.MainClient.Profile.GetChoreValue(type, out refused);
    }

    /// <summary>The screens shown over the seconds (the award feed's notices come one after another).</summary>
    static string Watch(float seconds)
    {
        string seen = "";
        for (float t = 0f; t < seconds; t += 0.25f)
        {
            GameHost.Do("wait 0.25");
            seen += GameHost.Do("screen") + "\n";
        }
        return seen;
    }

    /// <summary>
    /// The chore's tool is drawn at its widget's point on screen, its depth in front of the camera (the stations stand
    /// away from the world's origin); within the view's small sway, which moves the camera after the tool is placed.
    /// </summary>
    static void AssertToolUnderWidget(string tool, string widget)
    {
        GameObject ui = GameHost.FindActive(widget);
        Vector3 at = ui.transform.localPosition / NGUITools.FindInParents<UIRoot>(ui).pixelSizeAdjustment;
        Vector3 seen = Camera.main.WorldToScreenPoint(GameHost.FindActive(tool).transform.position);
        Assert.InRange(seen.x - at.x, -20f, 20f);
        Assert.InRange(seen.y - at.y, -20f, 20f);
        Assert.Equal(5.0f, seen.z, 1);
    }

    /// <summary>A whole bath: a stroke over the dog for each stage, with the pause the stage change takes.</summary>
    static void Bath()
    {
        for (int stage = 0; stage < 3; stage++)
        {
            GameHost.Do(OverTheDog);
            GameHost.Do("wait 1.2");
        }
    }

    [Fact]
    public void ABathScrubbedOverTheDogThroughItsThreeStagesPaysAndIsSavedInTheClientsProfile()
    {
        int errors = Debug.ErrorCount;
        ToTheRoom(1.5f);
        Assert.Contains("group ChoreBathing", Use("Bath"));

        // A stroke off the dog does no stage: two strokes over it leave the bath unfinished.
        GameHost.Do(OffTheDog);
        GameHost.Do(OverTheDog);
        GameHost.Do("wait 1.2");
        GameHost.Do(OverTheDog);
        GameHost.Do("wait 1.2");
        Assert.Contains("group ChoreBathing", GameHost.Do("screen"));

        GameHost.Do(OverTheDog);
        GameHost.Do("wait 1.2");
        Assert.Contains("Squeaky clean!", WaitFor("Squeaky clean!"));
        string seen = Watch(5f);
        Assert.Contains("group Roaming", seen);
        Assert.Contains("Bath time! Credits", seen);
        Assert.Contains("+Bath bonus Credits", seen);
        Assert.Contains("Bath time! XP", seen);
        Assert.True(Credit() > 0);
        Assert.NotEqual("XP 0/100", Shown(GameHost.Do("screen"), "Roaming/XPLabel"));
        // Bathed to the full (and worn down a little since): the value saved in the profile.
        Assert.InRange(Value(ChoreObjectInfo.EChoreType.Bathing), 0.9f, 1.0f);
        Assert.Equal(1.0f, PlayerPrefs.GetFloat(ClientManager.kMainClientTag + "ChoreAwardsBathing"), 1);
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void BrushingStrokesOffTheDogDoNothingThenStrokesOverItFinishTheChore()
    {
        ToTheRoom(1.5f);
        Assert.Contains("group ChoreBrushing", Use("Brush"));
        GameHost.Do(OffTheDog);
        GameHost.Do(OffTheDog);
        GameHost.Do("click ChoreBackButton");
        GameHost.Do("wait 1");
        Assert.Contains("still a few tangles", GameHost.Do("screen"));
        Assert.DoesNotContain("Credits", Watch(3f));
        Assert.Equal(0, Credit());

        Use("Brush");
        GameHost.Do("drag 400 384 660 384 1.2");
        AssertToolUnderWidget("BrushTool(Clone)", "ChoreTool4Way");
        GameHost.Do("drag 660 384 400 384 1.2");
        Assert.Contains("My fur looks lovely!", WaitFor("My fur looks lovely!"));
        Assert.Contains("Brushed! Credits", Watch(5f));
        Assert.True(Credit() > 0);
        Assert.InRange(Value(ChoreObjectInfo.EChoreType.Brushing), 0.9f, 1.1f);
    }

    [Fact]
    public void AChoreTheDogDoesNotNeedIsRefusedWithItsLineAndNoPoints()
    {
        ToTheRoom(1.5f);
        ClientManager.MainClient.Profile.AwardPoints(ChoreObjectInfo.EChoreType.Bathing, 1.0f);
        float value = Value(ChoreObjectInfo.EChoreType.Bathing);

        string refusing = Use("Bath");
        Assert.Contains("group PrepareTask", refusing);
        Assert.Contains("No bath for me", refusing);
        Assert.DoesNotContain("Credits", Watch(4f));
        Assert.Contains("group Roaming", GameHost.Do("screen"));
        Assert.Equal(0, Credit());
        Assert.True(Value(ChoreObjectInfo.EChoreType.Bathing) <= value);
    }

    [Fact]
    public void ADoneChoreIsRefusedUntilTheLeaseHasWornItDownAndTheAllowanceBackUp()
    {
        ToTheRoom(1.5f);
        Client.C_Profile profile = ClientManager.MainClient.Profile;
        bool refused, allowanceRefused;
        profile.GetChoreValue(ChoreObjectInfo.EChoreType.Brushing, out refused);
        profile.GetAllowanceValue(ChoreObjectInfo.EChoreType.Brushing, out allowanceRefused);
        Assert.False(refused || allowanceRefused);

        float value = profile.GetChoreValue(ChoreObjectInfo.EChoreType.Brushing, out refused);
        profile.AwardPoints(ChoreObjectInfo.EChoreType.Brushing, 1.0f - value);
        profile.GetChoreValue(ChoreObjectInfo.EChoreType.Brushing, out refused);
        Assert.Equal(0.0f, profile.GetAllowanceValue(ChoreObjectInfo.EChoreType.Brushing, out allowanceRefused), 2);
        Assert.True(refused && allowanceRefused);

        // Half the lease later the dog needs brushing again (its chore count is at least one a lease).
        ClientManager.Timer.Advance(System.TimeSpan.FromSeconds(profile.m_LeaseTime.TotalSeconds / 2));
        GameHost.Do("wait 0.1");
        profile.GetChoreValue(ChoreObjectInfo.EChoreType.Brushing, out refused);
        profile.GetAllowanceValue(ChoreObjectInfo.EChoreType.Brushing, out allowanceRefused);
        Assert.False(refused || allowanceRefused);
    }

    [Fact]
    public void OneBathAwardsNoMoreThanTheLevelsUseCap()
    {
        ToTheRoom(1.5f);
        PlayerLevel.Instance.Level = 6;
        float cap = PlayerLevel.GetCurrentLevelData().GetUseCap(ChoreObjectInfo.EChoreType.Bathing);
        Assert.True(cap < 1.0f);
        float before = Value(ChoreObjectInfo.EChoreType.Bathing);
        Assert.True(1.0f - before > cap);

        Use("Bath");
        Bath();
        Assert.Contains("Squeaky clean!", WaitFor("Squeaky clean!"));
        WaitForGroup(ClientManager.kRoamingGUIName);
        // The value wears down a little over the bath.
        Assert.InRange(Value(ChoreObjectInfo.EChoreType.Bathing) - before, cap - 0.05f, cap);
    }

    [Fact]
    public void TheBathsToolFollowsTheFingerEachStageLeavesItsSplashAndAToolWidgetOutsideTheUIRootStillFinishes()
    {
        int errors = Debug.ErrorCount;
        ToTheRoom(1.5f);
        BathingChoreMain bath = Object.FindObjectOfType<BathingChoreMain>();
        // Each stage's tool leaves the same splash where it was put away.
        ParticleSystem splash = SceneBuilder.Prefab("Splash").AddComponent<ParticleSystem>();
        splash.gameObject.AddComponent<MeshRenderer>();
        foreach (BathingChoreMain.BathingStateData stage in new[] { bath.m_ShowerData, bath.m_LatherData, bath.m_RinseData })
            stage.m_ToolDestroyedPrefab = splash;
        // Whether each splash object in the scene plays its effect.
        System.Func<bool[]> splashes = () => System.Array.FindAll(Object.FindObjectsOfType<GameObject>(), go => go.name == "Splash(Clone)")
            .Select(go => go.GetComponent<ParticleSystem>() != null && go.GetComponent<ParticleSystem>().isPlaying).ToArray();

        Use("Bath");
        GameHost.Do(OverTheDog);
        GameHost.Do("wait 1.2");
        AssertToolUnderWidget("BathLatherTool(Clone)", "ChoreTool");
        // The tool widget taken out from under the UI root: the next stage's tool finds none.
        GameHost.FindActive("ChoreTool").transform.parent = null;

        // The second stage's splash plays, the first's object reused (no object left without its effect).
        GameHost.Do(OverTheDog);
        Assert.Equal(new[] { true }, splashes());
        GameHost.Do("wait 1.2");
        GameHost.Do(OverTheDog);
        Assert.Contains("Squeaky clean!", WaitFor("Squeaky clean!"));
        Assert.Equal(new[] { true }, splashes());
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void WithNoMarkersForTheDogABackPressedDuringTheInspectionsOutroDoesNotEndTheNextAndTheChoreStarts()
    {
        ToTheRoom(1.5f);
        BathingChoreMain bath = Object.FindObjectOfType<BathingChoreMain>();
        ChoreObjectInfo info = bath.GetComponent<ChoreObjectInfo>();
        // Neither the inspection's view nor the chore's has a marker for the dog: it stays where it is.
        bath.m_ChoreCameraTarget.m_PlayerMarker = null;
        Animation dog = ClientManager.MainClient.GetComponentInChildren<Animation>();
        info.m_IntoInspect = SceneBuilder.AddClip(dog, "inspect_in", 0.5f, WrapMode.Once);
        info.m_OutOfInspect = SceneBuilder.AddClip(dog, "inspect_out", 5.0f, WrapMode.Once);

        GameHost.Do("tap Bath");
        GameHost.Do("wait 1.5");
        GameHost.Do("click BackButton");
        GameHost.Do("wait 1.5");
        // Tapped again and backed out of while the outro still plays.
        GameHost.Do("tap Bath");
        GameHost.Do("wait 1.5");
        GameHost.Do("click BackButton");
        GameHost.Do("wait 3");
        Assert.Contains("group ChoreBathing", Use("Bath"));
    }
}

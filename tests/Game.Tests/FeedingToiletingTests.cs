using UnityEngine;
using Xunit;

public class FeedingToiletingTests : GameTest
{
    // Pulls in the feeding chore's view, from each dispenser's place on screen: the food one right and up, the water
    // one left and up (the way out); the food one left and down (the way in); and from the floor between them.
    const string PullFood = "drag 240 310 340 410 0.5";
    const string PullWater = "drag 785 310 685 410 0.5";
    const string PushFood = "drag 240 310 140 210 0.5";
    const string PullFromTheFloor = "drag 512 60 612 160 0.5";

    /// <summary>The first client welcomed, its station tapped and used: the chore's group showing.</summary>
    static string StartChore(string station)
    {
        ToTheRoom(1.5f);
        return UseStation(station);
    }

    /// <summary>The station tapped and used from the room (GameTest.Use), the chore settled: the chore's group showing.</summary>
    static string UseStation(string station)
    {
        Use(station);
        GameHost.Do("wait 2.5");
        return GameHost.Do("screen");
    }

    static bool Shown(string name) { return GameHost.FindActive(name) != null; }

    /// <summary>How full the bowl shows: its fill clip's place (scrubbed by the fill level).</summary>
    static float Fill(string bowl) { return GameHost.FindActive(bowl).GetComponent<Animation>()[bowl + "Fill"].normalizedTime; }

    static bool Playing(string sound)
    {
        foreach (AudioSource s in Object.FindObjectsOfType<AudioSource>())
        {
            if (s.isPlaying && s.clip != null && s.clip.name == sound) return true;
        }
        return false;
    }

    [Fact]
    public void PullingBothDispensersFeedsAndWatersTheDogThenPaysOnceTheyHaveRetracted()
    {
        int errors = Debug.ErrorCount;
        ToTheRoom(1.5f);
        // Bowls whose fill clips last half a second: they still empty over the eat and drink times.
        FeedingChoreMain feeding = Object.FindObjectOfType<FeedingChoreMain>();
        feeding.m_FoodActionAnim.length = feeding.m_WaterActionAnim.length = 0.5f;
        string chore = UseStation("Feeding");
        Assert.Contains("group ChoreFeeding", chore);
        Assert.Contains("FeedingChoreExtras/FoodArrow/Label: Pull the food out", chore);

        GameHost.Do(PullFood);
        GameHost.Do(PullWater);
        GameHost.Do("wait 1.5");
        Assert.True(Shown("FoodBowl") && Shown("WaterBowl"));
        Assert.True(ClientManager.MainClient.GetComponentInChildren<Animation>().IsPlaying("feed_eat"));
        // Eaten and drunk, the end waits for the dispensers still sliding back in: no points yet.
        Assert.Contains("group PrepareTask", WaitFor("group PrepareTask", 8f));
        Assert.Equal(0, GameCredit.Instance.InGameCredit);
        // The bowls emptied over the eat and drink times, whatever their fill clips' lengths: the clips back at their start.
        Assert.Equal(0f, Fill("FoodBowl"), 2);
        Assert.Equal(0f, Fill("WaterBowl"), 2);

        Assert.Contains("Yum, that hit the spot!", WaitFor("Yum", 8f));
        string room = WaitFor("group Roaming", 4f);
        Assert.Contains("Fed and watered! Credits", room);
        // The chore brought the dog's value up to full (its award a touch over 1, as the value had fallen since the start).
        Assert.InRange(PlayerPrefs.GetFloat(ClientManager.kMainClientTag + "ChoreAwardsFeeding"), 0.99f, 1.1f);
        Assert.False(Shown("FoodDispenser") || Shown("WaterDispenser"));
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void BackingOutUnfedPaysNothingAndAPushInOrAPullOffTheDispensersFillsNothing()
    {
        Assert.Contains("button ChoreBackButton", StartChore("Feeding"));
        GameHost.Do("click ChoreBackButton");
        Assert.Contains("But I'm still hungry", WaitFor("still hungry", 3f));
        Assert.Contains("group Roaming", WaitFor("group Roaming", 5f));
        Assert.Equal(0, GameCredit.Instance.InGameCredit);

        GameHost.Do("wait 1.5");
        GameHost.Do("tap Feeding");
        GameHost.Do("wait 1.5");
        GameHost.Do("click UseButton");
        GameHost.Do("wait 4");
        GameHost.Do(PushFood);
        GameHost.Do(PullFromTheFloor);
        GameHost.Do("wait 2");
        string screen = GameHost.Do("screen");
        Assert.Contains("group ChoreFeeding", screen);
        Assert.Contains("FoodArrow/Label", screen);
        Assert.False(Shown("FoodBowl") || Shown("WaterBowl"));
    }

    [Fact]
    public void SwipingTheBackDoorOpenLetsTheDogOutAndBackThenSwipingItShutPays()
    {
        int errors = Debug.ErrorCount;
        string chore = StartChore("BackDoor");
        Assert.Contains("group ChoreToileting", chore);
        Assert.Contains("OpenArrow/Label: Swipe right to open the door", chore);
        Vector3 inside = ClientManager.MainClient.transform.position;

        GameHost.Do("swipe right");
        // The door's clips call its script (animation events): its sounds, and the view's jolt as it shuts.
        Assert.True(Playing("DoorOpen"));
        Assert.Contains("Out I go!", WaitFor("Out I go!", 2f));
        GameHost.Do("wait 1.5");
        float outside = ClientManager.MainClient.transform.position.z;
        Assert.True(outside < inside.z - 10f);

        Assert.Contains("CloseArrow/Label: Swipe left to shut the door", WaitFor("CloseArrow", 16f));
        Assert.True(Vector3.Distance(ClientManager.MainClient.transform.position, inside) < 1f);
        GameHost.Do("swipe left");
        Assert.True(Playing("DoorClose"));
        string room = WaitFor("Wee break! Credits", 4f);
        Assert.Contains("group Roaming", room);
        Assert.Contains("Wee break! Credits", room);
        // The chore brought the dog's value up to full (its award a touch over 1, as the value had fallen since the start).
        Assert.InRange(PlayerPrefs.GetFloat(ClientManager.kMainClientTag + "ChoreAwardsToileting"), 0.99f, 1.1f);
        Assert.NotNull(Camera.main.GetComponent<Shake>());
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void ASwipeTheWrongWayNeitherOpensNorShutsTheDoor()
    {
        StartChore("BackDoor");
        Animation door = GameHost.FindActive("BackDoor/Door").GetComponent<Animation>();
        GameHost.Do("swipe left");
        GameHost.Do("swipe up");
        GameHost.Do("wait 1");
        string screen = GameHost.Do("screen");
        Assert.Contains("OpenArrow/Label", screen);
        Assert.Contains("button ChoreBackButton", screen);
        Assert.False(door.isPlaying);

        GameHost.Do("swipe right");
        WaitFor("CloseArrow", 16f);
        GameHost.Do("swipe right");
        GameHost.Do("wait 1.5");
        screen = GameHost.Do("screen");
        Assert.Contains("group ChoreToileting", screen);
        Assert.Contains("CloseArrow/Label", screen);
        Assert.False(door.IsPlaying("DoorClose"));
    }

    [Fact]
    public void WithNoIdleClipAndNoYardMarkerTheBackDoorChoreStillRunsThrough()
    {
        ToTheRoom(1.5f);
        ToiletingChoreMain toileting = Object.FindObjectOfType<ToiletingChoreMain>();
        toileting.m_OnIdleAnimation = null;
        toileting.m_OutsideTargetMarker = null;
        Assert.Contains("group ChoreToileting", UseStation("BackDoor"));
        GameHost.Do("swipe right");
        Assert.Contains("CloseArrow/Label", WaitFor("CloseArrow", 16f));
        GameHost.Do("swipe left");
        Assert.Contains("Wee break! Credits", WaitFor("Wee break! Credits", 4f));
    }
}

using UnityEngine;
using Xunit;

public class DogWalkTests : GameTest
{
    /// <summary>The dog stands on the marker (within a unit), facing as it does.</summary>
    internal static void OnMarker(string marker)
    {
        Transform dog = ClientManager.MainClient.transform;
        Transform spot = GameHost.FindActive(marker).transform;
        Assert.True(Vector3.Distance(dog.position, spot.position) < 1f, "dog at " + dog.position + ", " + marker + " at " + spot.position);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(dog.eulerAngles.y, spot.eulerAngles.y)) < 5f, "dog facing " + dog.eulerAngles.y);
    }

    [Fact]
    public void TheDogWalksInToItsMarkersAndTurnsOffToTheClosetsSpot()
    {
        int errors = Debug.ErrorCount;
        GameHost.Launch();
        GameHost.Do("click StartButton");
        GameHost.Do("wait 3");
        OnMarker("M_ArriveLeave");
        for (int i = 0; i < 3; i++) GameHost.Do("click ContinueButton");
        GameHost.Do("wait 4");
        OnMarker("M_Room");

        // Off to the side behind it: a turning start, the long end turning back to the spot's facing.
        GameHost.Do("tap Wardrobe");
        GameHost.Do("wait 1.2");
        GameHost.Do("click UseButton");
        GameHost.Do("wait 5");
        Assert.Contains("group Dressup", GameHost.Do("screen"));
        OnMarker("M_Dressup");
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void ATargetStraightAheadTakenAsTheDogSetsOffIsWalkedToWithoutAStall()
    {
        ToTheRoom(1.5f);
        GameHost.Do("tap BackDoor");
        GameHost.Do("wait 1.5");
        GameHost.Do("click UseButton");
        GameHost.Do("wait 4");
        GameHost.Do("swipe right");
        GameHost.Do("wait 14");
        // Shut: the dog sets off from the door back to the room; the closet's spot, ahead of it, comes while it starts.
        GameHost.Do("swipe left");
        GameHost.Do("wait 2.5");
        GameHost.Do("tap Wardrobe");
        GameHost.Do("wait 1.2");
        GameHost.Do("click UseButton");
        GameHost.Do("wait 4.5");
        OnMarker("M_Dressup");
    }

    [Fact]
    public void FromARefusalSpotCloserThanAWalkEndTheDogStepsBackOntoTheRoomsMarker()
    {
        ToTheRoom(6f);
        ClientManager.MainClient.Profile.AwardPoints(ChoreObjectInfo.EChoreType.Bathing, 1.0f);
        Assert.Contains("group PrepareTask", Use("Bath"));
        // The refusal spot is 6.5 from the room's marker, less than the walk end carries the dog.
        GameHost.Do("wait 8");
        Assert.Contains("group Roaming", GameHost.Do("screen"));
        OnMarker("M_Room");
    }
}

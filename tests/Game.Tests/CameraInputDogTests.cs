using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class CameraInputDogTests : GameTest
{
    /// <summary>A finger down and up at a point on screen (a stroke going nowhere); what the screen shows then.</summary>
    static string TapAt(int x, int y)
    {
        GameHost.Do("drag " + x + " " + y + " " + x + " " + y + " 0.02");
        return GameHost.Do("screen");
    }

    static CameraTargetController Controller { get { return Camera.main.GetComponent<CameraTargetController>(); } }

    static CameraTarget Target(string name) { return GameHost.FindActive(name).GetComponent<CameraTarget>(); }

    /// <summary>The dog's body animation states seen every frame over the seconds, each once, in order.</summary>
    static List<string> DogStatesOver(float seconds)
    {
        List<string> seen = new List<string>();
        AnimStateMachine body = ClientManager.MainClient.GetComponent<DogAIController>().BodyAnimSM;
        for (float t = 0f; t < seconds; t += Engine.FrameStep)
        {
            GameHost.Do("wait " + Engine.FrameStep);
            string state = body.CurrentState.m_StateName;
            if (seen.Count == 0 || seen[seen.Count - 1] != state) seen.Add(state);
        }
        return seen;
    }

    [Fact]
    public void ASwipeMovesTheCameraToTheNeighbourViewAndTheDogWalksOverToItsMarker()
    {
        int errors = Debug.ErrorCount;
        ToTheRoom(4f);
        Assert.Contains("camera CT_Room\n", GameHost.Do("screen"));

        GameHost.Do("swipe right");
        Assert.Contains("camera CT_Room, moving to CT_RoomRight", GameHost.Do("screen"));
        // Refused while moving: the camera goes on to the right and stays there.
        GameHost.Do("swipe left");
        List<string> walk = DogStatesOver(8f);
        Assert.Contains("camera CT_RoomRight\n", GameHost.Do("screen"));
        Assert.Equal(new[] { "Idle", "WalkStart", "WalkEndLong", "Idle" }, walk);
        DogWalkTests.OnMarker("M_RoomRight");

        // No view further right, and a stroke more up than sideways is no swipe.
        GameHost.Do("swipe right");
        GameHost.Do("swipe up");
        Assert.Contains("camera CT_RoomRight\n", GameHost.Do("screen"));

        GameHost.Do("swipe left");
        GameHost.Do("wait 8");
        Assert.Contains("camera CT_Room\n", GameHost.Do("screen"));
        DogWalkTests.OnMarker("M_Room");
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void ATapOnTheDogMakesItBarkAndWakesItWhenAsleep()
    {
        ToTheRoom(4f);
        string dog = ClientManager.MainClient.name;
        Assert.StartsWith("tapped " + dog, GameHost.Do("tap " + dog));
        string awake = GameHost.Do("screen");
        Assert.Equal("Woof! Woof!", Shown(awake, "Roaming/DialoguePlayer/DialogueLabel"));
        Assert.Contains("dog " + dog + ": Idle (idle_01)", awake);

        // Idle for its fall-asleep time, it lies down and sleeps; tapped, it barks and gets up.
        GameHost.Do("wait 18");
        Assert.Contains("dog " + dog + ": Sleeping (sleeping_01)", GameHost.Do("screen"));
        GameHost.Do("tap " + dog);
        Assert.Equal("Woof! Woof!", Shown(GameHost.Do("screen"), "Roaming/DialoguePlayer/DialogueLabel"));
        Assert.Equal(new[] { "Sleeping", "SleepEnd", "Idle" }, DogStatesOver(5.5f));
    }

    [Fact]
    public void TouchesOnTheGuiStayOffTheWorldWhileTheWorldBehindTakesThem()
    {
        ToTheRoom(4f);
        // A quick stroke from the lease slider is no swipe; the same stroke lower down is.
        GameHost.Do("drag 112 654 412 654 0.1");
        Assert.Contains("camera CT_Room\n", GameHost.Do("screen"));
        GameHost.Do("drag 112 500 412 500 0.1");
        Assert.Contains("moving to CT_RoomRight", GameHost.Do("screen"));
        GameHost.Do("wait 8");
        GameHost.Do("swipe left");
        GameHost.Do("wait 2");

        // The shop counter, behind a debug button's lower half: a tap on the button clicks it (the lease moves on) and
        // leaves the counter, as does a tap by the button's name; a tap above opens it.
        System.TimeSpan before = ClientManager.Timer.RemainingTime;
        Assert.Contains("group Roaming\n  camera CT_Room\n", TapAt(860, 484));
        Assert.StartsWith("tapped AdvanceLeaseButton", GameHost.Do("tap AdvanceLeaseButton"));
        Assert.Contains("group Roaming\n  camera CT_Room\n", GameHost.Do("screen"));
        System.TimeSpan advanced = System.TimeSpan.FromMinutes(2 * ClientExitPart.AdvanceLeaseMinutes);
        Assert.InRange(before - ClientManager.Timer.RemainingTime, advanced, advanced + System.TimeSpan.FromSeconds(1));
        Assert.Contains("group ShopInfo\n  camera CT_Room, moving to CT_Shop", TapAt(860, 580));
    }

    [Fact]
    public void TheDogBedsModelHandsItsTouchToTheBedAndItsSettingsCopyToAnotherModel()
    {
        ToTheRoom(1f);
        Assert.StartsWith("tapped DogBed_Level0", GameHost.Do("tap DogBed_Level0"));
        GameHost.Do("wait 1.2");
        Assert.Contains("group InspectObject\n  camera CT_DogBed", GameHost.Do("screen"));

        // Saved and restored as the copy-and-paste of collision components does: the parent by its depth.
        GameObject bed = GameHost.FindActive("DogBed");
        JSONNode saved = bed.transform.Find("DogBed_Level0").GetComponent<TouchForwardEvent>().Serialize();
        Assert.Equal(1, saved["m_TargetParentCount"].AsInt);
        Assert.True(saved["m_TargetName"] == null);
        TouchForwardEvent copy = bed.transform.Find("DogBed_Level1").GetComponent<TouchForwardEvent>();
        copy.m_LinkedTarget = null;
        copy.m_ForwardOnTouch = false;
        copy.DeSerialize(JSON.Parse(saved.ToString()));
        Assert.Same(bed, copy.m_LinkedTarget);
        Assert.True(copy.m_ForwardOnTouch);
        Assert.False(copy.m_ForwardOnDrag || copy.m_ForwardOnSwipe);

        // A target outside its parents is saved by name; the other kinds by their kind alone.
        copy.m_LinkedTarget = GameHost.FindActive("Rug");
        saved = copy.Serialize();
        Assert.Equal("Rug", saved["m_TargetName"].Value);
        copy.DeSerialize(JSON.Parse("{\"m_TargetType\":0,\"m_TargetName\":\"Kiosk\"}"));
        Assert.Same(GameHost.FindActive("Kiosk"), copy.m_LinkedTarget);
        Assert.False(copy.m_ForwardOnTouch);
        copy.m_TargetType = TouchForwardEvent.ETargetType.MainClient;
        Assert.Equal("{\"m_TargetType\":1,\"m_ForwardOnDrag\":false,\"m_ForwardOnSwipe\":false,\"m_ForwardOnTouch\":false}", copy.Serialize().ToString());
        // A parent count past the copy's own parents links nothing; its flags are still read.
        copy.DeSerialize(JSON.Parse("{\"m_TargetType\":0,\"m_TargetParentCount\":9,\"m_ForwardOnTouch\":true}"));
        Assert.Null(copy.m_LinkedTarget);
        Assert.True(copy.m_ForwardOnTouch);
    }

    /// <summary>A view's touch handler where the camera has no target controller turns itself off: a tap on it does nothing.</summary>
    [Fact]
    public void ATapOnAViewsHandlerWithNoCameraControllerDoesNothing()
    {
        OTS_SetGUIGroupAndCameraTarget handler = null;
        Engine.Build(() =>
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<MobileInput>();
            GameObject box = new GameObject("Box");
            box.transform.position = new Vector3(0f, 0f, 10f);
            box.AddComponent<Collider>();
            handler = box.AddComponent<OTS_SetGUIGroupAndCameraTarget>();
        });
        Engine.Step();
        int errors = Debug.ErrorCount;
        Assert.StartsWith("tapped Box", GameHost.Do("tap Box"));
        Assert.False(handler.enabled);
        Assert.Equal(errors, Debug.ErrorCount);
    }

    [Fact]
    public void ASnapArrivesNextFrameALerpEasesThroughItsStatesAndNoRequestIsTakenWhileMoving()
    {
        ToTheRoom(4f);
        CameraTargetController controller = Controller;
        CameraTarget left = Target("CT_RoomLeft"), room = Target("CT_Room");
        List<CameraTargetController.ECameraTargetState> states = new List<CameraTargetController.ECameraTargetState>();
        CameraTargetController.CameraTargetInfo.StateChangeFoo record = (from, to) => states.Add(to);

        Assert.True(controller.SetTarget(left, CameraTargetController.ETransitionType.ETT_Snap, record));
        GameHost.Do("wait 0.02");
        // Within the camera's sway.
        Assert.True(Vector3.Distance(left.transform.position, Camera.main.transform.position) < 0.5f);
        Assert.Equal(new[] { CameraTargetController.ECameraTargetState.Queued, CameraTargetController.ECameraTargetState.Assigned }, states);
        Assert.Same(GameHost.FindActive("M_RoomLeft"), ClientManager.MainClient.GetComponent<DogAIController>().TargetObject);

        states.Clear();
        Assert.True(controller.SetTarget(room, CameraTargetController.ETransitionType.ETT_Lerp, record));
        GameHost.Do("wait 0.5");
        float x = Camera.main.transform.position.x;
        Assert.InRange(x, left.transform.position.x + 1f, room.transform.position.x - 1f);
        GameHost.Do("wait 0.6");
        // Within the camera's sway.
        Assert.True(Vector3.Distance(room.transform.position, Camera.main.transform.position) < 0.5f);
        Assert.Equal(new[] { CameraTargetController.ECameraTargetState.Queued, CameraTargetController.ECameraTargetState.LerpingIn_Under,
            CameraTargetController.ECameraTargetState.LerpingIn_Over, CameraTargetController.ECameraTargetState.Assigned }, states);
        Assert.Same(left, controller.PreviousTarget);

        // Cut short: the next target is taken at once, the view left is the one to go back to, and the caller is told
        // of the arrival; nothing to go to is refused.
        Assert.True(controller.QueuePreviousTarget());
        Assert.True(controller.ForceFinishTransition());
        Assert.Equal(left.transform.rotation, Camera.main.transform.rotation);
        Assert.Same(room, controller.PreviousTarget);
        states.Clear();
        Assert.True(controller.QueueTarget(room, CameraTargetController.ETransitionType.ETT_Lerp, record));
        Assert.True(controller.ForceFinishTransition());
        Assert.Equal(new[] { CameraTargetController.ECameraTargetState.Queued, CameraTargetController.ECameraTargetState.Assigned }, states);
        Assert.False(controller.ForceFinishTransition());
        Assert.False(controller.SetTarget(null));
    }
}

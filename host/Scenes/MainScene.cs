// The main scene, "Puppy_Parlour_Main": the core every job needs — the main camera with the managers the scripts
// find on it, the room's camera targets, the GUI root with GUIController and the start's groups, the VO object,
// AwardFeed and DetailAdjuster — then the parts the later jobs add (s_Parts below).
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MainScene
{
    public const string Name = "Puppy_Parlour_Main";

    /// <summary>
    /// The extension point: each later job (chores, minigames, runner, shop / closet / kiosk) adds its own file
    /// with a method building its objects into the scene, and lists it here. They run in order, once the core is
    /// built, still inside the scene's build (scripts wake after the last one).
    /// </summary>
    static readonly Action<MainScene>[] s_Parts =
    {
        ClientExitPart.Build,
        ChoresPart.Build,
        FeedingToiletingPart.Build,
        MinigamesPart.Build,
        BubblesTugToyPart.Build,
        RunnerPart.Build,
        ShopPart.Build,
        OptionsPart.Build,
        CameraInputDogPart.Build,
        RenderingPart.Build,
    };

    /// <summary>The main camera: CameraTargetController, MobileInput and the managers (GUI buttons send OnClick here).</summary>
    public Camera Camera;
    public ClientManager Clients;
    public UIRoot GuiRoot;
    public GUIController Gui;
    /// <summary>The room; camera targets and their markers go under it.</summary>
    public Transform World;

    /// <summary>The press-start view, the door the clients come in by, and the room's first view (swipes go on from it).</summary>
    public CameraTarget PressStartTarget, ArriveLeaveTarget, RoomTarget;

    /// <summary>The scene's build action (the host registers it under Name).</summary>
    public static void Build()
    {
        new MainScene().BuildScene();
    }

    /// <summary>A new GUI group of the controller; its widgets go under SceneBuilder.Root(group).</summary>
    public GUIController.C_GUIGroup AddGroup(string name)
    {
        return SceneBuilder.Group(Gui, GuiRoot.transform, name);
    }

    /// <summary>A group added before, by name.</summary>
    public GUIController.C_GUIGroup Group(string name)
    {
        return Gui.m_GUIGroups.Find(g => g.m_Name == name);
    }

    /// <summary>A button whose click goes to the main camera's managers (ClientManager, InspectableObjectManager...).</summary>
    public GameObject Button(Transform parent, string name, float x = 0f, float y = 0f)
    {
        return SceneBuilder.Button(parent, name, Camera.gameObject, "OnClick", x, y);
    }

    /// <summary>A camera target in the room looking at a point, with the main camera's settings.</summary>
    public CameraTarget AddCameraTarget(string name, Vector3 position, Vector3 lookAt)
    {
        return SceneBuilder.CameraTarget(World, name, position, lookAt, Camera);
    }

    void BuildScene()
    {
        BuildCamera();
        BuildRoom();
        BuildManagers();
        BuildGui();
        BuildVO();

        foreach (Action<MainScene> part in s_Parts)
        {
            part(this);
        }
    }

    void BuildCamera()
    {
        GameObject camObj = SceneBuilder.Obj("Main Camera");
        camObj.tag = "MainCamera";
        Camera = camObj.AddComponent<Camera>();
        Camera.fieldOfView = 28f;
        Camera.nearClipPlane = 0.3f;
        Camera.farClipPlane = 1000f;
        Camera.cullingMask = ~(1 << SceneBuilder.GuiLayer);
        // Before ClientManager: a client is only generated once the camera has settled on its start target.
        camObj.AddComponent<CameraTargetController>().m_SwipeAudioClip = SceneBuilder.Sound("Swipe");
        camObj.AddComponent<MobileInput>();
        camObj.AddComponent<DragRotation>();
        camObj.AddComponent<TransformOffset>();
    }

    void BuildRoom()
    {
        World = SceneBuilder.Obj("Room").transform;
        PressStartTarget = AddCameraTarget("CT_PressStart", new Vector3(0f, 12f, 40f), new Vector3(0f, 2f, 0f));
        ArriveLeaveTarget = AddCameraTarget("CT_ArriveLeave", new Vector3(0f, 6f, 5f), new Vector3(0f, 2f, -15f));
        SceneBuilder.Marker(ArriveLeaveTarget, "M_ArriveLeave", new Vector3(0f, 0f, -10f), 0f);
        RoomTarget = AddCameraTarget("CT_Room", new Vector3(0f, 10f, 30f), new Vector3(0f, 2f, 0f));
        SceneBuilder.Marker(RoomTarget, "M_Room", Vector3.zero, 0f);

        Camera.GetComponent<CameraTargetController>().m_StartTarget = PressStartTarget;
    }

    void BuildManagers()
    {
        GameObject managers = Camera.gameObject;
        managers.AddComponent<UserDataDistributor>();
        managers.AddComponent<PlayerLevel>();
        GameCredit credit = managers.AddComponent<GameCredit>();
        credit.m_InGameCreditChangeAudioClip = SceneBuilder.Sound("InGameCreditChange");
        credit.m_IRLCreditChangeAudioClip = SceneBuilder.Sound("IRLCreditChange");
        managers.AddComponent<InspectableObjectManager>();
        managers.AddComponent<VolumeController>().m_MainMusic = SceneBuilder.Sound("MainMusic", 120f);

        Clients = managers.AddComponent<ClientManager>();
        Clients.m_ArriveLeaveCameraTarget = ArriveLeaveTarget;
        Clients.m_StartCameraTarget = RoomTarget;
        // Outside the door, facing in.
        Clients.m_SpawnPos = new Vector3(0f, 0f, -30f);
        Clients.m_SpawnRot = Quaternion.identity;
        Clients.m_DoorEnterAudioClip = SceneBuilder.Sound("DoorEnter");
        Clients.m_DoorExitAudioClip = SceneBuilder.Sound("DoorExit");
        managers.AddComponent<LeaseTimer>();
        ClientGenerator generator = managers.AddComponent<ClientGenerator>();
        generator.m_NameFiles.Add(Resources.Load<TextAsset>("ClientNames_English"));
        generator.m_DefaultNameFileElementIndex = 0;
        DogClients.Build(generator);

        SceneBuilder.Obj("DetailAdjuster").AddComponent<DetailAdjuster>();
    }

    /// <summary>
    /// The GUI root with GUIController and the groups of the start (ClientManager's screens): press start, the
    /// logo while the camera moves, the client arriving or leaving, the welcome, the first-time how-to, the room's
    /// HUD (Roaming) and the client's exit.
    /// </summary>
    void BuildGui()
    {
        GuiRoot = SceneBuilder.GuiRoot(new Vector3(0f, -1000f, 0f));
        Gui = GuiRoot.gameObject.AddComponent<GUIController>();
        Gui.m_StartGroupName = ClientManager.kGenerationAllowedGUIName;
        Camera.GetComponent<MobileInput>().m_UIRoot = GuiRoot;

        Transform pressStart = SceneBuilder.Root(AddGroup(ClientManager.kGenerationAllowedGUIName));
        SceneBuilder.Label(pressStart, "TitleLabel", "GameTitle", null, 0f, 200f);
        Button(pressStart, "StartButton", 0f, -200f);

        Transform logo = SceneBuilder.Root(AddGroup("JustLogo"));
        SceneBuilder.Widget(logo, "Logo", 0f, 250f).AddComponent<UISprite>().spriteName = "Logo";

        Transform arrive = SceneBuilder.Root(AddGroup(ClientManager.kArriveLeaveGUIName));
        SceneBuilder.WithClient(SceneBuilder.Label(arrive, "NameLabel", null, "<name>", 0f, 250f));
        SceneBuilder.Dialogue(arrive);
        Button(arrive, "ContinueButton", 300f, -300f);

        Transform welcome = SceneBuilder.Root(AddGroup(ClientManager.kClientWelcomeGUIName));
        SceneBuilder.WithClient(SceneBuilder.Label(welcome, "WelcomeLabel", "ClientWelcome", null, 0f, 150f));
        UILabel lease = SceneBuilder.WithClient(SceneBuilder.Label(welcome, "LeaseLabel", "ClientWelcomeLease", null, 0f, 50f));
        SceneBuilder.WithUserData(lease, UserDataDistributor.eUserDataType.LeaseTimeHours, UserDataDistributor.eUserDataType.LeaseTimeMinutes);
        Button(welcome, "ContinueButton", 0f, -200f);

        Transform howTo = SceneBuilder.Root(AddGroup(ClientManager.kHowToPlayFirstTimeGUIName));
        SceneBuilder.WithClient(SceneBuilder.Label(howTo, "HowToPlayLabel", "HowToPlayFirstTime", null, 0f, 100f));
        Button(howTo, "ContinueButton", 0f, -200f);

        Transform roaming = SceneBuilder.Root(AddGroup(ClientManager.kRoamingGUIName));
        SceneBuilder.WithClient(SceneBuilder.Label(roaming, "ClientNameLabel", null, "<name>", -400f, 340f));
        SceneBuilder.WithUserData(SceneBuilder.Label(roaming, "LeaseLabel", "LeaseTimeLeft", null, -400f, 300f),
            UserDataDistributor.eUserDataType.LeaseTimeHours, UserDataDistributor.eUserDataType.LeaseTimeMinutes, UserDataDistributor.eUserDataType.LeaseTimeSeconds);
        SceneBuilder.Slider(roaming, "LeaseSlider", UserDataDistributor.eUserDataType.LeaseTime01, -400f, 270f);
        SceneBuilder.WithUserData(SceneBuilder.Label(roaming, "CreditLabel", null, "<credit>", 400f, 340f), UserDataDistributor.eUserDataType.InGameCredit);
        SceneBuilder.WithUserData(SceneBuilder.Label(roaming, "LevelLabel", "LevelLabel", null, 400f, 300f), UserDataDistributor.eUserDataType.Level);
        SceneBuilder.WithUserData(SceneBuilder.Label(roaming, "XPLabel", "XPLabel", null, 400f, 270f),
            UserDataDistributor.eUserDataType.XP, UserDataDistributor.eUserDataType.XPMax);
        SceneBuilder.Slider(roaming, "XPSlider", UserDataDistributor.eUserDataType.XP01, 400f, 240f);
        SceneBuilder.Dialogue(roaming);

        Transform exit = SceneBuilder.Root(AddGroup(ClientManager.kClientExitGUIName));
        Button(exit, "ContinueButton", 0f, -300f);

        // Outside the groups: award notices show over any screen.
        AwardFeed feed = SceneBuilder.Widget(GuiRoot.transform, "AwardFeed", 0f, 150f).AddComponent<AwardFeed>();
        GameObject item = SceneBuilder.Prefab("AwardFeedItem");
        item.layer = SceneBuilder.GuiLayer;
        SceneBuilder.Label(item.transform, "Label", null, string.Empty);
        feed.m_ItemPrefab = item;
    }

    /// <summary>The VO object: the events file and the systems playing a line's subtitle, audio and animation.</summary>
    void BuildVO()
    {
        GameObject vo = SceneBuilder.Obj("VO");
        vo.AddComponent<VOEventContainer>().m_DataFile = Resources.Load<TextAsset>("VOEvents");
        vo.AddComponent<VODialogue>();
        vo.AddComponent<VOAudio>();
        vo.AddComponent<VOAnimation>();
    }
}

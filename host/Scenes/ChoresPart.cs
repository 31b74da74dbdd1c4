// Main scene part: the chores' shared GUI and stations (AddStation, used by the other chores' parts too), bathing and
// brushing.
using UnityEngine;

public static class ChoresPart
{
    /// <summary>The group a tapped chore station opens (OTS_SetGUIGroupAndCameraTarget.m_GroupName): its title and instructions, UseButton, BackButton.</summary>
    public const string InspectGUIName = "InspectChore";

    /// <summary>ChoreObjectMain.m_PrepareGUI: shown while the dog and camera get to the chore, while it refuses, and while it ends.</summary>
    public const string PrepareGUIName = "PrepareTask";

    /// <summary>
    /// A chore station as AddStation built it: the main (on the station object, which the player taps), its info, the
    /// chore's GUI group and the camera targets with the dog's markers.
    /// </summary>
    public sealed class Station
    {
        public ChoreObjectMain Main;
        public ChoreObjectInfo Info;
        /// <summary>The chore's own GUI group (ChoreObjectMain.m_ChoreGUI), holding ChoreBackButton and the subtitle player.</summary>
        public GUIController.C_GUIGroup Group;
        /// <summary>Where a tap on the station moves the camera (the inspect group shows).</summary>
        public CameraTarget InspectTarget;
        /// <summary>The chore's view, its marker the dog's spot for the chore (the dog is teleported there).</summary>
        public CameraTarget ChoreTarget;
        /// <summary>The refusal's view, its marker where the dog stands to refuse.</summary>
        public CameraTarget RefusalTarget;

        /// <summary>
        /// A widget object of the chore's group, at its top level (GUIController.C_GUIGroup.FindObject finds those by
        /// name: "ChoreTool", "ToiletingChoreExtras/OpenArrow"...); hidden until the group shows.
        /// </summary>
        public GameObject GuiObject(string name, float x = 0f, float y = 0f)
        {
            GameObject go = SceneBuilder.Widget(s_Shared.Scene.GuiRoot.transform, name, x, y);
            Group.m_GUIObjects.Add(go);
            return go;
        }
    }

    /// <summary>What the chores share in one scene build: the inspect and prepare groups, the back button, the subtitles.</summary>
    sealed class Shared
    {
        public MainScene Scene;
        public GameObject BackButton;
        public GameObject Dialogue;
    }

    static Shared s_Shared;

    /// <summary>The VO name each chore's lines carry ("ChoreBathFinished", "ChoreBrushRefused"...).</summary>
    public static string VOName(ChoreObjectInfo.EChoreType type)
    {
        switch (type)
        {
            case ChoreObjectInfo.EChoreType.Bathing: return "Bath";
            case ChoreObjectInfo.EChoreType.Brushing: return "Brush";
            case ChoreObjectInfo.EChoreType.Feeding: return "Food";
            default: return "Wee";
        }
    }

    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        EnsureShared(scene);
        BuildBathing(scene);
        BuildBrushing(scene);
    }

    /// <summary>Seconds of scrubbing over the dog each bath stage takes.</summary>
    public const float BathStageTime = 2.0f;

    /// <summary>The dog's volume at its spot in a chore (the dog's own collider's size): drags count only over it.</summary>
    static Collider ActivationVolume(Station station)
    {
        Transform spot = station.ChoreTarget.m_PlayerMarker.transform;
        GameObject go = SceneBuilder.Obj("ActivationVolume", station.Main.transform);
        go.transform.position = spot.position;
        go.transform.rotation = spot.rotation;
        Collider volume = go.AddComponent<Collider>();
        volume.center = new Vector3(0f, 4f, 0f);
        volume.size = new Vector3(6f, 8f, 12f);
        return volume;
    }

    /// <summary>A chore's tool: a placeholder prefab whose particles ParticleTrigger starts and stops.</summary>
    static GameObject Tool(string name)
    {
        GameObject tool = SceneBuilder.Prefab(name);
        tool.AddComponent<ParticleSystem>();
        // Stopped until the chore starts them (a constant tool's at once, the lather's while it is used).
        tool.AddComponent<ParticleTrigger>().m_ActiveOnEnabled = false;
        return tool;
    }

    /// <summary>
    /// The bath: the dog beside it (clear of the line of sight to it from the room), the chore's tool widget (ChoreTool, a stage's tool shown over the screen) and the three
    /// stages, each with its tool, its lines while scrubbing and while waiting, and its sound.
    /// </summary>
    static void BuildBathing(MainScene scene)
    {
        Vector3 at = new Vector3(-6.5f, 0f, -9f);
        Station station = AddStation<BathingChoreMain>(scene, "Bath", "ChoreBathing", at, new Vector3(6f, 3f, 4f), at + new Vector3(5f, 0f, 0f));
        BathingChoreMain bath = (BathingChoreMain)station.Main;
        bath.m_ActivationVolume = ActivationVolume(station);
        station.GuiObject("ChoreTool").AddComponent<UISprite>().spriteName = "ChoreTool";
        foreach (BathingChoreMain.BathingStateData stage in new[] { bath.m_ShowerData, bath.m_LatherData, bath.m_RinseData })
        {
            stage.m_ActiveTime = BathStageTime;
            stage.m_ToolPrefab = Tool("Bath" + stage.Type + "Tool");
            stage.m_ActiveVO = "ChoreBath" + stage.Type;
            stage.m_WaitingVO = "ChoreBathWaiting";
            stage.m_ActiveSound = SceneBuilder.Sound("Bath" + stage.Type, 1.0f);
            stage.m_ParticleTrigger = stage.Type == BathingChoreMain.EBathingStates.Lather ? BathingChoreMain.EToolParticleTrigger.OnUse : BathingChoreMain.EToolParticleTrigger.Constant;
        }
    }

    /// <summary>The brush: the dog beside its stand, the brush's widget (ChoreTool4Way) and tool, its sound.</summary>
    static void BuildBrushing(MainScene scene)
    {
        Vector3 at = new Vector3(6.5f, 0f, -9f);
        Station station = AddStation<BrushingChoreMain>(scene, "Brush", "ChoreBrushing", at, new Vector3(3f, 3f, 3f), at + new Vector3(-5f, 0f, 0f));
        BrushingChoreMain brush = (BrushingChoreMain)station.Main;
        brush.m_ActivationVolume = ActivationVolume(station);
        station.GuiObject("ChoreTool4Way").AddComponent<UISprite>().spriteName = "ChoreTool4Way";
        brush.m_ToolPrefab = Tool("BrushTool");
        brush.m_BrushingSound = SceneBuilder.Sound("Brushing", 1.0f);
    }

    static Shared EnsureShared(MainScene scene)
    {
        if (s_Shared != null && s_Shared.Scene == scene) return s_Shared;
        s_Shared = new Shared { Scene = scene };

        // One subtitle player for the inspect, prepare and chore groups: a chore's lines carry on across them.
        s_Shared.Dialogue = SceneBuilder.Widget(scene.GuiRoot.transform, "ChoreDialogue");
        SceneBuilder.Dialogue(s_Shared.Dialogue.transform);

        GUIController.C_GUIGroup inspect = scene.AddGroup(InspectGUIName);
        Transform root = SceneBuilder.Root(inspect);
        SceneBuilder.WithInfo(SceneBuilder.Label(root, "TitleLabel", null, "<title>", 0f, 300f), InspectableObjectManager.eGameInfoDataType.Title);
        SceneBuilder.WithInfo(SceneBuilder.Label(root, "InstructionsLabel", null, "<instructions>", 0f, 250f), InspectableObjectManager.eGameInfoDataType.Instructions);
        scene.Button(root, "UseButton", 300f, -300f);
        scene.Button(root, "BackButton", -300f, -300f);
        inspect.m_GUIObjects.Add(s_Shared.Dialogue);

        GUIController.C_GUIGroup prepare = scene.AddGroup(PrepareGUIName);
        prepare.m_GUIObjects.Add(s_Shared.Dialogue);

        // The chores' quit button (ChoreObjectMain finds it by name in the chore's group), shared by their groups.
        s_Shared.BackButton = scene.Button(scene.GuiRoot.transform, "ChoreBackButton", -400f, -320f);
        return s_Shared;
    }

    /// <summary>
    /// Adds one chore station to the room, seen from the room's first view: the station object named so (the chore
    /// main T on it, its GameKey, so its localisation keys are name + "Title", "Instructions", "FeedAward",
    /// "ItemFeedAward"), with a collider of the size (its base at the position) the player taps, its ChoreObjectInfo
    /// (one level, model name + "_Level0") and the touch that moves the camera to it and opens InspectChore; the
    /// chore's view (the dog in its middle, no drag-to-look-around) with the dog's spot (dogSpot, the dog facing
    /// dogYaw), the refusal view with the dog in front of the station, the way back to the room; the chore's GUI group choreGui (ChoreBackButton, subtitles); the
    /// refusal line "Chore&lt;Bath|Brush|Food|Wee&gt;Refused"; the awards (Challenge and Item, at the first level's
    /// values); drags and swipes handed to the main (MobileInput's extra listeners). Set the chore's own inspector
    /// values on the returned Main (tools, clips, extras under Station.GuiObject).
    /// </summary>
    public static Station AddStation<T>(MainScene scene, string name, string choreGui, Vector3 position, Vector3 size, Vector3 dogSpot, float dogYaw = 0f) where T : ChoreObjectMain
    {
        Shared shared = EnsureShared(scene);
        Station station = new Station();

        GameObject go = SceneBuilder.Obj(name, scene.World, position);
        Collider touch = go.AddComponent<Collider>();
        touch.center = new Vector3(0f, size.y * 0.5f, 0f);
        touch.size = size;

        T main = go.AddComponent<T>();
        station.Main = main;
        ChoreObjectInfo info = go.AddComponent<ChoreObjectInfo>();
        station.Info = info;
        info.m_ChoreMain = main;
        info.Objects.Add(new InspectableObjectInfo.ObjectData(SceneBuilder.Obj(name + "_Level0", go.transform), 0, 1.0f));
        info.m_RefusalAudioClip = SceneBuilder.Sound("Refusal");

        station.InspectTarget = scene.AddCameraTarget("CT_" + name, position + new Vector3(0f, 6f, 14f), position + new Vector3(0f, 1f, 0f));
        OTS_SetGUIGroupAndCameraTarget open = go.AddComponent<OTS_SetGUIGroupAndCameraTarget>();
        open.m_Target = station.InspectTarget;
        open.m_GroupName = InspectGUIName;

        // The dog in the middle of the chore's view.
        station.ChoreTarget = scene.AddCameraTarget("CT_" + name + "Chore", dogSpot + new Vector3(0f, 9f, 26f), dogSpot + new Vector3(0f, 3f, 0f));
        SceneBuilder.Marker(station.ChoreTarget, "M_" + name + "Chore", dogSpot, dogYaw);
        Vector3 refuseSpot = position + new Vector3(0f, 0f, size.z * 0.5f + 7f);
        station.RefusalTarget = scene.AddCameraTarget("CT_" + name + "Refusal", refuseSpot + new Vector3(0f, 8f, 16f), refuseSpot + new Vector3(0f, 4f, 0f));
        SceneBuilder.Marker(station.RefusalTarget, "M_" + name + "Refusal", refuseSpot, 0f);

        // No looking around in a chore: a finger stroking the dog would turn the camera (DragRotation) off it.
        foreach (CameraTarget target in new[] { station.ChoreTarget, station.RefusalTarget })
        {
            target.m_MaxXAngle = target.m_pre_MaxXAngle = 0f;
            target.m_MaxYAngle = target.m_pre_MaxYAngle = 0f;
            target.m_bHasChanged_MaxXAngle = target.m_bHasChanged_MaxYAngle = true;
        }

        main.m_PrepareGUI = PrepareGUIName;
        main.m_ChoreGUI = choreGui;
        main.m_ReturnGUI = ClientManager.kRoamingGUIName;
        main.m_Music = SceneBuilder.Sound(name + "Music", 60f);
        main.m_RefusalVoUid = "Chore" + VOName(main.ChoreType) + "Refused";
        main.m_ChoreCameraTarget = station.ChoreTarget;
        main.m_RefusalCameraTarget = station.RefusalTarget;
        main.m_ReturnCameraTarget = scene.RoomTarget;
        main.m_CameraTrasitionType = CameraTargetController.ETransitionType.ETT_Lerp;
        main.m_CameraRefusalTrasitionType = CameraTargetController.ETransitionType.ETT_Lerp;
        main.m_CameraReturnTrasitionType = CameraTargetController.ETransitionType.ETT_Lerp;
        PlayerLevel.C_LevelData first = PlayerLevel.GetLevelData(0);
        foreach (C_AwardInfo.EAwardType award in new[] { C_AwardInfo.EAwardType.Challenge, C_AwardInfo.EAwardType.Item })
        {
            main.m_Awards.Add(new C_AwardInfo.C_AwardDef(award, first.GetAwardCreditValue(award), first.GetAwardXPValue(award)));
        }

        scene.Camera.GetComponent<MobileInput>().m_ExtraListeners.Add(go);

        station.Group = scene.AddGroup(choreGui);
        station.Group.m_GUIObjects.Add(shared.BackButton);
        station.Group.m_GUIObjects.Add(shared.Dialogue);
        return station;
    }
}

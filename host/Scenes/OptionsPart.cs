// Main scene part: the options screen (subtitles and notifications toggles, music and SFX sliders) and its help
// screen, the room HUD's client gender, pause (and its paused screen), progression debug buttons and FPS counter, and
// the room views' idle VO lines.
using UnityEngine;

public static class OptionsPart
{
    public const string OptionsGUIName = "Options";
    public const string HelpGUIName = "Help";
    public const string PausedGUIName = "RoomPaused";

    /// <summary>What the HUD's debug buttons add: credit, XP, levels.</summary>
    public const int RewardCredit = 100, RewardXP = 50, RewardLevel = 1;

    /// <summary>The options label's scale per language (LanguageScale): its English text is the longest.</summary>
    public const float EnglishTitleScale = 0.8f;

    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        CameraTarget optionsTarget = scene.AddCameraTarget("CT_Options", new Vector3(0f, 15f, 15f), new Vector3(0f, 15f, 0f));
        BuildHud(scene, optionsTarget);
        BuildOptions(scene);
        BuildIdleLines(scene.RoomTarget);
    }

    /// <summary>The room HUD: options and pause buttons, the client's gender, the progression debug buttons, the FPS counter.</summary>
    static void BuildHud(MainScene scene, CameraTarget optionsTarget)
    {
        Transform roaming = SceneBuilder.Root(scene.Group(ClientManager.kRoamingGUIName));

        BS_SetGUIGroupAndCameraTarget options = SceneBuilder.Button(roaming, "OptionsButton", null, "OnClick", 450f, -340f).AddComponent<BS_SetGUIGroupAndCameraTarget>();
        options.m_GroupName = OptionsGUIName;
        options.m_Target = optionsTarget;
        // Pausing puts the paused screen up, so nothing else is started until its button resumes and goes back.
        GameObject pause = SceneBuilder.Button(roaming, "PauseButton", null, "OnClick", 450f, -270f);
        pause.AddComponent<BS_SetPause>().m_Type = BS_SetPause.ESetType.Pause;
        pause.AddComponent<BS_SetGUIGroupAndCameraTarget>().m_GroupName = PausedGUIName;
        Transform paused = SceneBuilder.Root(scene.AddGroup(PausedGUIName));
        SceneBuilder.Label(paused, "PausedLabel", "MinigamePaused", null, 0f, 200f);
        GameObject resume = SceneBuilder.Button(paused, "ResumeButton", null, "OnClick", 0f, 50f);
        resume.AddComponent<BS_SetPause>().m_Type = BS_SetPause.ESetType.UnPause;
        resume.AddComponent<BS_SetPreviousGUIGroup>();

        // The client's gender picks the label's key ("Gender" + Male / Female).
        ActiveClientReplaceKey gender = SceneBuilder.Label(roaming, "ClientGenderLabel", "Gender<gender>", null, -250f, 340f).gameObject.AddComponent<ActiveClientReplaceKey>();
        gender.Type = ClientManager.eClientInfoType.Gender;
        gender.Tag = ClientManager.GetDefaultReplacementTagForType(gender.Type);

        SceneBuilder.Button(roaming, "RewardCreditButton", null, "OnClick", -240f, -350f).AddComponent<BS_RewardCredit>().m_Amount = RewardCredit;
        SceneBuilder.Button(roaming, "RewardXPButton", null, "OnClick", -30f, -350f).AddComponent<BS_RewardXP>().m_Amount = RewardXP;
        SceneBuilder.Button(roaming, "RewardLevelButton", null, "OnClick", 180f, -350f).AddComponent<BS_RewardLevel>().m_Amount = RewardLevel;
        SceneBuilder.Button(roaming, "RevertButton", null, "OnClick", 180f, -280f).AddComponent<BS_RevertScene>();

        // The fixed step's 50 fps is counted (the default limit would drop it).
        FPS fps = SceneBuilder.Widget(roaming, "FPS", -450f, -340f).AddComponent<FPS>();
        fps.m_MaxFPSLimit = 60f;
        SceneBuilder.Label(fps.transform, "FPS_Average", null, string.Empty);
        SceneBuilder.Label(fps.transform, "FPS_MinMax", null, string.Empty, 0f, -30f);
    }

    /// <summary>
    /// The options screen, over its own view: the toggles (index 1 on) and sliders, the help screen's button and
    /// back to the room; the help screen goes back to it.
    /// </summary>
    static void BuildOptions(MainScene scene)
    {
        Transform options = SceneBuilder.Root(scene.AddGroup(OptionsGUIName));
        UILabel title = SceneBuilder.Label(options, "TitleLabel", "OptionsTitle", null, 0f, 300f);
        LanguageScale scale = title.gameObject.AddComponent<LanguageScale>();
        scale.m_Scales = new[] { new LanguageScale.C_LanguageScaleInfo { m_LanguageKey = "en", m_Scale = EnglishTitleScale } };

        Toggle(options, "SubtitlesToggle", 150f).AddComponent<ToggleSubtitles>();
        Toggle(options, "NotificationsToggle", 80f).AddComponent<ToggleNotifications>();
        SceneBuilder.Label(options, "MusicLabel", "OptionsMusic", null, -250f, 0f);
        SceneBuilder.Slider(options, "MusicSlider", UserDataDistributor.eUserDataType.MusicVolume, 100f, 0f);
        SceneBuilder.Label(options, "SFXLabel", "OptionsSFX", null, -250f, -70f);
        SceneBuilder.Slider(options, "SFXSlider", UserDataDistributor.eUserDataType.SFXVolume, 100f, -70f);

        SceneBuilder.Button(options, "HelpButton", null, "OnClick", -200f, -250f).AddComponent<BS_SetGUIGroupAndCameraTarget>().m_GroupName = HelpGUIName;
        BS_SetGUIGroupAndCameraTarget back = SceneBuilder.Button(options, "BackButton", null, "OnClick", 200f, -250f).AddComponent<BS_SetGUIGroupAndCameraTarget>();
        back.m_GroupName = ClientManager.kRoamingGUIName;
        back.m_TargetIsPrevious = true;

        Transform help = SceneBuilder.Root(scene.AddGroup(HelpGUIName));
        SceneBuilder.WithClient(SceneBuilder.Label(help, "HelpLabel", "HowToPlayFirstTime", null, 0f, 100f));
        SceneBuilder.Button(help, "BackButton", null, "OnClick", 0f, -250f).AddComponent<BS_SetPreviousGUIGroup>();
    }

    /// <summary>A toggle button labelled by its key, showing "Off" (index 0) or "On" (index 1).</summary>
    static GameObject Toggle(Transform parent, string name, float y)
    {
        SceneBuilder.Label(parent, name + "Label", name, null, -250f, y);
        GameObject go = SceneBuilder.Button(parent, name, null, "OnClick", 100f, y);
        BS_Toggle toggle = go.AddComponent<BS_Toggle>();
        toggle.m_StartIndex = 1;
        toggle.m_ToggleItems = new[] { SceneBuilder.Label(go.transform, "Off", "Off").gameObject, SceneBuilder.Label(go.transform, "On", "On").gameObject };
        return go;
    }

    /// <summary>
    /// A room view's idle lines (VOEventActivator, on while the camera is there): a hint for each chore, the more
    /// likely the more the dog needs it and never while it would refuse, and one for the upgrades and one for the shop.
    /// </summary>
    public static void BuildIdleLines(CameraTarget room)
    {
        VOEventActivator activator = room.gameObject.AddComponent<VOEventActivator>();
        activator.m_Events = new[]
        {
            Idle("IdleBath", C_VOEventPriority.EModifierType.Chore_Bathing, true),
            Idle("IdleBrush", C_VOEventPriority.EModifierType.Chore_Brushing, true),
            Idle("IdleFood", C_VOEventPriority.EModifierType.Chore_Feeding, true),
            Idle("IdleWee", C_VOEventPriority.EModifierType.Chore_Toileting, true),
            Idle("IdleUpgrade", C_VOEventPriority.EModifierType.HasUpgradableItems, false),
            Idle("IdleShop", C_VOEventPriority.EModifierType.HasPurchasableShopItems, false),
        };
    }

    static C_VOEventPriority_Editor Idle(string uid, C_VOEventPriority.EModifierType modifier, bool inverse)
    {
        C_VOEventPriority_Editor priority = new C_VOEventPriority_Editor();
        priority.m_UID = uid;
        priority.m_Weight = 1;
        priority.m_ModifierType = modifier;
        priority.m_InverseModifier = inverse;
        return priority;
    }
}

// Main scene part: the lease's end (ClientExit with its award panel), the lease and force-client debug buttons, room upgrades.
using UnityEngine;

public static class ClientExitPart
{
    /// <summary>The GUI group showing the object being inspected (OTS_SetGUIGroupAndCameraTarget.m_GroupName of the room objects).</summary>
    public const string InspectGUIName = "InspectObject";

    /// <summary>How far the debug button moves the lease on.</summary>
    public const int AdvanceLeaseMinutes = 5;

    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        BuildDebugButtons(scene);
        BuildClientExit(scene);
        BuildUpgradeGui(scene);

        // Upgradable room objects, in sight of the room's first view: level costs and award modifiers.
        RoomObject(scene, "DogBed", new Vector3(5f, 0f, -2f), new Vector3(4f, 1.5f, 3f),
            new[] { 0, 50, 120 }, new[] { 1.0f, 1.2f, 1.5f });
        RoomObject(scene, "Rug", new Vector3(-5f, 0f, 2f), new Vector3(4f, 0.2f, 3f),
            new[] { 0, 20 }, new[] { 1.0f, 1.1f });
    }

    /// <summary>
    /// The room HUD's debug buttons: the lease moved on (BS_AdvanceLeaseTimer on the manager's LeaseTimer) and the
    /// next client's element forced (BS_SetForceClient, one button per client definition, sharing a notice label).
    /// </summary>
    static void BuildDebugButtons(MainScene scene)
    {
        Transform roaming = SceneBuilder.Root(scene.Group(ClientManager.kRoamingGUIName));

        BS_AdvanceLeaseTimer advance = SceneBuilder.Button(roaming, "AdvanceLeaseButton", null, "OnClick", 420f, 100f).AddComponent<BS_AdvanceLeaseTimer>();
        advance.m_Timer = scene.Camera.GetComponent<LeaseTimer>();
        advance.m_Minutes = AdvanceLeaseMinutes;

        // The first press links the key's text to the chosen element; until then the label shows nothing.
        UILabel notice = SceneBuilder.Label(roaming, "ForceClientLabel", "ForceClientNotice", string.Empty, 420f, 50f);
        notice.GetComponent<UILocalize>().enabled = false;
        ClientGenerator generator = scene.Camera.GetComponent<ClientGenerator>();
        for (int i = 0; i < generator.m_ClientDefinitions.Count; i++)
        {
            BS_SetForceClient force = SceneBuilder.Button(roaming, "ForceClient" + i, null, "OnClick", 420f, -60f * i).AddComponent<BS_SetForceClient>();
            force.m_Element = i;
            force.m_NoticeLabel = notice;
        }
    }

    /// <summary>
    /// Under the ClientExit group (which has its ContinueButton): the title, and the AwardPanel ClientManager finds
    /// at "ClientExit/AwardPanel".
    /// </summary>
    static void BuildClientExit(MainScene scene)
    {
        Transform exit = SceneBuilder.Root(scene.Group(ClientManager.kClientExitGUIName));
        SceneBuilder.WithClient(SceneBuilder.Label(exit, "TitleLabel", "ClientExitTitle", null, 0f, 250f));

        SceneBuilder.AwardPanel(exit);
    }

    /// <summary>
    /// The inspect group (the object's title, description, upgrade level and next cost, UpgradeButton and BackButton),
    /// EnsureUpgrade (ConfirmUpgradeButton, CancelUpgradeButton) and DeniedUpgrade (CancelUpgradeButton back to the
    /// object). Their buttons go to InspectableObjectManager, which hands them to the inspected object; the three share
    /// one subtitle player, so an upgrade's line carries on across them.
    /// </summary>
    static void BuildUpgradeGui(MainScene scene)
    {
        GUIController.C_GUIGroup inspectGroup = scene.AddGroup(InspectGUIName);
        Transform inspect = SceneBuilder.Root(inspectGroup);
        SceneBuilder.WithInfo(SceneBuilder.Label(inspect, "TitleLabel", null, "<title>", 0f, 300f), InspectableObjectManager.eGameInfoDataType.Title);
        SceneBuilder.WithInfo(SceneBuilder.Label(inspect, "DescriptionLabel", null, "<description>", 0f, 250f), InspectableObjectManager.eGameInfoDataType.Description);
        SceneBuilder.WithInfo(SceneBuilder.Label(inspect, "LevelLabel", "InspectObjectLevel", null, 0f, 200f), InspectableObjectManager.eGameInfoDataType.Level);
        ActiveOn(SceneBuilder.WithInfo(SceneBuilder.Label(inspect, "CostLabel", "InspectObjectCost", null, 300f, -250f), InspectableObjectManager.eGameInfoDataType.NextLevelCost).gameObject,
            ActiveOnActiveInfoCondition.ActiveInfoCondition.HasNextLevel, true);
        ActiveOn(SceneBuilder.Label(inspect, "MaxLevelLabel", "InspectObjectMaxLevel", null, 300f, -250f).gameObject,
            ActiveOnActiveInfoCondition.ActiveInfoCondition.HasNextLevel, false);
        ActiveOn(scene.Button(inspect, "UpgradeButton", 300f, -300f), ActiveOnActiveInfoCondition.ActiveInfoCondition.HasNextLevel, true);
        scene.Button(inspect, "BackButton", -300f, -300f);

        GUIController.C_GUIGroup ensureGroup = scene.AddGroup("EnsureUpgrade");
        Transform ensure = SceneBuilder.Root(ensureGroup);
        UILabel question = SceneBuilder.Label(ensure, "QuestionLabel", "EnsureUpgradeQuestion", null, 0f, 100f);
        SceneBuilder.WithInfo(SceneBuilder.WithInfo(question, InspectableObjectManager.eGameInfoDataType.Title), InspectableObjectManager.eGameInfoDataType.NextLevelCost);
        scene.Button(ensure, "ConfirmUpgradeButton", 150f, -100f);
        scene.Button(ensure, "CancelUpgradeButton", -150f, -100f);

        GUIController.C_GUIGroup deniedGroup = scene.AddGroup("DeniedUpgrade");
        Transform denied = SceneBuilder.Root(deniedGroup);
        SceneBuilder.WithInfo(SceneBuilder.Label(denied, "DeniedLabel", "DeniedUpgradeNotice", null, 0f, 100f), InspectableObjectManager.eGameInfoDataType.NextLevelCost);
        scene.Button(denied, "CancelUpgradeButton", 0f, -100f);

        GameObject dialogue = SceneBuilder.Widget(scene.GuiRoot.transform, "UpgradeDialogue");
        SceneBuilder.Dialogue(dialogue.transform);
        inspectGroup.m_GUIObjects.Add(dialogue);
        ensureGroup.m_GUIObjects.Add(dialogue);
        deniedGroup.m_GUIObjects.Add(dialogue);
    }

    /// <summary>The widget shows only while the inspected object meets the condition (or fails it, activeWhenTrue false).</summary>
    static void ActiveOn(GameObject widget, ActiveOnActiveInfoCondition.ActiveInfoCondition condition, bool activeWhenTrue)
    {
        ActiveOnActiveInfoCondition active = widget.AddComponent<ActiveOnActiveInfoCondition>();
        active.Condition = condition;
        active.ActiveWhenTrue = activeWhenTrue;
    }

    /// <summary>
    /// A room object with levels: a collider to tap, a placeholder model per level ("Name_Level0"...), the camera
    /// target it is inspected from, and the touch that moves there and opens the inspect group. Its level is saved
    /// under "NameLevel".
    /// </summary>
    static InspectableObjectInfo RoomObject(MainScene scene, string name, Vector3 position, Vector3 size, int[] costs, float[] awardModifiers)
    {
        GameObject go = SceneBuilder.Obj(name, scene.World, position);
        Collider touch = go.AddComponent<Collider>();
        touch.center = new Vector3(0f, size.y * 0.5f, 0f);
        touch.size = size;

        InspectableObjectInfo info = go.AddComponent<InspectableObjectInfo>();
        for (int level = 0; level < costs.Length; level++)
        {
            GameObject model = SceneBuilder.Obj(name + "_Level" + level, go.transform);
            info.Objects.Add(new InspectableObjectInfo.ObjectData(model, costs[level], awardModifiers[level]));
        }
        info.m_RefusalAudioClip = SceneBuilder.Sound("Refusal");
        info.m_SuccessAudioClip = SceneBuilder.Sound("UpgradeSuccess");
        info.m_FailAudioClip = SceneBuilder.Sound("UpgradeFail");

        OTS_SetGUIGroupAndCameraTarget open = go.AddComponent<OTS_SetGUIGroupAndCameraTarget>();
        open.m_Target = scene.AddCameraTarget("CT_" + name, position + new Vector3(0f, 6f, 12f), position);
        open.m_GroupName = InspectGUIName;
        return info;
    }
}

// Helpers the scene builders share: plain objects, placeholder prefabs and art (clips, sounds), camera targets and
// markers, and NGUI widgets (groups, labels, buttons, sliders, dialogue players). Call them inside a scene's build
// action, so scripts wake only once their inspector values are set.
using System;
using UnityEngine;

public static class SceneBuilder
{
    /// <summary>The layer of the NGUI widgets; the UI camera takes events on it only.</summary>
    public const int GuiLayer = 8;
    public const string GuiLayerName = "GUI";

    /// <summary>Length of the placeholder sounds Resources hands out (VO lines last this long).</summary>
    public const float PlaceholderSoundLength = 2.0f;

    static GameObject s_PrefabHolder;

    /// <summary>An empty object under the parent (at the root when null), at a local position.</summary>
    public static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.layer = parent.gameObject.layer;
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>A chain of empty objects, each the child of the one before ("CAT_Root/CAT_Pelvis/..."); gives the last.</summary>
    public static Transform Chain(Transform parent, string path)
    {
        Transform t = parent;
        foreach (string part in path.Split('/'))
        {
            Transform found = t.Find(part);
            t = found != null ? found : Obj(part, t).transform;
        }
        return t;
    }

    /// <summary>
    /// The root of a placeholder prefab: an object kept under an inactive holder, so it never runs and is not
    /// found in the scene, while Instantiate gives active copies. It goes with the scene being built.
    /// </summary>
    public static GameObject Prefab(string name)
    {
        if (s_PrefabHolder == null)
        {
            s_PrefabHolder = new GameObject("_Prefabs");
            s_PrefabHolder.SetActive(false);
        }
        return Obj(name, s_PrefabHolder.transform);
    }

    /// <summary>A placeholder animation clip: a name and a length.</summary>
    public static AnimationClip Clip(string name, float length, WrapMode wrapMode)
    {
        return new AnimationClip(name, length, wrapMode);
    }

    /// <summary>Adds the clip to the Animation under its own name.</summary>
    public static AnimationClip AddClip(Animation animation, string name, float length, WrapMode wrapMode)
    {
        AnimationClip clip = Clip(name, length, wrapMode);
        animation.AddClip(clip, name);
        return clip;
    }

    /// <summary>A placeholder sound: a name and a length.</summary>
    public static AudioClip Sound(string name, float length = 0.5f)
    {
        return new AudioClip(name, length);
    }

    /// <summary>
    /// Blank assets for what the scripts load from Resources and nobody registered: sounds (VO lines among them),
    /// materials, shaders, textures. Prefabs are not made up: an unregistered one loads as null.
    /// </summary>
    public static UnityEngine.Object PlaceholderAsset(string path, Type type)
    {
        UnityEngine.Object asset = null;
        string name = path.Substring(path.LastIndexOf('/') + 1);
        if (type.IsAssignableFrom(typeof(AudioClip))) asset = Sound(name, PlaceholderSoundLength);
        else if (type.IsAssignableFrom(typeof(Material))) asset = new Material(new Shader(name)) { name = name };
        else if (type.IsAssignableFrom(typeof(Shader))) asset = new Shader(name);
        else if (type.IsAssignableFrom(typeof(Texture2D))) asset = new Texture2D(4, 4) { name = name };
        if (asset != null) Resources.Register(path, asset);
        return asset;
    }

    // ---- World ----

    /// <summary>A camera target at a pose looking at a point, taking its settings from the camera (as set up in the editor).</summary>
    public static CameraTarget CameraTarget(Transform parent, string name, Vector3 position, Vector3 lookAt, Camera basedOn)
    {
        GameObject go = Obj(name, parent, position);
        go.transform.rotation = Quaternion.LookRotation(lookAt - position);
        CameraTarget target = go.AddComponent<CameraTarget>();
        target.ConfigureFromCamera(basedOn);
        return target;
    }

    /// <summary>A spot the dog walks to when the target is shown, facing the yaw (degrees) when it stops there.</summary>
    public static CameraTargetMarker Marker(CameraTarget target, string name, Vector3 position, float yaw)
    {
        GameObject go = Obj(name, target.transform.parent, position);
        go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        CameraTargetMarker marker = go.AddComponent<CameraTargetMarker>();
        marker.m_CameraTargets.Add(target);
        target.m_PlayerMarker = marker;
        return marker;
    }

    // ---- GUI ----

    /// <summary>A widget object on the GUI layer at a position in UI pixels.</summary>
    public static GameObject Widget(Transform parent, string name, float x = 0f, float y = 0f)
    {
        GameObject go = Obj(name, parent, new Vector3(x, y, 0f));
        go.layer = GuiLayer;
        return go;
    }

    /// <summary>A label localised from the key (UILocalize), or showing the text as it is when key is null.</summary>
    public static UILabel Label(Transform parent, string name, string key, string text = null, float x = 0f, float y = 0f)
    {
        UILabel label = Widget(parent, name, x, y).AddComponent<UILabel>();
        label.text = text ?? key ?? string.Empty;
        if (key != null)
        {
            label.gameObject.AddComponent<UILocalize>().key = key;
        }
        return label;
    }

    /// <summary>The label shows the main client's name (or gender) in place of its tag.</summary>
    public static UILabel WithClient(UILabel label, ClientManager.eClientInfoType type = ClientManager.eClientInfoType.Name)
    {
        ActiveClientReplace replace = label.gameObject.AddComponent<ActiveClientReplace>();
        replace.Type = type;
        replace.Tag = ClientManager.GetDefaultReplacementTagForType(type);
        return label;
    }

    /// <summary>The label shows the user data values in place of their tags (one UserDataReplace each).</summary>
    public static UILabel WithUserData(UILabel label, params UserDataDistributor.eUserDataType[] types)
    {
        foreach (UserDataDistributor.eUserDataType type in types)
        {
            UserDataReplace replace = label.gameObject.AddComponent<UserDataReplace>();
            replace.Type = type;
            replace.Tag = UserDataDistributor.GetDefaultReplacementTagForType(type);
        }
        return label;
    }

    /// <summary>The label shows the inspected object's value (a minigame's too) in place of its tag (ActiveInfoReplace).</summary>
    public static UILabel WithInfo(UILabel label, InspectableObjectManager.eGameInfoDataType type)
    {
        ActiveInfoReplace replace = label.gameObject.AddComponent<ActiveInfoReplace>();
        replace.Type = type;
        replace.Tag = InspectableObjectManager.GetDefaultReplacementTagForType(type);
        return label;
    }

    /// <summary>
    /// A button: a widget with a collider (so touches on it count as touches on the GUI), whose click NGUI's
    /// UIButtonMessage forwards to the target (as OnClick unless another function is named).
    /// </summary>
    public static GameObject Button(Transform parent, string name, GameObject target, string function = "OnClick", float x = 0f, float y = 0f)
    {
        GameObject go = Widget(parent, name, x, y);
        go.AddComponent<UISprite>().spriteName = name;
        Collider collider = go.AddComponent<Collider>();
        collider.size = new Vector3(200f, 60f, 1f);
        if (target != null)
        {
            UIButtonMessage message = go.AddComponent<UIButtonMessage>();
            message.target = target;
            message.functionName = function;
        }
        return go;
    }

    /// <summary>A slider (with a collider to drag it by) showing a user data value.</summary>
    public static UISlider Slider(Transform parent, string name, UserDataDistributor.eUserDataType? type, float x = 0f, float y = 0f)
    {
        GameObject go = Widget(parent, name, x, y);
        UISlider slider = go.AddComponent<UISlider>();
        slider.fullSize = new Vector2(200f, 20f);
        Collider collider = go.AddComponent<Collider>();
        collider.size = new Vector3(200f, 20f, 1f);
        if (type.HasValue)
        {
            go.AddComponent<UserDataReplaceSlider>().Type = type.Value;
        }
        return slider;
    }

    /// <summary>A subtitle player: its label (hidden until a line plays) on a background.</summary>
    public static DialoguePlayer Dialogue(Transform parent, float x = 0f, float y = -300f)
    {
        GameObject go = Widget(parent, "DialoguePlayer", x, y);
        DialoguePlayer player = go.AddComponent<DialoguePlayer>();
        player.m_Background = Widget(go.transform, "Background");
        player.m_Background.AddComponent<UISprite>().spriteName = "DialogueBackground";
        player.m_Label = Label(go.transform, "DialogueLabel", null, string.Empty);
        return player;
    }

    /// <summary>
    /// A GUI group of the controller: one object named as the group (GUIController's FindObject addresses
    /// start with it) holding the group's widgets.
    /// </summary>
    public static GUIController.C_GUIGroup Group(GUIController gui, Transform parent, string name)
    {
        GUIController.C_GUIGroup group = new GUIController.C_GUIGroup();
        group.m_Name = name;
        // As Unity's serializer leaves it: an empty array, not null.
        group.m_VOEvents = new C_VOEventPriority_Editor[0];
        group.m_GUIObjects.Add(Widget(parent, name));
        gui.m_GUIGroups.Add(group);
        return group;
    }

    /// <summary>The group's own object, where its widgets go.</summary>
    public static Transform Root(GUIController.C_GUIGroup group)
    {
        return group.m_GUIObjects[0].transform;
    }

    /// <summary>
    /// An NGUI root at a spot far from the world (so world rays never meet its widgets), with its orthographic
    /// camera taking UI events on the GUI layer. Widgets go under the root, in UI pixels.
    /// </summary>
    public static UIRoot GuiRoot(Vector3 position)
    {
        LayerMask.SetLayerName(GuiLayer, GuiLayerName);
        GameObject rootObj = Obj("UI Root", null, position);
        rootObj.layer = GuiLayer;
        rootObj.transform.localScale = Vector3.one * (2f / Screen.height);
        UIRoot root = rootObj.AddComponent<UIRoot>();

        GameObject camObj = Obj("Camera", rootObj.transform);
        Camera cam = camObj.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 1f;
        cam.nearClipPlane = -10f;
        cam.farClipPlane = 10f;
        cam.depth = 1f;
        cam.clearFlags = CameraClearFlags.Depth;
        cam.cullingMask = 1 << GuiLayer;
        camObj.AddComponent<UICamera>().eventReceiverMask = 1 << GuiLayer;
        return root;
    }

    /// <summary>
    /// The AwardPanel the code finds at ".../AwardPanel" (ClientExit's, a minigame's game over): its running credit
    /// and XP counts, the draggable panel with the grid of award rows, the row prefab (AwardPanelItem with its label)
    /// and the award count's sounds.
    /// </summary>
    public static AwardPanel AwardPanel(Transform parent)
    {
        GameObject panelObj = Widget(parent, "AwardPanel", 0f, 50f);
        AwardPanel panel = panelObj.AddComponent<AwardPanel>();

        GameObject dragObj = Widget(panelObj.transform, "Awards");
        UIDraggablePanel drag = dragObj.AddComponent<UIDraggablePanel>();
        drag.scale = new Vector3(0f, 1f, 0f);
        // Room for both awards: the rows fit without scrolling.
        drag.panel.clipping = UIPanel.Clipping.SoftClip;
        drag.panel.clipRange = new Vector4(0f, 0f, 500f, 160f);
        UIGrid grid = Widget(dragObj.transform, "Grid", 0f, 50f).AddComponent<UIGrid>();
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellWidth = 500f;
        grid.cellHeight = 60f;
        grid.sorted = true;

        Label(panelObj.transform, "CreditCaption", "AwardPanelCredit", null, -100f, -120f);
        UILabel credit = Label(panelObj.transform, "CreditLabel", null, "0", 0f, -120f);
        Label(panelObj.transform, "XPCaption", "AwardPanelXP", null, -100f, -160f);
        UILabel xp = Label(panelObj.transform, "XPLabel", null, "0", 0f, -160f);

        GameObject item = Prefab("AwardPanelItem");
        item.layer = GuiLayer;
        item.AddComponent<AwardPanelItem>().m_Label = Label(item.transform, "Label", null, string.Empty);
        item.AddComponent<UIDragPanelContents>();

        panel.m_CreditLabel = credit;
        panel.m_XPLabel = xp;
        panel.m_DragPanel = drag;
        panel.m_ItemGrid = grid;
        panel.m_ItemPrefab = item;
        panel.m_AwardLoopSource = panelObj.AddComponent<AudioSource>();
        panel.m_AwardLoopSource.clip = Sound("AwardLoop", 0.5f);
        panel.m_AwardLoopSource.loop = true;
        GameObject loopEnd = Obj("AwardLoopEnd", panelObj.transform);
        panel.m_AwardLoopEndSource = loopEnd.AddComponent<AudioSource>();
        panel.m_AwardLoopEndSource.clip = Sound("AwardLoopEnd", 0.5f);
        return panel;
    }
}

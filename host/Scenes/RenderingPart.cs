// Main scene part: rendering and effects. The detail settings DetailAdjuster picks from for the device (its Android
// rules), the GUI's sprite sheet a low setting swaps, the fur (FurLayerManager on the main camera, fur pieces on the
// dog models, the face cutting fur out of the mask) on the layers the fur passes use, the room's props whose
// materials follow the quality (a floor with its swaps, window glass in a later render queue, a fish tank's water
// lit by the sun), the main camera's idle sway and its drag tilt easing back, the touch sparkle on the GUI, and the
// info popups sliding in (and reset when closed).
using UnityEngine;

public static class RenderingPart
{
    /// <summary>The layers the fur pre-pass renders (FurLayerManager) and the parts drawn only into it stay on.</summary>
    public const int FurPrePassLayer = 9, NoRenderLayer = 10;

    /// <summary>Fur pieces on each dog model: name, layer index, place on the body.</summary>
    static readonly (string name, int index, Vector3 at)[] s_Fur =
    {
        ("Fur_Back", 0, new Vector3(0f, 7f, 0f)),
        ("Fur_Chest", 1, new Vector3(0f, 5f, -5f)),
        ("Fur_Tail", 2, new Vector3(0f, 7f, 6f)),
    };

    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        LayerMask.SetLayerName(FurPrePassLayer, "FurPrePass");
        LayerMask.SetLayerName(NoRenderLayer, "NoRender");
        // The main camera, and every view it takes on, draws neither.
        int hidden = (1 << FurPrePassLayer) | (1 << NoRenderLayer);
        scene.Camera.cullingMask &= ~hidden;
        foreach (CameraTarget target in Object.FindObjectsOfType<CameraTarget>())
        {
            target.m_CullingMask = target.m_pre_CullingMask = target.m_CullingMask & ~hidden;
        }
        scene.Camera.gameObject.AddComponent<FurLayerManager>();
        DetailSettings(Object.FindObjectOfType<DetailAdjuster>(), GuiAtlas(scene));
        foreach (ClientGenerator.EClientType type in System.Enum.GetValues(typeof(ClientGenerator.EClientType)))
        {
            Fur(Resources.Load<GameObject>(DogClients.ModelPath(type)));
            Fur(Resources.Load<GameObject>(DogClients.ModelPath(type) + "_LOD"));
        }

        Props(scene.World);
        CameraEffects(scene.Camera.gameObject);
        TouchEffect(scene);
        InfoPopups(scene);
    }

    // ---- Detail ----

    /// <summary>
    /// Low for a device short of memory or with a weak GPU (the low-res dog, the fastest quality, one fur layer
    /// without the negative pass, the GUI's smaller sheet), high for one with plenty of memory, mid otherwise.
    /// </summary>
    static void DetailSettings(DetailAdjuster detail, UIAtlas atlas)
    {
        detail.AndroidDefault = DetailAdjuster.eAndroidLevel.Mid;
        detail.AndroidLow = Setting(1, true, 1, 0.5f, false);
        detail.AndroidLow.m_OverrideAtlases = true;
        detail.AndroidLow.m_AtlasOverrides.Add(new DetailAdjuster.AtlasTextureOverride { m_Atlas = atlas.gameObject, m_ReplacementTextureName = "GUIAtlas_Low" });
        detail.AndroidMid = Setting(3, false, 4, 0.75f, true);
        detail.AndroidHigh = Setting(5, false, 6, 1.0f, true);
        detail.AndroidLowRules.Add(new DetailAdjuster.AndroidRule
        {
            SystemSetting = DetailAdjuster.eSystemSetting.systemMemorySize, RuleType = DetailAdjuster.eRuleType.intRule,
            Comparison = DetailAdjuster.eIntComparison.Smaller, Limit = 768,
        });
        detail.AndroidLowRules.Add(new DetailAdjuster.AndroidRule
        {
            SystemSetting = DetailAdjuster.eSystemSetting.graphicsDeviceName, RuleType = DetailAdjuster.eRuleType.stringRule,
            Names = "Mali-400, Adreno (TM) 200",
        });
        detail.AndroidHighRules.Add(new DetailAdjuster.AndroidRule
        {
            SystemSetting = DetailAdjuster.eSystemSetting.systemMemorySize, RuleType = DetailAdjuster.eRuleType.intRule,
            Comparison = DetailAdjuster.eIntComparison.Greater, Limit = 1536,
        });
    }

    /// <summary>The GUI's sprite sheet (UIAtlas), and the half-size sheet a low setting swaps in from Resources.</summary>
    static UIAtlas GuiAtlas(MainScene scene)
    {
        UIAtlas atlas = SceneBuilder.Obj("GUIAtlas", scene.GuiRoot.transform).AddComponent<UIAtlas>();
        atlas.spriteMaterial = new Material(new Shader("Unlit/Transparent Colored")) { name = "GUIAtlas" };
        atlas.spriteMaterial.mainTexture = new Texture2D(2048, 2048) { name = "GUIAtlas" };
        Resources.Register("GUIAtlas_Low", new Texture2D(1024, 1024) { name = "GUIAtlas_Low" });
        return atlas;
    }

    static DetailAdjuster.DetailSetting Setting(int quality, bool lowResDog, int furLayers, float furScale, bool negativeFur)
    {
        return new DetailAdjuster.DetailSetting
        {
            m_QualitySetting = quality, m_UseLowResDogModel = lowResDog, m_OverrideFurManager = true,
            m_FurMaxLayers = furLayers, m_FurAlphaTextureScale = furScale, m_FurUsesNegativeRendering = negativeFur,
        };
    }

    // ---- Fur ----

    /// <summary>
    /// The model's fur pieces beside its meshes (FurShader: the outer part drawn on screen, the fins and inner
    /// parts drawn into the mask), and the face's mesh cutting fur out of the mask (NegativeFurShader).
    /// </summary>
    static void Fur(GameObject model)
    {
        Transform meshes = model.transform.GetChild(0).Find("Meshes");
        foreach ((string name, int index, Vector3 at) in s_Fur)
        {
            GameObject piece = SceneBuilder.Obj(name, meshes, at);
            piece.AddComponent<FurShader>().m_FurLayerIndex = index;
            Drawn<SkinnedMeshRenderer>(piece.transform, name + "_outer", "Fur/ScreenTexAlphaBlit");
            Drawn<SkinnedMeshRenderer>(piece.transform, name + "_fins", "Basic/TexturedAddAlpha");
            Drawn<SkinnedMeshRenderer>(piece.transform, name + "_inner", "Basic/ConstColourAddAlpha");
        }
        Transform face = meshes.Find("Head/HeadMesh");
        face.GetComponent<Renderer>().sharedMaterial = new Material(new Shader("Dog/Face")) { name = "DogFace" };
        face.gameObject.AddComponent<NegativeFurShader>();
    }

    /// <summary>A child with a renderer drawing a material of that shader.</summary>
    static T Drawn<T>(Transform parent, string name, string shader) where T : Renderer
    {
        T renderer = SceneBuilder.Obj(name, parent).AddComponent<T>();
        renderer.sharedMaterial = new Material(new Shader(shader)) { name = name };
        return renderer;
    }

    // ---- Props ----

    /// <summary>
    /// The floor, drawn plainer below the good quality levels; the window glass, drawn after the fur; the fish
    /// tank's water (Unity's standard-asset water) lit by the sun, on a tile it renders through.
    /// </summary>
    static void Props(Transform world)
    {
        MeshRenderer floor = Drawn<MeshRenderer>(world, "Floor", "Room/Floor");
        floor.localBounds = new Bounds(Vector3.zero, new Vector3(40f, 0.1f, 40f));
        QualitySettingMaterialSwap swap = floor.gameObject.AddComponent<QualitySettingMaterialSwap>();
        swap.m_Swaps = new[] { Swap(4, "Floor_Mid"), Swap(2, "Floor_Low") };

        MeshRenderer glass = Drawn<MeshRenderer>(world, "WindowGlass", "Transparent/Diffuse");
        glass.transform.localPosition = new Vector3(-15f, 8f, -19f);
        glass.gameObject.AddComponent<SetRenderLayer>().m_Layer = 3100;

        GameObject sun = SceneBuilder.Obj("Sun", world, new Vector3(0f, 30f, 0f));
        sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
        sun.AddComponent<Light>();
        GameObject tank = SceneBuilder.Obj("FishTank", world, new Vector3(-12f, 4f, -10f));
        tank.AddComponent<PlanarReflection>();
        tank.AddComponent<SpecularLighting>().specularLight = sun.transform;
        tank.GetComponent<WaterBase>().sharedMaterial = new Material(new Shader("FX/Water")) { name = "TankWater" };
        Drawn<MeshRenderer>(tank.transform, "WaterTile", "FX/Water").gameObject.AddComponent<WaterTile>();
    }

    static QualitySettingMaterialSwap.C_SwapMaterialInfo Swap(int below, string material)
    {
        QualitySettingMaterialSwap.C_SwapMaterialInfo info = new QualitySettingMaterialSwap.C_SwapMaterialInfo();
        info.m_SwapBelow = below;
        info.m_Replacements = new[] { new Material(new Shader("Room/Floor")) { name = material } };
        return info;
    }

    // ---- Camera and GUI effects ----

    /// <summary>
    /// The main camera's slow idle sway (the minigames turn it off while they run), and its tilt by a drag easing
    /// back over a second once let go.
    /// </summary>
    static void CameraEffects(GameObject camera)
    {
        Sway sway = camera.AddComponent<Sway>();
        sway.m_XAxis.m_Extent = 0.05f;
        sway.m_XAxis.m_Speed = 0.6f;
        sway.m_YAxis.m_Extent = 0.03f;
        sway.m_YAxis.m_Speed = 0.45f;
        sway.m_YAxis.m_TrackOffset = 1f;
        sway.m_ZAxis.m_Extent = 0f;

        DragRotation drag = camera.GetComponent<DragRotation>();
        drag.m_XReturnSpeed = drag.m_YReturnSpeed = 5f;
    }

    /// <summary>
    /// A sparkle where a finger touches the world, on the GUI over it: the effects' root in the screen's bottom
    /// left corner (touches come in pixels from there), each sparkle gone after half a second.
    /// </summary>
    static void TouchEffect(MainScene scene)
    {
        GameObject root = SceneBuilder.Widget(scene.GuiRoot.transform, "TouchEffects", -Screen.width * 0.5f, -Screen.height * 0.5f);
        GameObject sparkle = SceneBuilder.Prefab("TouchSparkle");
        sparkle.layer = SceneBuilder.GuiLayer;
        sparkle.AddComponent<UISprite>().spriteName = "TouchSparkle";
        TouchGUIEffect effect = root.AddComponent<TouchGUIEffect>();
        effect.m_WorldInputScript = scene.Camera.GetComponent<MobileInput>();
        effect.m_EffectRoot = root;
        effect.m_EffectPrefab = sparkle;
        effect.m_SpriteDepth = 50;
        effect.m_Trigger = TouchPhase.Began;
        effect.m_EffectLifeTime = 0.5f;
    }

    /// <summary>
    /// The info popups and the help screen (a group with a BackButton) slide up each time they show. The help screen's
    /// Back, which always goes back, puts it back to the start; an info popup's Back waits for the camera.
    /// </summary>
    static void InfoPopups(MainScene scene)
    {
        foreach (GUIController.C_GUIGroup group in scene.Gui.m_GUIGroups)
        {
            Transform root = SceneBuilder.Root(group);
            Transform back = root.Find("BackButton");
            bool help = group.m_Name == OptionsPart.HelpGUIName;
            if (!(help || group.m_Name.EndsWith("Info")) || back == null) continue;
            TweenPosition slide = root.gameObject.AddComponent<TweenPosition>();
            slide.from = root.localPosition + new Vector3(0f, -200f, 0f);
            slide.to = root.localPosition;
            slide.duration = 0.25f;
            root.gameObject.AddComponent<OnEnableTweenReset>();
            if (help) back.gameObject.AddComponent<BS_ResetTween>().m_Tweener = slide;
        }
    }
}

// The dog's model at high or low detail, fur layers, the detail chosen for the device, and the camera and GUI
// effects, driven as a user does; what a picture would show is checked where the code sets it (meshes, materials,
// render queues, layers, textures, the camera's offsets).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RenderingEffectsTests : GameTest
{
    const string BlueCollar = "(0)Item [0000 000040 Blue Collar]";

    /// <summary>The game started on a device (GAME_DEVICE), its first client in the room.</summary>
    static void ToTheRoomOn(string device)
    {
        Environment.SetEnvironmentVariable("GAME_DEVICE", device);
        ToTheRoom(1.5f);
    }

    static Transform Dog { get { return ClientManager.MainClient.transform; } }

    static Renderer Part(Transform root, string name)
    {
        return root.GetComponentsInChildren<Renderer>(true).First(r => r.name == name);
    }

    [Fact]
    public void OnAWeakDeviceTheDogAndItsOutfitAreTheLowResMeshes()
    {
        ToTheRoomOn("systemMemorySize=512");
        GameObject lowRes = Resources.Load<GameObject>(DogClients.ModelPath(ClientManager.MainClient.Definition.m_Type) + "_LOD");
        Assert.Same(((SkinnedMeshRenderer)Part(lowRes.transform, "Body")).sharedMesh, ((SkinnedMeshRenderer)Part(Dog, "Body")).sharedMesh);

        Use("Wardrobe");
        GameHost.Do("click CollarsTab");
        Assert.StartsWith("dropped", GameHost.Do("drop " + BlueCollar + " Closet"));
        Assert.Equal("CollarBlue_LOD", ((SkinnedMeshRenderer)Part(Dog, "Collar")).sharedMesh.name);
    }

    /// <summary>
    /// The rules picked in order low, mid, high, the default (mid) when none holds; a string rule matches any of
    /// its names in any case. The setting gives the quality, the dog's model, the fur, the floor's material and
    /// the GUI's sprite sheet.
    /// </summary>
    [Theory]
    [InlineData("", "Simple", false, 4, "Floor_Mid", "GUIAtlas")]
    [InlineData("systemMemorySize=512", "Fastest", true, 1, "Floor_Low", "GUIAtlas_Low")]
    [InlineData("graphicsDeviceName=ARM MALI-400 MP", "Fastest", true, 1, "Floor_Low", "GUIAtlas_Low")]
    [InlineData("systemMemorySize=2048", "Beautiful", false, 6, "Floor", "GUIAtlas")]
    [InlineData("systemMemorySize=2048;graphicsDeviceName=Adreno (TM) 200", "Fastest", true, 1, "Floor_Low", "GUIAtlas_Low")]
    public void TheDetailSettingIsChosenForTheDeviceAndApplied(string device, string quality, bool lowResDog, int furLayers, string floor, string atlas)
    {
        Environment.SetEnvironmentVariable("GAME_DEVICE", device);
        GameHost.Launch();
        GameHost.Do("wait 3.5");
        Assert.Equal(quality, QualitySettings.names[QualitySettings.GetQualityLevel()]);
        Assert.Equal(lowResDog, DetailAdjuster.Instance.CurrentDetailSetting.m_UseLowResDogModel);
        Assert.Equal(furLayers, Camera.main.GetComponent<FurLayerManager>().m_MaxLayers);
        Assert.Equal(floor, GameObject.Find("Floor").GetComponent<Renderer>().sharedMaterial.name);
        Assert.Equal(atlas, GameObject.Find("GUIAtlas").GetComponent<UIAtlas>().spriteMaterial.mainTexture.name);
    }

    [Fact]
    public void FurPiecesFarOffShareTheBackLayerAndCloseUpGetALayerEachDrawnNearestLast()
    {
        ToTheRoomOn("");
        Renderer[] outers = Dog.GetComponentsInChildren<FurShader>().Select(f => f.OuterObject.GetComponent<Renderer>()).ToArray();
        Assert.Equal(3, outers.Length);
        // From the room (farther than the back layer's threshold): one mask, drawn after the near layers (none).
        Assert.All(outers, o => Assert.Equal(3001, o.sharedMaterial.renderQueue));
        Assert.Single(outers.Select(o => o.sharedMaterial.GetTexture("_AlphaTex")).Distinct());
        RenderTexture mask = (RenderTexture)outers[0].sharedMaterial.GetTexture("_AlphaTex");
        Assert.Equal(new[] { 768, 576 }, new[] { mask.width, mask.height });
        // The mask's parts are off screen between passes; the face is back as it was after cutting fur from it.
        Assert.Equal("NoRender", LayerMask.LayerToName(Dog.GetComponentInChildren<FurShader>().FinsObject.layer));
        Renderer face = Part(Dog, "HeadMesh");
        Assert.Equal("DogFace", face.sharedMaterial.name);
        Assert.Equal("Default", LayerMask.LayerToName(face.gameObject.layer));

        // In the closet, close up: a layer (and mask) each, the nearer drawn later; the chest, past the back layer's
        // distance, in the back layer, drawn after them.
        Use("Wardrobe");
        GameHost.Do("wait 2.5");
        Assert.Equal(new[] { 3001, 3000, 3002 }, new[] { "Fur_Tail", "Fur_Back", "Fur_Chest" }.Select(n => Part(Dog, n + "_outer").sharedMaterial.renderQueue));
        Assert.Equal(3, outers.Select(o => o.sharedMaterial.GetTexture("_AlphaTex")).Distinct().Count());
    }

    [Fact]
    public void FurOutOfViewIsCulledAndAWeakDeviceDrawsOneMaskWithoutTheNegativePass()
    {
        ToTheRoomOn("systemMemorySize=512");
        // Out of the view at the closet (its view looks away from the dog), in it again back in the room.
        CullingNotifier core = Dog.GetComponentInChildren<FurShader>().OuterObject.GetComponent<CullingNotifier>();
        GameHost.Do("tap Wardrobe");
        GameHost.Do("wait 1.2");
        Assert.False(core.Visible);
        GameHost.Do("click BackButton");
        GameHost.Do("wait 1.5");
        Assert.True(core.Visible);
        GameHost.Do("tap Wardrobe");
        GameHost.Do("wait 1.2");
        Assert.False(core.Visible);

        // One layer allowed: every piece in the back layer, at a half-size mask; the face is not a negative part.
        Renderer outer = core.GetComponent<Renderer>();
        Assert.Equal(3001, outer.sharedMaterial.renderQueue);
        Assert.Equal(384, ((RenderTexture)outer.sharedMaterial.GetTexture("_AlphaTex")).height);
        var negatives = (System.Collections.IList)typeof(FurLayerManager).GetField("m_NegativeObjects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(Camera.main.GetComponent<FurLayerManager>());
        Assert.Empty(negatives);
    }

    [Fact]
    public void TheRoomsPropsTakeTheirRenderQueueAndTheWaterItsTankAndLight()
    {
        GameHost.Launch();
        GameHost.Do("wait 3.5");
        Assert.Equal(3100, GameObject.Find("WindowGlass").GetComponent<Renderer>().sharedMaterial.renderQueue);
        WaterTile tile = UnityEngine.Object.FindObjectOfType<WaterTile>();
        GameObject tank = GameObject.Find("FishTank");
        Assert.Same(tank.GetComponent<WaterBase>(), tile.waterBase);
        Assert.Same(tank.GetComponent<PlanarReflection>(), tile.reflection);
        Vector4 light = tank.GetComponent<WaterBase>().sharedMaterial.GetVector("_WorldLightDir");
        Assert.True(Vector3.Distance(GameObject.Find("Sun").transform.forward, new Vector3(light.x, light.y, light.z)) < 1e-4f);
    }

    [Fact]
    public void TheCameraSwaysTiltsWithADragAndEasesBackAndATouchSparklesForHalfASecond()
    {
        ToTheRoomOn("");
        TransformOffset offset = Camera.main.GetComponent<TransformOffset>();
        Vector3 before = offset.PrevPositionalOffset;
        GameHost.Do("wait 0.5");
        Assert.NotEqual(before, offset.PrevPositionalOffset);
        Assert.InRange(offset.PrevPositionalOffset.magnitude, 0f, 0.06f);

        // A finger dragged slowly to the right (no swipe: the view stays) turns the view by up to the room view's
        // limit, and it eases back once let go.
        GameHost.Do("drag 300 300 450 300 1.5");
        Assert.Equal("CT_Room", Camera.main.GetComponent<CameraTargetController>().CurrentTarget.name);
        Assert.InRange(offset.PrevRotationalOffset.y, 1f, 25f);
        GameHost.Do("wait 1.5");
        Assert.InRange(offset.PrevRotationalOffset.y, -0.1f, 0.1f);

        // A touch on the dog sparkles where it touched; one on something that takes no touches does not.
        Transform effects = GameObject.Find("TouchEffects").transform;
        string tapped = GameHost.Do("tap " + Dog.name);
        Assert.Equal(1, effects.childCount);
        Transform sparkle = effects.GetChild(0);
        string[] at = tapped.Substring(tapped.LastIndexOf(' ') + 1).Split(',');
        // At the touch's pixel (the tap shows it truncated), the root's pixel size being one.
        Assert.InRange(sparkle.localPosition.x - float.Parse(at[0]), 0f, 1f);
        Assert.InRange(sparkle.localPosition.y - float.Parse(at[1]), 0f, 1f);
        Assert.Equal(50, sparkle.GetComponent<UISprite>().depth);
        GameHost.Do("wait 0.5");
        Assert.Equal(0, effects.childCount);
        GameHost.Do("tap FishTank");
        Assert.Equal(0, effects.childCount);

        // Turned to the limit and, the finger still down, drawn back quickly: the view turns to the other side.
        Finger(TouchPhase.Began, 0f);
        for (int i = 0; i < 10; i++) Finger(TouchPhase.Moved, 2f);
        Assert.True(offset.PrevRotationalOffset.y > 1f);
        for (int i = 0; i < 5; i++) Finger(TouchPhase.Moved, -20f);
        Assert.True(offset.PrevRotationalOffset.y < -1f);
    }

    /// <summary>A frame with one finger down in the room's middle, moved sideways by the pixels.</summary>
    static void Finger(TouchPhase phase, float dx)
    {
        Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = new Vector2(300f, 300f), deltaPosition = new Vector2(dx, 0f), deltaTime = Engine.FrameStep });
        Engine.Step();
    }

    /// <summary>The sway's track wraps at a whole turn (2π), so its offset carries on as the sine it follows.</summary>
    [Fact]
    public void TheSwayFollowsItsSineAcrossTheWrap()
    {
        Sway.C_SwayAxisVariables axis = new Sway.C_SwayAxisVariables { m_Speed = 100f };
        double t = 0.0;
        for (int i = 0; i < 200; i++)
        {
            Engine.Step();
            axis.UpdateTrack();
            t += Time.deltaTime;
        }
        // 400 radians along: past 360 and many whole turns.
        Assert.Equal(Math.Sin(100.0 * t), axis.SwayOffset, 3);
    }

    [Fact]
    public void ABalanceFallShakesTheCameraAndTheSwayIsOffUntilTheGameCloses()
    {
        ToTheRoomOn("");
        Sway sway = Camera.main.GetComponent<Sway>();
        CameraShake shake = UnityEngine.Object.FindObjectOfType<BalanceMain>().GetComponent<CameraShake>();
        GameHost.Do("tap BalanceObject");
        GameHost.Do("click PlayButton");
        GameHost.Do("click StartButton");
        Assert.False(sway.enabled);
        GameHost.Do("tilt 1 0 0");
        for (float t = 0f; t < 4.5f && !shake.CameraShakeEnabled; t += 0.1f) GameHost.Do("wait 0.1");
        Assert.True(shake.CameraShakeEnabled);
        GameHost.Do("wait 0.5");
        Assert.False(shake.CameraShakeEnabled);

        GameHost.Do("tilt 0 0 0");
        GameHost.Do("wait 4");
        GameHost.Do("click QuitButton");
        GameHost.Do("click ContinueButton");
        GameHost.Do("wait 1");
        Assert.True(sway.enabled);
    }

    [Fact]
    public void InfoPopupsSlideUpWhenShownARefusedBackLeavesThemAndTheHelpScreensBackResetsItsSlide()
    {
        ToTheRoomOn("");
        GameHost.Do("tap Wardrobe");
        Transform popup = GameObject.Find("DressupInfo").transform;
        Assert.InRange(popup.localPosition.y, -200f, -1f);
        GameHost.Do("click BackButton");
        GameHost.Do("wait 0.3");
        Assert.Equal(0f, popup.localPosition.y, 3);
        Assert.Contains("group DressupInfo", GameHost.Do("screen"));

        GameHost.Do("wait 3");
        GameHost.Do("click BackButton");
        GameHost.Do("wait 3");
        GameHost.Do("click OptionsButton");
        GameHost.Do("click HelpButton");
        Transform help = GameObject.Find(OptionsPart.HelpGUIName).transform;
        GameHost.Do("wait 0.3");
        Assert.Equal(0f, help.localPosition.y, 3);
        GameHost.Do("click BackButton");
        Assert.Equal(-200f, help.localPosition.y, 3);
    }

    [Fact]
    public void TheBathsToolsEmitAsTheirStageSaysTheLatherOnlyWhileInUse()
    {
        ToTheRoomOn("");
        Use("Bath");
        Assert.True(GameObject.Find("BathShowerTool(Clone)").GetComponent<ParticleSystem>().isPlaying);
        GameHost.Do("drag 420 384 640 384 2.5");
        GameHost.Do("wait 1.2");
        Assert.False(GameObject.Find("BathLatherTool(Clone)").GetComponent<ParticleSystem>().isPlaying);
    }

    /// <summary>
    /// Shakes set to play on start or on enable play their own shake and end with it; two one-off shakes ending
    /// together end the play, so the next one plays in full. A turn past straight down comes off as it went on.
    /// </summary>
    [Fact]
    public void ShakesPlayTheirOwnShakeAndEndAndATurnPastStraightDownComesOffExactly()
    {
        Shake onStart = null, onEnable = null;
        TransformOffset turned = null;
        Engine.Build(() =>
        {
            onStart = new GameObject("OnStart").AddComponent<Shake>();
            onStart.m_PlayOnStart = true;
            onEnable = new GameObject("OnEnable").AddComponent<Shake>();
            onEnable.m_PlayOnEnable = true;
            onStart.m_DefaultShake = Bump();
            onEnable.m_DefaultShake = Bump();
            turned = new GameObject("Turned").AddComponent<TransformOffset>();
        });
        Engine.Step();
        TransformOffset offset = onStart.GetComponent<TransformOffset>();
        Assert.Equal(1f, offset.PrevPositionalOffset.x);
        Assert.Equal(1f, onEnable.GetComponent<TransformOffset>().PrevPositionalOffset.x);
        for (int i = 0; i < 60; i++) Engine.Step();
        Assert.Equal(Vector3.zero, offset.PrevPositionalOffset);

        onStart.Play(new[] { Bump(), Bump() });
        for (int i = 0; i < 60; i++) Engine.Step();
        onStart.Play(Bump());
        Engine.Step();
        Assert.Equal(1f, offset.PrevPositionalOffset.x);

        Quaternion down = Quaternion.Euler(80f, 0f, 0f);
        turned.transform.localRotation = down;
        for (int i = 0; i < 3; i++)
        {
            turned.AddRotationalOffset(new Vector3(20f, 0f, 0f));
            Engine.Step();
        }
        Engine.Step();
        Assert.True(Vector3.Distance(down * Vector3.forward, turned.transform.forward) < 1e-4f);
    }

    /// <summary>A shake one along x for a second.</summary>
    static Shake.C_ShakeInfo Bump()
    {
        return new Shake.C_ShakeInfo { m_XCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f) };
    }

    /// <summary>
    /// The orbit camera (no scene has one): a held finger turns it about its target's pivot by the axes, its pitch
    /// clamped to the limits, two fingers spreading apart zoom it in, down to the nearest distance.
    /// </summary>
    [Fact]
    public void TheOrbitCameraTurnsAboutItsPivotWithinItsLimitsAndZoomsByTwoFingers()
    {
        CameraOrbit orbit = null;
        Engine.Build(() =>
        {
            GameObject target = new GameObject("Target");
            target.transform.position = new Vector3(0f, 1f, 0f);
            orbit = new GameObject("Orbit").AddComponent<CameraOrbit>();
            orbit.m_Target = target.transform;
            orbit.m_Offset = new Vector3(0f, 1f, 0f);
        });
        Engine.Step();
        Vector3 pivot = new Vector3(0f, 2f, 0f);
        Assert.True(Vector3.Distance(new Vector3(0f, 2f, -10f), orbit.transform.position) < 1e-4f);

        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved });
        Input.SetAxis("Mouse X", 10f);
        Input.SetAxis("Mouse Y", -100f);
        Engine.Step();
        Assert.Equal(50f, orbit.transform.eulerAngles.y, 3);
        Assert.Equal(90f, orbit.transform.eulerAngles.x, 3);
        Assert.Equal(10f, Vector3.Distance(pivot, orbit.transform.position), 3);

        Input.SetAxis("Mouse X", 0f);
        Input.SetAxis("Mouse Y", 0f);
        Pinch(TouchPhase.Began, 200f);
        Assert.Equal(10f, orbit.m_Distance, 3);
        Pinch(TouchPhase.Moved, 216f);
        Assert.Equal(6f, orbit.m_Distance, 3);
        Pinch(TouchPhase.Moved, 260f);
        Assert.Equal(5f, orbit.m_Distance, 3);
    }

    /// <summary>A frame with two fingers that far apart across the screen's middle.</summary>
    static void Pinch(TouchPhase phase, float apart)
    {
        Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = new Vector2(512f - apart * 0.5f, 384f) },
            new Touch { fingerId = 1, phase = phase, position = new Vector2(512f + apart * 0.5f, 384f) });
        Engine.Step();
    }
}

// Main scene part: the runner minigame. The dog runs on the rim of a turning world, far from the room; rows of
// treats and obstacles come round towards it from +z; the user swipes left / right to change lanes and up to jump.
using UnityEngine;

public static class RunnerPart
{
    public const string Name = "Runner";

    /// <summary>The world's radius: its centre is this far to the runner's left, the items' templates as far right of it.</summary>
    public const float WorldRadius = 60f;

    /// <summary>The room object the user taps, at the front left of the room's view (clear of the others in the line of sight).</summary>
    public static readonly Vector3 ObjectPosition = new Vector3(-6.5f, 0f, 8.5f);

    /// <summary>The game itself, far from the room.</summary>
    public static readonly Vector3 GamePosition = new Vector3(-500f, 0f, 500f);

    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        MinigamesPart.Minigame m = MinigamesPart.AddMinigame<RunnerMain>(scene, Name, ObjectPosition, GamePosition);
        RunnerMain runner = (RunnerMain)m.Main;
        // The camera sits behind the dog, looking along its run (+z), so a swipe right moves it right on screen.
        m.GameTarget.transform.position = GamePosition + new Vector3(0f, 9f, -22f);
        m.GameTarget.transform.rotation = Quaternion.LookRotation(new Vector3(0f, 2f, 20f) - new Vector3(0f, 9f, -22f));
        runner.m_VOSwipe = MinigamesPart.VO("MinigameRunnerSwipe");
        runner.m_VOGameOverLowScore = MinigamesPart.VO("MinigameRunnerGameOverLowScore");
        runner.m_VOGameOverGoodScore = MinigamesPart.VO("MinigameRunnerGameOverGoodScore");

        // Children in the order the scripts look them up: the game's particles before any under the dog.
        SceneBuilder.Obj("Particles", m.Game.transform).AddComponent<ParticleSystem>();
        RunnerDog dog = Dog(scene, m.Game.transform);
        GameObject worldObj = SceneBuilder.Obj("World", m.Game.transform);
        RunnerWorld world = worldObj.AddComponent<RunnerWorld>();
        world.m_WorldObject = SceneBuilder.Obj("Ground", worldObj.transform, new Vector3(-WorldRadius, 0f, 0f));
        runner.m_RunnerWorld = world;

        Settings(m.Game.GetComponent<RunnerSettings>(), dog);
        Gui(runner, m.GameGui);
    }

    /// <summary>The dog: the client's own, borrowed, with the runner's clips in its Animation.</summary>
    static RunnerDog Dog(MainScene scene, Transform parent)
    {
        GameObject obj = SceneBuilder.Obj("RunnerDog", parent);
        RunnerDog dog = obj.AddComponent<RunnerDog>();
        dog.m_UseClientDog = true;
        dog.m_CanterRunAnim = MinigamesPart.DogClip(scene, "runner_canter", 0.6f, WrapMode.Loop);
        dog.m_CanterJumpAnim = MinigamesPart.DogClip(scene, "runner_jump", 0.75f, WrapMode.Loop);
        dog.m_CanterJumpLandAnim = MinigamesPart.DogClip(scene, "runner_jump_land", 0.5f, WrapMode.Once);
        dog.m_CanterLeanLeftAnim = MinigamesPart.DogClip(scene, "runner_lean_left", 0.6f, WrapMode.Loop);
        dog.m_CanterLeanRightAnim = MinigamesPart.DogClip(scene, "runner_lean_right", 0.6f, WrapMode.Loop);
        dog.m_CrashAnims.Add(MinigamesPart.DogClip(scene, "runner_crash", 2.0f, WrapMode.ClampForever));
        dog.m_LeanCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        dog.m_JumpTiltCurve = new AnimationCurve(new Keyframe(0f, -0.3f), new Keyframe(0.5f, 0f), new Keyframe(1f, 0.3f));
        dog.m_FootStepSound = SceneBuilder.Sound("RunnerFootStep", 0.1f);
        dog.m_LandJumpSound = SceneBuilder.Sound("RunnerLand", 0.3f);
        // The crash particles follow the dog's head bone (CAT_Head).
        SceneBuilder.Obj("CrashParticles", obj.transform).AddComponent<ParticleSystem>();
        return dog;
    }

    static void Settings(RunnerSettings settings, RunnerDog dog)
    {
        settings.m_XMLFileName = "RunnerPatterns";
        settings.m_LaneCount = 3;
        settings.m_GameWidth = 30f;
        settings.m_StartSpeed = 20f;
        settings.m_SpeedIncreaseMax = 20f;
        settings.m_StartSpawnDensity = 1.5f;
        settings.m_SpawnDensityIncreaseMax = 1f;
        settings.m_SpeedIncreaseCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        settings.m_SpawnDensityCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        settings.m_SwitchLaneAudioClip = SceneBuilder.Sound("RunnerSwitchLane");
        settings.m_JumpAudioClip = SceneBuilder.Sound("RunnerJump");

        GameObject pooled = SceneBuilder.Prefab("RunnerCollectable");
        settings.m_CollectablePrefab = pooled.AddComponent<RunnerCollectable>();
        settings.m_RewardCollectables.Add(Item("RunnerTreat", 1, 0f));
        settings.m_HighRewardCollectables.Add(Item("RunnerBone", 5, 0f));
        settings.m_DodgeObstacles.Add(Item("RunnerHydrant", 0, 0f));
        settings.m_JumpObstacles.Add(Item("RunnerHurdle", 0, dog.m_JumpMaxHeight * 0.4f));
    }

    /// <summary>An item template, as far right of the world's centre as the dog's line is.</summary>
    static GameObject Item(string name, int score, float jumpClearHeight)
    {
        GameObject item = SceneBuilder.Prefab(name);
        item.transform.localPosition = new Vector3(WorldRadius, 0f, 0f);
        RunnerCollectableSettings s = item.AddComponent<RunnerCollectableSettings>();
        s.m_OnCollectedScore = score;
        s.m_JumpClearHeight = jumpClearHeight;
        s.m_OnCollectedHideMesh = true;
        s.m_OnCollectedAudioClip = SceneBuilder.Sound(name + "Collected");
        SceneBuilder.Obj("Mesh", item.transform).AddComponent<MeshRenderer>();
        return item;
    }

    /// <summary>The game's screen: the score, the high score, and the marker shown once the score beats it.</summary>
    static void Gui(RunnerMain runner, Transform gui)
    {
        SceneBuilder.Label(gui, "ScoreTitle", "RunnerScore", null, -400f, 330f);
        runner.m_ScoreLabel = SceneBuilder.Label(gui, "ScoreLabel", null, "0", -300f, 330f);
        SceneBuilder.Label(gui, "HighScoreTitle", "RunnerHighScore", null, -400f, 290f);
        runner.m_HighScoreLabel = SceneBuilder.Label(gui, "HighScoreLabel", null, "0", -300f, 290f);
        GameObject marker = SceneBuilder.Widget(gui, "HighScoreMarker", -200f, 290f);
        runner.m_HighScoreMarker = marker.AddComponent<UISprite>();
        runner.m_HighScoreMarker.spriteName = "HighScoreMarker";
        SceneBuilder.Label(marker.transform, "NewHighScoreLabel", "RunnerNewHighScore");
        marker.SetActive(false);
    }
}

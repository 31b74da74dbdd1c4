// Main scene part: the Bubbles and Tug toy minigames (built with MinigamesPart.AddMinigame, on its shared screens).
using System.Collections.Generic;
using UnityEngine;

public static class BubblesTugToyPart
{
    /// <summary>The screen a lost tug toy round shows (TugToyMain.RoundLost names it).</summary>
    public const string RoundLostGUI = "MiniGameRoundLost";

    /// <summary>The tug toy's layers: the toy's end the finger presses on first, then the area the pull is tracked on.</summary>
    public const int ToyLayer = 13, TouchAreaLayer = 12;

    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        BuildBubbles(scene);
        BuildTugToy(scene);
    }

    static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    }

    // ---- Bubbles ----

    /// <summary>
    /// The bubbles game: a machine blows bubbles down three lanes onto the dog, who is swiped from lane to lane;
    /// a good bubble popped on its face scores and adds time, a bad one takes time.
    /// </summary>
    static void BuildBubbles(MainScene scene)
    {
        Vector3 at = new Vector3(-200f, 0f, 200f);
        // BubblesMain requires its settings: they come with it, before the helper's plain MinigameSettings.
        MinigamesPart.Minigame m = MinigamesPart.AddMinigame<BubblesMain>(scene, "Bubbles", new Vector3(-2.5f, 0f, 8f), at);
        BubblesMain game = (BubblesMain)m.Main;
        // The lanes are 40 wide and the bubbles fall from 30 high: the camera stands back to see them all.
        m.GameTarget.transform.position = at + new Vector3(0f, 10f, 90f);
        m.GameTarget.transform.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, -1f));
        game.m_VOGoodBubble = MinigamesPart.VO("MinigameBubblesGood");
        game.m_VOBadBubble = MinigamesPart.VO("MinigameBubblesBad");
        game.m_MotorAudioSource = m.Game.AddComponent<AudioSource>();
        game.m_MotorStartSound = SceneBuilder.Sound("BubblesMotorStart", 1.0f);
        game.m_MotorLoopSound = SceneBuilder.Sound("BubblesMotorLoop", 2.0f);
        game.m_BubbleAmbientAudioSource = SceneBuilder.Obj("Ambient", m.Game.transform).AddComponent<AudioSource>();
        game.m_BubbleAmbientSound = SceneBuilder.Sound("BubblesAmbient", 4.0f);
        SceneBuilder.Obj("Particles", m.Game.transform).AddComponent<ParticleSystem>();

        BubblesSettings settings = m.Game.GetComponent<BubblesSettings>();
        settings.m_XMLFileName = "BubblesPatterns";
        settings.m_SpeedIncreaseCurve = Linear();
        settings.m_SpawnDensityCurve = Linear();
        settings.m_SwitchLaneAudioClip = SceneBuilder.Sound("BubblesSwitchLane");
        settings.m_BubblePrefab = BubblePrefab();

        // The room's bubble machine: the level object's first child, its wheel turning while the game plays.
        GameObject wheel = SceneBuilder.Obj("BubbleWheel", m.Level0.transform, new Vector3(0f, 1.5f, 0f));
        wheel.AddComponent<Animation>().clip = SceneBuilder.Clip("bubble_wheel_turn", 2.0f, WrapMode.Loop);

        BubblesDog dog = SceneBuilder.Obj("BubblesDog", m.Game.transform).AddComponent<BubblesDog>();
        dog.m_IdleAnim = MinigamesPart.DogClip(scene, "bubbles_idle", 2.0f, WrapMode.Loop);
        dog.m_GameStartAnim = MinigamesPart.DogClip(scene, "bubbles_start", 2.0f, WrapMode.Once);
        dog.m_GameOverAnim = MinigamesPart.DogClip(scene, "bubbles_game_over", 2.0f, WrapMode.ClampForever);
        dog.m_DodgeLeftAnim = MinigamesPart.DogClip(scene, "bubbles_dodge_left", 0.4f, WrapMode.Once);
        dog.m_DodgeRightAnim = MinigamesPart.DogClip(scene, "bubbles_dodge_right", 0.4f, WrapMode.Once);
        dog.m_FaceHitBubbleAnim = MinigamesPart.DogClip(scene, "bubbles_face_hit", 0.5f, WrapMode.Once);

        // Along the top, clear of the middle of the screen where the swipes go.
        SceneBuilder.Label(m.GameGui, "TimeTitle", "BubblesTime", null, -150f, 340f);
        game.m_TimeSlider = SceneBuilder.Slider(m.GameGui, "TimeSlider", null, 50f, 340f);
        SceneBuilder.Label(m.GameGui, "HighScoreTitle", "BubblesHighScore", null, -420f, 340f);
        game.m_HighScoreLabel = SceneBuilder.Label(m.GameGui, "HighScoreLabel", null, "0", -330f, 340f);
        UISprite marker = SceneBuilder.Widget(m.GameGui, "HighScoreMarker", -330f, 300f).AddComponent<UISprite>();
        marker.spriteName = "HighScoreMarker";
        marker.gameObject.SetActive(false);
        game.m_HighScoreMarker = marker;
    }

    /// <summary>A bubble: its mesh (hidden until blown), the good and bad looks, the pop sounds and particles.</summary>
    static Bubble BubblePrefab()
    {
        GameObject go = SceneBuilder.Prefab("Bubble");
        go.AddComponent<MeshRenderer>();
        GameObject pop = SceneBuilder.Obj("PopParticles", go.transform);
        pop.AddComponent<ParticleSystem>();
        pop.AddComponent<MeshRenderer>();
        Bubble bubble = go.AddComponent<Bubble>();
        bubble.m_GoodMaterial = new Material(new Shader("Bubble")) { name = "BubbleGood" };
        bubble.m_BadMaterial = new Material(new Shader("Bubble")) { name = "BubbleBad" };
        bubble.m_GoodPopAudioClip = SceneBuilder.Sound("BubbleGoodPop");
        bubble.m_BadPopAudioClip = SceneBuilder.Sound("BubbleBadPop");
        return bubble;
    }

    // ---- Tug toy ----

    /// <summary>
    /// The tug toy game: the dog holds a toy in its mouth; the player presses on the toy's end and pulls it back,
    /// leaning to the side where the dog gives (the correct spot). The dog's strength running out wins the round,
    /// the player's loses it; the game is over after the allowed lost rounds.
    /// </summary>
    static void BuildTugToy(MainScene scene)
    {
        Vector3 at = new Vector3(200f, 0f, 200f);
        MinigamesPart.Minigame m = MinigamesPart.AddMinigame<TugToyMain>(scene, "TugToy", new Vector3(2.5f, 0f, 8f), at);
        TugToyMain game = (TugToyMain)m.Main;
        // The game faces the player (+z): the camera looks down on the toy's end, in the middle of the screen,
        // and a pull goes down the screen towards it.
        m.GameTarget.transform.position = at + new Vector3(0f, 16f, 30f);
        m.GameTarget.transform.rotation = Quaternion.LookRotation(new Vector3(0f, -16f, -28f));
        game.m_RoundWonGUIGroup = MinigamesPart.RoundWonGUI;
        game.m_RoundLostGUIGroup = RoundLostGUI;
        game.m_DrawDebugLines = false;
        m.Game.AddComponent<CameraShake>();

        game.m_DogHeadCenterMarker = SceneBuilder.Obj("DogHeadCenter", m.Game.transform);
        game.m_IdleLookAt = SceneBuilder.Obj("IdleLookAt", m.Game.transform, new Vector3(0f, 0f, 10f));
        // The area a pull is tracked on, shown while a round is played.
        GameObject area = SceneBuilder.Obj("TouchArea", m.Game.transform, new Vector3(0f, 0f, 5f));
        area.layer = TouchAreaLayer;
        Collider areaCollider = area.AddComponent<Collider>();
        areaCollider.size = new Vector3(30f, 0.1f, 30f);
        area.SetActive(false);
        game.m_TouchArea = area;
        GameObject limits = SceneBuilder.Obj("LimitMarkers", m.Game.transform);
        SceneBuilder.Obj("LeftLimit", limits.transform, new Vector3(-7.5f, 0f, 8f));
        SceneBuilder.Obj("RightLimit", limits.transform, new Vector3(7.5f, 0f, 8f));
        limits.SetActive(false);
        game.m_LimitMarkers = limits;

        TugToySettings settings = m.Game.GetComponent<TugToySettings>();
        GameObject toy = ToyPrefab();
        settings.m_TugToyOnePrefab = toy;
        settings.m_TugToyTwoPrefab = toy;
        settings.m_TugToyThreePrefab = toy;
        settings.m_DefaultRound = Round(0.25f, 10, 5f, 5f, 0.08f);
        settings.m_Rounds = new List<TugToyRound>
        {
            Round(0.4f, 10, 5f, 3f, 0.04f),
            Round(0.3f, 15, 5f, 4f, 0.06f),
            Round(0.25f, 20, 5f, 5f, 0.08f),
        };
        settings.m_IdleDogSounds.Add(SceneBuilder.Sound("TugToyDogIdle", 1.0f));
        settings.m_PullDogAudioSounds.Add(SceneBuilder.Sound("TugToyDogGrowl", 1.0f));
        settings.m_TugToyStretchSounds.Add(SceneBuilder.Sound("TugToyStretch", 0.8f));
        settings.m_PlayerWinningAudioClip = SceneBuilder.Sound("TugToyPlayerWinning");
        settings.m_WarmAreaAudioClip = SceneBuilder.Sound("TugToyWarm");
        settings.m_DogWinningAreaAudioClip = SceneBuilder.Sound("TugToyDogWinning");
        settings.m_RoundWonAudioClip = SceneBuilder.Sound("TugToyRoundWon");
        settings.m_RoundLostAudioClip = SceneBuilder.Sound("TugToyRoundLost");
        settings.m_RoundLostDogAudioClip = SceneBuilder.Sound("TugToyRoundLostDog");
        settings.m_VOEventRoundLost = MinigamesPart.VO("MinigameTugToyLost");

        // Facing the player, with the toy in its mouth.
        TugToyDogNew dog = SceneBuilder.Obj("TugToyDog", m.Game.transform).AddComponent<TugToyDogNew>();
        dog.m_IdleAnim = MinigamesPart.DogClip(scene, "tugtoy_idle", 2.0f, WrapMode.Loop);
        dog.m_GameStartAnim = MinigamesPart.DogClip(scene, "tugtoy_start", 1.5f, WrapMode.Once);
        dog.m_GameOverAnim = MinigamesPart.DogClip(scene, "tugtoy_game_over", 2.0f, WrapMode.ClampForever);
        dog.m_PullForwardAnim = MinigamesPart.DogClip(scene, "tugtoy_pull_forward", 2.0f, WrapMode.Loop);
        dog.m_PullBackAnim = MinigamesPart.DogClip(scene, "tugtoy_pull_back", 2.0f, WrapMode.Loop);
        dog.m_RoundWonAnim = MinigamesPart.DogClip(scene, "tugtoy_round_won", 2.0f, WrapMode.Once);
        dog.m_RoundLostAnim = MinigamesPart.DogClip(scene, "tugtoy_round_lost", 2.0f, WrapMode.Once);
        dog.m_IdleFaceAnim = MinigamesPart.DogClip(scene, "tugtoy_face_idle", 2.0f, WrapMode.Loop);
        dog.m_PullForwardFaceAnim = MinigamesPart.DogClip(scene, "tugtoy_face_pull_forward", 2.0f, WrapMode.Loop);
        dog.m_PullBackFaceAnim = MinigamesPart.DogClip(scene, "tugtoy_face_pull_back", 2.0f, WrapMode.Loop);
        dog.m_TailIdleAnim = MinigamesPart.DogClip(scene, "tugtoy_tail_wag", 1.0f, WrapMode.Loop);

        // Along the top and the sides, clear of the toy in the middle and the pull below it.
        game.m_RoundsWonLabel = SceneBuilder.Label(m.GameGui, "RoundsWonLabel", null, "TugToyWon", -420f, 340f);
        game.m_RoundsLostLabel = SceneBuilder.Label(m.GameGui, "RoundsLostLabel", null, "TugToyLost", -420f, 300f);
        SceneBuilder.Label(m.GameGui, "BestRoundTitle", "MinigameBestRoundTitle", null, -420f, 260f);
        game.m_BestRoundLabel = SceneBuilder.Label(m.GameGui, "BestRoundLabel", null, "0", -330f, 260f);
        game.m_DogStrengthSlider = SceneBuilder.Slider(m.GameGui, "DogStrengthSlider", null, 0f, 340f);
        game.m_PlayerStrengthSlider = SceneBuilder.Slider(m.GameGui, "PlayerStrengthSlider", null, 0f, 300f);
        game.m_LeanSlider = SceneBuilder.Slider(m.GameGui, "LeanSlider", null, 0f, 260f);
        UISprite pullMarker = SceneBuilder.Widget(m.GameGui, "PullMarker", 0f, 230f).AddComponent<UISprite>();
        pullMarker.spriteName = "PullMarker";
        game.m_PullMarkerSprite = pullMarker;
        UISprite marker = SceneBuilder.Widget(m.GameGui, "HighScoreMarker", -330f, 220f).AddComponent<UISprite>();
        marker.spriteName = "HighScoreMarker";
        marker.gameObject.SetActive(false);
        game.m_HighScoreMarker = marker;

        // A lost round: its own screen (a won one shows the shared MiniGameRoundWon). Its buttons go through the
        // inspected MiniGameInfo to the game's OnClick, as the round won screen's do.
        if (scene.Group(RoundLostGUI) == null)
        {
            Transform lost = SceneBuilder.Root(scene.AddGroup(RoundLostGUI));
            SceneBuilder.Label(lost, "RoundLostLabel", "MinigameRoundLost", null, 0f, 200f);
            scene.Button(lost, "NextRoundButton", 200f, -250f);
            scene.Button(lost, "FinishGameButton", -200f, -250f);
        }
    }

    /// <summary>
    /// A tug toy as SetupTugToy takes it apart: its first child holds TUGTOY_Root, whose TUGTOY_Bone is the end the
    /// player pulls (a collider on the toy layer, 2 long at rest).
    /// </summary>
    static GameObject ToyPrefab()
    {
        GameObject toy = SceneBuilder.Prefab("TugToyRope");
        Transform root = SceneBuilder.Chain(toy.transform, "TugToyRope_Model/TUGTOY_Root");
        root.gameObject.AddComponent<MeshRenderer>();
        GameObject end = SceneBuilder.Obj("TUGTOY_Bone", root, new Vector3(0f, 0f, 2f));
        end.layer = ToyLayer;
        end.AddComponent<Collider>().size = new Vector3(4f, 4f, 4f);
        return toy;
    }

    static TugToyRound Round(float correctAreaSize, int score, float playerStrength, float dogStrength, float spotOffsetMax)
    {
        TugToyRound round = new TugToyRound();
        round.m_CorrectAreaSize = correctAreaSize;
        round.m_ScoreAwarded = score;
        round.m_PlayerStrength = playerStrength;
        round.m_DogStrength = dogStrength;
        round.m_CorrectSpotOffsetMax = spotOffsetMax;
        return round;
    }
}

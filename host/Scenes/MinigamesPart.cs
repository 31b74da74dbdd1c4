// Main scene part: the minigames' shared GUI groups (the inspect screen of a tapped minigame object, instructions,
// pause, game over with its award panel, advert, round won), the helper adding one minigame (AddMinigame), and the
// Balance and Walkies minigames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button of the shared minigame screens: its click goes to the minigame being played, as MiniGameMain's
/// On…Button function named here (the screens are the same for every game; the game is the inspected
/// MiniGameInfo's, InspectableObjectManager.ActiveInfo, set when its object is tapped and kept until the game
/// closes).
/// </summary>
public class MinigameButton : MonoBehaviour
{
    public string m_Function;

    void OnClick()
    {
        MiniGameInfo info = InspectableObjectManager.ActiveInfo as MiniGameInfo;
        if (info != null && info.m_MiniGameMain != null)
        {
            info.m_MiniGameMain.SendMessage(m_Function, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public static class MinigamesPart
{
    /// <summary>The group a tapped minigame object shows: its title, description, high score, best round, PlayButton, BackButton.</summary>
    public const string InspectGUI = "MiniGameInspect";
    public const string InstructionsGUI = "MiniGameInstructions";
    public const string PauseGUI = "MiniGamePause";
    public const string GameOverGUI = "MiniGameGameOver";
    public const string AdvertGUI = "AdvertMiniGame";
    public const string RoundWonGUI = "MiniGameRoundWon";

    /// <summary>What AddMinigame built for one minigame; the caller adds the game's own fields, dog and widgets.</summary>
    public sealed class Minigame
    {
        /// <summary>The game's object (named as the game: its localisation keys are Name + Title/Description/Instructions/PanelAward).</summary>
        public GameObject Game;
        public MiniGameMain Main;
        /// <summary>The room object the user taps (Name + "Object", with a collider), saving the high score and best round.</summary>
        public MiniGameInfo Info;
        /// <summary>The info's level 0 object (Info.Objects[0]), under the room object.</summary>
        public GameObject Level0;
        public CameraTarget InspectTarget, GameTarget;
        /// <summary>The game's own GUI group (m_GameGUI = Name), with a PauseButton; the game's widgets go under GameGui.</summary>
        public GUIController.C_GUIGroup GameGroup;
        public Transform GameGui;
    }

    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        EnsureSharedGroups(scene);
        BuildBalance(scene);
        BuildWalkies(scene);
    }

    // ---- The helper ----

    /// <summary>
    /// Adds one minigame: its game object (T, with the settings it requires) at gamePosition far from the room,
    /// the camera target looking at it (m_GameCameraTarget; the room's is the return one), the room object at
    /// objectPosition the user taps (MiniGameInfo with one level, OTS_SetGUIGroupAndCameraTarget showing
    /// MiniGameInspect from its inspect target), swipes routed to the game (MobileInput.m_ExtraListeners), and
    /// its own GUI group named as the game with a PauseButton and a subtitle player. The shared groups are made
    /// on first use. Call it inside the scene's build (a part's Build).
    /// </summary>
    public static Minigame AddMinigame<T>(MainScene scene, string name, Vector3 objectPosition, Vector3 gamePosition) where T : MiniGameMain
    {
        EnsureSharedGroups(scene);
        Minigame m = new Minigame();

        // The game, far from the room; its camera looks at it from behind and above.
        m.Game = SceneBuilder.Obj(name, scene.World, gamePosition);
        m.Main = m.Game.AddComponent<T>();
        if (m.Game.GetComponent<MinigameSettings>() == null)
        {
            m.Game.AddComponent<MinigameSettings>();
        }
        m.GameTarget = scene.AddCameraTarget("CT_" + name, gamePosition + new Vector3(0f, 8f, 30f), gamePosition + new Vector3(0f, 3f, 0f));
        m.Main.m_GameCameraTarget = m.GameTarget;
        m.Main.m_CameraTransitionType = CameraTargetController.ETransitionType.ETT_Lerp;
        m.Main.m_ReturnCameraTarget = scene.RoomTarget;
        m.Main.m_CameraReturnTransitionType = CameraTargetController.ETransitionType.ETT_Lerp;
        m.Main.m_Music = SceneBuilder.Sound(name + "Music", 60f);
        m.Main.m_GameGUI = name;
        m.Main.m_VOGameOverLowScore = VO("MinigameGameOverLowScore");
        m.Main.m_VOGameOverGoodScore = VO("MinigameGameOverGoodScore");
        // A challenge award: credit and XP a point of score.
        m.Main.m_Awards.Add(new C_AwardInfo.C_AwardDef(C_AwardInfo.EAwardType.Challenge, 2, 1));
        scene.Camera.GetComponent<MobileInput>().m_ExtraListeners.Add(m.Game);

        // The room object: tapped, the camera goes to its inspect target and the inspect screen shows.
        GameObject obj = SceneBuilder.Obj(name + "Object", scene.World, objectPosition);
        Collider collider = obj.AddComponent<Collider>();
        collider.center = new Vector3(0f, 1f, 0f);
        collider.size = new Vector3(2f, 2f, 2f);
        m.Level0 = SceneBuilder.Obj(name + "Level0", obj.transform);
        m.Info = obj.AddComponent<MiniGameInfo>();
        m.Info.Objects.Add(new InspectableObjectInfo.ObjectData(m.Level0, 0, 1f));
        m.Info.m_MiniGameMain = m.Main;
        m.Info.m_RefusalAudioClip = SceneBuilder.Sound("Refusal");
        m.InspectTarget = scene.AddCameraTarget("CT_" + name + "Inspect", objectPosition + new Vector3(0f, 4f, 12f), objectPosition + new Vector3(0f, 1f, 0f));
        OTS_SetGUIGroupAndCameraTarget touch = obj.AddComponent<OTS_SetGUIGroupAndCameraTarget>();
        touch.m_Target = m.InspectTarget;
        touch.m_GroupName = InspectGUI;
        touch.m_CheckInspectableInfo = true;

        m.GameGroup = scene.AddGroup(name);
        m.GameGui = SceneBuilder.Root(m.GameGroup);
        SceneBuilder.Button(m.GameGui, "PauseButton", m.Game, "OnPauseButton", 440f, 330f);
        SceneBuilder.Dialogue(m.GameGui);
        return m;
    }

    /// <summary>A button of the shared screens calling the minigame being played's function (MinigameButton).</summary>
    public static GameObject ActiveGameButton(Transform parent, string name, string function, float x = 0f, float y = 0f)
    {
        GameObject button = SceneBuilder.Button(parent, name, null, "OnClick", x, y);
        button.AddComponent<MinigameButton>().m_Function = function;
        return button;
    }

    /// <summary>A VO group of one line (MiniGameMain.C_VOGroup).</summary>
    public static MiniGameMain.C_VOGroup VO(string uid)
    {
        MiniGameMain.C_VOGroup group = new MiniGameMain.C_VOGroup();
        MiniGameMain.C_VOInfo info = new MiniGameMain.C_VOInfo();
        info.m_UID = uid;
        group.VOInfos = new[] { info };
        return group;
    }

    /// <summary>
    /// A clip added to the client dogs' Animation (the animation group every breed instantiates), for a
    /// MinigameDog using the client's dog: the dog's Animation must know the clips it plays.
    /// </summary>
    public static AnimationClip DogClip(MainScene scene, string name, float length, WrapMode wrapMode)
    {
        ClientGenerator generator = scene.Camera.GetComponent<ClientGenerator>();
        GameObject client = (GameObject)generator.m_ClientDefinitions[0].m_Prefab;
        Animation animation = client.GetComponent<DogDefinition>().m_AnimationGroupPrefab.GetComponent<Animation>();
        AnimationClip clip = animation.GetClip(name);
        return clip != null ? clip : SceneBuilder.AddClip(animation, name, length, wrapMode);
    }

    // ---- The shared groups ----

    static void EnsureSharedGroups(MainScene scene)
    {
        if (scene.Group(InstructionsGUI) != null)
        {
            return;
        }

        Transform inspect = SceneBuilder.Root(scene.AddGroup(InspectGUI));
        SceneBuilder.WithInfo(SceneBuilder.Label(inspect, "TitleLabel", null, "<title>", 0f, 300f), InspectableObjectManager.eGameInfoDataType.Title);
        SceneBuilder.WithInfo(SceneBuilder.Label(inspect, "DescriptionLabel", null, "<description>", 0f, 220f), InspectableObjectManager.eGameInfoDataType.Description);
        SceneBuilder.WithInfo(SceneBuilder.Label(inspect, "HighScoreLabel", "MinigameHighScore", null, 0f, 150f), InspectableObjectManager.eGameInfoDataType.HighScore);
        SceneBuilder.WithInfo(SceneBuilder.Label(inspect, "BestRoundLabel", "MinigameBestRound", null, 0f, 110f), InspectableObjectManager.eGameInfoDataType.BestRound);
        ActiveGameButton(inspect, "PlayButton", "OnPlayButtonClick", 0f, -200f);
        // Through the manager to the inspected info (InspectableObjectInfo.OnClick: back to the room).
        scene.Button(inspect, "BackButton", -400f, -300f);
        SceneBuilder.Dialogue(inspect);

        Transform instructions = SceneBuilder.Root(scene.AddGroup(InstructionsGUI));
        SceneBuilder.WithInfo(SceneBuilder.Label(instructions, "TitleLabel", null, "<title>", 0f, 300f), InspectableObjectManager.eGameInfoDataType.Title);
        SceneBuilder.WithInfo(SceneBuilder.Label(instructions, "InstructionsLabel", null, "<instructions>", 0f, 150f), InspectableObjectManager.eGameInfoDataType.Instructions);
        ActiveGameButton(instructions, "StartButton", "OnEnsurePlaySuccess", 200f, -200f);
        ActiveGameButton(instructions, "BackButton", "OnEnsurePlayFailButton", -200f, -200f);
        SceneBuilder.Dialogue(instructions);

        Transform pause = SceneBuilder.Root(scene.AddGroup(PauseGUI));
        SceneBuilder.Label(pause, "PausedLabel", "MinigamePaused", null, 0f, 200f);
        ActiveGameButton(pause, "ResumeButton", "OnPauseBackButton", 0f, 50f);
        ActiveGameButton(pause, "RestartButton", "OnRestartButton", 0f, -50f);
        ActiveGameButton(pause, "QuitButton", "OnQuitButton", 0f, -150f);

        GUIController.C_GUIGroup gameOverGroup = scene.AddGroup(GameOverGUI);
        Transform gameOver = SceneBuilder.Root(gameOverGroup);
        SceneBuilder.Label(gameOver, "GameOverLabel", "MinigameGameOver", null, 0f, 320f);
        SceneBuilder.WithInfo(SceneBuilder.Label(gameOver, "HighScoreLabel", "MinigameHighScore", null, 0f, 280f), InspectableObjectManager.eGameInfoDataType.HighScore);
        SceneBuilder.WithInfo(SceneBuilder.Label(gameOver, "BestRoundLabel", "MinigameBestRound", null, 0f, 250f), InspectableObjectManager.eGameInfoDataType.BestRound);
        // MiniGameMain finds the panel as "GameOver/AwardPanel" in the group's objects.
        GameObject awardRoot = SceneBuilder.Widget(gameOver, "GameOver");
        gameOverGroup.m_GUIObjects.Add(awardRoot);
        SceneBuilder.AwardPanel(awardRoot.transform);
        ActiveGameButton(gameOver, "RestartButton", "OnRestartButton", -200f, -300f);
        ActiveGameButton(gameOver, "ContinueButton", "OnContinueToQuitButton", 200f, -300f);
        SceneBuilder.Dialogue(gameOver, 0f, -200f);

        Transform advert = SceneBuilder.Root(scene.AddGroup(AdvertGUI));
        SceneBuilder.Label(advert, "AdvertLabel", "MinigameAdvert", null, 0f, 100f);
        ActiveGameButton(advert, "ContinueButton", "OnAdvertContinueButton", 0f, -250f);

        // The games read these buttons by name in their OnClick (MiniGameInfo hands the click on).
        Transform roundWon = SceneBuilder.Root(scene.AddGroup(RoundWonGUI));
        SceneBuilder.Label(roundWon, "RoundWonLabel", "MinigameRoundWon", null, 0f, 200f);
        scene.Button(roundWon, "NextRoundButton", 200f, -250f);
        scene.Button(roundWon, "FinishGameButton", -200f, -250f);
    }

    // ---- Balance ----

    /// <summary>The balance game: the dog stands on a ball with a snack on its nose; tilting keeps it upright.</summary>
    static void BuildBalance(MainScene scene)
    {
        Minigame m = AddMinigame<BalanceMain>(scene, "Balance", new Vector3(-6f, 0f, -4f), new Vector3(-200f, 0f, 0f));
        BalanceMain game = (BalanceMain)m.Main;
        game.m_CameraPositionOffsetStrength = new Vector3(1.0f, 0.5f, 2.0f);
        game.m_CameraRotationOffsetStrength = new Quaternion(3.0f, 6.0f, 2.0f, 0.0f);
        game.m_VOGetUp = VO("MinigameBalanceGetUp");
        game.m_VOBalanceMove = VO("MinigameBalanceMove");
        game.m_VOHitGround = VO("MinigameBalanceHitGround");
        m.Game.AddComponent<CameraShake>();

        BalanceSettings settings = m.Game.GetComponent<BalanceSettings>();
        GameObject snack = SceneBuilder.Prefab("BalanceSnack");
        SceneBuilder.Obj("SnackMesh", snack.transform).AddComponent<MeshRenderer>();
        settings.m_DefaultRound = Round(snack, 20f, 0.2f, 1.5f, 0.1f, 20);
        settings.m_Rounds = new List<BalanceRound>
        {
            Round(snack, 6f, 0.1f, 1.0f, 0.05f, 5),
            Round(snack, 10f, 0.15f, 1.2f, 0.08f, 10),
            Round(snack, 15f, 0.2f, 1.5f, 0.1f, 20),
        };
        settings.m_RoundWonShowAudioClip = SceneBuilder.Sound("BalanceRoundWonShow");
        settings.m_RoundWonHideAudioClip = SceneBuilder.Sound("BalanceRoundWonHide");
        settings.m_SnackLandAudioClip = SceneBuilder.Sound("BalanceSnackLand");
        settings.m_SnackEatingAudioClip = SceneBuilder.Sound("BalanceSnackEating");
        settings.m_HitGroundAudioClip = SceneBuilder.Sound("BalanceHitGround");
        settings.m_CountdownAudioClip = SceneBuilder.Sound("BalanceCountdown", 0.2f);
        settings.m_CountdownQuickAudioClip = SceneBuilder.Sound("BalanceCountdownQuick", 0.2f);

        BalanceDog dog = SceneBuilder.Obj("BalanceDog", m.Game.transform).AddComponent<BalanceDog>();
        dog.m_IdleAnim = DogClip(scene, "balance_idle", 2.0f, WrapMode.Loop);
        dog.m_GameStartAnim = DogClip(scene, "balance_start", 3.0f, WrapMode.Once);
        dog.m_LeanLeftAnim = DogClip(scene, "balance_lean_left", 1.0f, WrapMode.Loop);
        dog.m_LeanRightAnim = DogClip(scene, "balance_lean_right", 1.0f, WrapMode.Loop);
        dog.m_FallLeftAnim = DogClip(scene, "balance_fall_left", 1.5f, WrapMode.ClampForever);
        dog.m_FallRightAnim = DogClip(scene, "balance_fall_right", 1.5f, WrapMode.ClampForever);
        dog.m_RoundWonAnim = DogClip(scene, "balance_round_won", 2.5f, WrapMode.Once);
        dog.m_FaceAnim = DogClip(scene, "balance_face", 2.0f, WrapMode.Loop);
        dog.m_TailIdleAnim = DogClip(scene, "balance_tail_wag", 1.0f, WrapMode.Loop);

        SceneBuilder.Label(m.GameGui, "RoundTitle", "MinigameRound", null, -420f, 340f);
        game.m_RoundLabel = SceneBuilder.Label(m.GameGui, "RoundLabel", null, "0", -330f, 340f);
        SceneBuilder.Label(m.GameGui, "BestRoundTitle", "MinigameBestRoundTitle", null, -420f, 300f);
        game.m_BestRoundLabel = SceneBuilder.Label(m.GameGui, "BestRoundLabel", null, "0", -330f, 300f);
        game.m_TimeLabel = SceneBuilder.Label(m.GameGui, "TimeLabel", null, "00:00:00", 0f, 340f);
        game.m_BalanceSlider = SceneBuilder.Slider(m.GameGui, "BalanceSlider", null, 0f, -330f);
        UISprite marker = SceneBuilder.Widget(m.GameGui, "HighScoreMarker", 0f, 290f).AddComponent<UISprite>();
        marker.spriteName = "HighScoreMarker";
        marker.gameObject.SetActive(false);
        game.m_HighScoreMarker = marker;
    }

    static BalanceRound Round(GameObject snack, float duration, float fallSpeedIncrease, float inputStrength, float minLeanVelocity, int score)
    {
        BalanceRound round = new BalanceRound();
        round.m_SnackPrefab = snack;
        round.m_RoundDuration = duration;
        round.m_FallSpeedIncrease = fallSpeedIncrease;
        round.m_InputStrengthMultiplier = inputStrength;
        round.m_MinLeanVelocity = minLeanVelocity;
        round.m_ScoreAwarded = score;
        return round;
    }

    // ---- Walkies ----

    /// <summary>The walkies game: the dog walks on a turning stage, a step for each of the player's steps.</summary>
    static void BuildWalkies(MainScene scene)
    {
        Minigame m = AddMinigame<WalkiesMain>(scene, "Walkies", new Vector3(9f, 0f, -6f), new Vector3(200f, 0f, 0f));
        WalkiesMain game = (WalkiesMain)m.Main;
        game.m_VOStep = VO("MinigameWalkiesStep");
        game.m_AmbientAudio = SceneBuilder.Sound("WalkiesAmbient", 10f);
        GameObject stage = SceneBuilder.Obj("Stage", m.Game.transform);
        stage.SetActive(false);
        game.m_Stage = stage;
        GameObject trees = SceneBuilder.Obj("Trees", m.Game.transform);
        game.m_Extras = new[] { trees };

        Pedometer pedometer = m.Game.AddComponent<Pedometer>();
        pedometer.m_StepSounds = new[] { SceneBuilder.Sound("Step1", 0.2f), SceneBuilder.Sound("Step2", 0.2f) };

        WalkiesDog dog = SceneBuilder.Obj("WalkiesDog", m.Game.transform).AddComponent<WalkiesDog>();
        dog.m_IdleLeftAnims.Add(DogClip(scene, "walkies_idle_left", 2.0f, WrapMode.Loop));
        dog.m_IdleRightAnims.Add(DogClip(scene, "walkies_idle_right", 2.0f, WrapMode.Loop));
        dog.m_IdleTailAnims.Add(DogClip(scene, "walkies_tail_wag", 1.0f, WrapMode.Loop));
        dog.m_StepLeftAnim = DogClip(scene, "walkies_step_left", 0.5f, WrapMode.Once);
        dog.m_StepRightAnim = DogClip(scene, "walkies_step_right", 0.5f, WrapMode.Once);
        dog.m_GoSleepFromLeftAnim = DogClip(scene, "walkies_sleep_from_left", 2.0f, WrapMode.ClampForever);
        dog.m_GoSleepFromRightAnim = DogClip(scene, "walkies_sleep_from_right", 2.0f, WrapMode.ClampForever);
        dog.m_SleepAnim = DogClip(scene, "walkies_sleep", 3.0f, WrapMode.Loop);
        dog.m_WakeUpAnim = DogClip(scene, "walkies_wake_up", 1.5f, WrapMode.Once);
        dog.m_Stage = stage;
        dog.m_CanFallAsleep = true;
        dog.m_GoSleepTimerLimit = 10f;

        SceneBuilder.Label(m.GameGui, "ScoreTotalTitle", "MinigameWalkiesTotal", null, -420f, 340f);
        game.m_ScoreTotalLabel = SceneBuilder.Label(m.GameGui, "ScoreTotalLabel", null, "0", -300f, 340f);
        // WalkiesMain.OnClick reads these by name (through the inspected MiniGameInfo).
        scene.Button(m.GameGui, "DebugStepButton", 0f, -300f);
        scene.Button(m.GameGui, "GameOverButton", 300f, -300f);
    }
}

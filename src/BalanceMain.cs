/*
 * Runs a tilt-to-balance minigame: each frame Update turns the device accelerometer, plus arrow
 * keys when enabled, into a lean velocity and integrates it into m_LeanValue. Leaving the range
 * -1..1 leads through PreGameOver to GameOver, and outlasting the round duration calls RoundWon.
 * PrepareGame sets up the dog and snack and starts the intro animation, whose callback
 * OnPlayStartGameAnimationDone sets m_DogIsReady; Update does nothing until that flag is set.
 * After a win, the round-won animation chain or the NextRoundButton leads to StartNextRound, which
 * calls GameStart to load the next BalanceRound's tuning. LateUpdate offsets the main camera by
 * the lean.
 */
using UnityEngine;

[RequireComponent(typeof(BalanceSettings))]
public class BalanceMain : MiniGameMain {
    public UISlider m_BalanceSlider;
    public UILabel m_TimeLabel;
    public UILabel m_RoundLabel;
    public UILabel m_BestRoundLabel;

    public bool m_DrawDebugLines = true;
    public bool m_KeyboardEnabled = false;

    public Vector3 m_CameraPositionOffsetStrength;
    public Quaternion m_CameraRotationOffsetStrength;
    public float m_CameraPositionOffsetSpeed = 1.4f;
    public float m_CameraRotationOffsetSpeed = 1.4f;

    public MiniGameMain.C_VOGroup m_VOGetUp;
    public MiniGameMain.C_VOGroup m_VOBalanceMove;
    public MiniGameMain.C_VOGroup m_VOHitGround;

    protected BalanceDog m_Dog;
    protected bool m_IsSuccessfullyInitialized = false;

    protected bool m_WorldUpdateEnabled = false;
    
    protected BalanceSettings m_BalanceSettings;
    protected bool m_DogIsReady = false;

    /// <summary>
    /// Signed lean from -1 (left) to +1 (right); passing either bound ends the game unless
    /// m_CheatNoDeath is set. It also drives the slider, the camera offset and the debug lines.
    /// </summary>
    private float m_LeanValue;
    private float m_LeanVelocity;
    private float m_TiltValue;
    /// <summary>
    /// Grows every frame by the round's fall-speed increase, and further with strong input changes.
    /// GameStart sets it to m_StartFallSpeed and CleanUpGame sets it to 0.
    /// </summary>
    private float m_FallSpeed;

    private BalanceRound m_CurrentRound;

    private GameObject m_SnackInstance;

    /// <summary>
    /// Seconds since the last movement voice-over, compared against a limit that is re-rolled
    /// between the settings' min and max after each play.
    /// </summary>
    private float m_MovementVOTimerValue;
    private float m_MovementVOTimerLimit;

    private bool m_CameraMovementEnabled = false;
    private Vector3 m_CameraNormalPosition;
    private Vector3 m_CameraNormalRotation; //remember to use .eulerAngles!

    private bool m_MainCameraHadSway;

    /// <summary>
    /// Bound to their labels and slider in Awake through SetLink; the code updates the UI only by
    /// writing Value.
    /// </summary>
    private SRef m_rTime = new SRef(string.Empty);
    private IFRef<float> m_rBalanceSlider = new IFRef<float>(0.0f);
    private SRef m_rRound = new SRef(string.Empty);
    private IFRef<int> m_rBestRound = new IFRef<int>(0);

    /// <summary>
    /// Defaults only; GameStart overwrites all four from the chosen BalanceRound.
    /// </summary>
    private float m_CurrentRoundDuration = 20;
    private float m_CurrentFallSpeedIncrease = 0.1f;
    private float m_CurrentInputStrengthMultiplier = 1.0f;
    private float m_CurrentMinLeanVelocity = 0.05f;

    /// <summary>
    /// Sentinel until Awake reads Screen.sleepTimeout; CloseGame writes it back after GameStart
    /// forced NeverSleep.
    /// </summary>
    private int m_OriginalSleepTimeout = -999;

    /// <summary>
    /// Each missing reference is logged by ObjectIsNull and returns early, so the later links are
    /// never made and the sleep timeout is captured only when every check passes.
    /// </summary>
    public override void Awake() {
        base.Awake();

        m_Dog = GetComponentInChildren<BalanceDog>();
        if (LucidStaticUtils.ObjectIsNull(m_Dog, "m_Dog")) {
            return;
        }

        m_BalanceSettings = GetComponent<BalanceSettings>();
        if (LucidStaticUtils.ObjectIsNull(m_BalanceSettings, "m_BalanceSettings")) {
            return;
        }

        if (LucidStaticUtils.ObjectIsNull(m_BalanceSlider, "m_BalanceSlider")) {
            return;
        }
        GUISliderLink.SetLink(m_rBalanceSlider, m_BalanceSlider);

        if (LucidStaticUtils.ObjectIsNull(m_BestRoundLabel, "m_BestRoundLabel")) {
            return;
        }
        GUILabelLink.SetLink(string.Empty, m_rBestRound, m_BestRoundLabel, false);

        if (LucidStaticUtils.ObjectIsNull(m_TimeLabel, "m_TimeLabel")) {
            return;
        }
        GUILabelLink.SetLink(string.Empty, m_rTime, m_TimeLabel, false);

        if (LucidStaticUtils.ObjectIsNull(m_RoundLabel, "m_RoundLabel")) {
            return;
        }
        GUILabelLink.SetLink(string.Empty, m_rRound, m_RoundLabel, false);

        m_OriginalSleepTimeout = Screen.sleepTimeout;
    }

    void Initialize() {
        // Update requires this flag; GameStart sets it on every successful start.
        m_IsSuccessfullyInitialized = true;
    }

    void Update() {
        // m_DogIsReady comes from the intro-animation callback or from StartNextRound, so input is
        // ignored while the dog is still getting up.
        if (!m_bGameRunning || m_bGamePaused || !m_IsSuccessfullyInitialized || !m_DogIsReady) {
            return;
        }
        
        if (m_WorldUpdateEnabled) {
            m_CameraMovementEnabled = true;

            m_LeanVelocity = 0.0f;

            // Accelerometer x; last frame's tilt stays in m_TiltValue for the change measured
            // below.
            float tilt = Input.acceleration.x;

            // Scales the raw value so a device tilt of m_MaxTiltAngle produces the same input as
            // 90 degrees; with 60 the factor is 1.5, so an acceleration of 0.5 becomes 0.75 before
            // the round multiplier.
            tilt *= (90.0f / m_BalanceSettings.m_MaxTiltAngle);
            tilt *= m_CurrentInputStrengthMultiplier;

            if (m_KeyboardEnabled && m_InteractionsEnabled) {
                if (Input.GetKey(KeyCode.LeftArrow)) {
                    // The keys add a deltaTime-scaled amount on top of this frame's accelerometer
                    // reading; tilt is rebuilt from the accelerometer each frame, so key input
                    // does not accumulate.
                    tilt -= m_BalanceSettings.m_DebugTiltStrength * m_CurrentInputStrengthMultiplier * Time.deltaTime;
                }
                if (Input.GetKey(KeyCode.RightArrow)) {
                    tilt += m_BalanceSettings.m_DebugTiltStrength * m_CurrentInputStrengthMultiplier * Time.deltaTime;
                }
            }

			m_MovementVOTimerValue += Time.deltaTime;

			//clamp at +-1.5
            tilt = Mathf.Clamp(tilt, -m_BalanceSettings.m_TiltStrengthMax, m_BalanceSettings.m_TiltStrengthMax);

            // Only input stronger than the threshold speeds up the fall, in proportion to how far
            // the tilt moved since last frame. Going from 0.2 to 0.6 with an increase of 0.1 at dt
            // 0.02 adds 0.4*0.1*0.02 = 0.0008. The movement voice-over likewise only plays during
            // such strong input.
            if (Mathf.Abs(tilt) > m_BalanceSettings.m_InputFallSpeedThreshold) {
                float difference = Mathf.Abs(tilt - m_TiltValue);
                m_FallSpeed += (difference * m_BalanceSettings.m_InputFallSpeedIncrease * Time.deltaTime);

				//now play move vo after some extra time
				if (m_MovementVOTimerValue >= m_MovementVOTimerLimit) {
					m_VOBalanceMove.PlayRandom();
					m_MovementVOTimerValue = 0.0f;
					//new limit:
					m_MovementVOTimerLimit = Random.Range(m_BalanceSettings.m_MovementVORandomTimeMin, m_BalanceSettings.m_MovementVORandomTimeMax);
				}
            }
            
            // Kept so the next frame can measure the change in tilt, and for the blue debug line.
            m_TiltValue = tilt;
            
            // Velocity is the tilt plus a push away from the centre of lean squared times fall
            // speed, signed by the side. Lean 0.5 with fall speed 0.2 adds +0.05, and lean -0.5
            // adds -0.05.
            m_LeanVelocity = m_TiltValue;

            //increase fall speed
            if (m_LeanValue > 0) {
                m_LeanVelocity += m_LeanValue * m_LeanValue * m_FallSpeed;
            } else {
                m_LeanVelocity -= m_LeanValue * m_LeanValue * m_FallSpeed;
            }

            //clamp at zero with minimum strength left or right
            if (Mathf.Abs(m_LeanVelocity) < m_CurrentMinLeanVelocity) {
                m_LeanVelocity = m_LeanVelocity < 0.0f ? -1.0f * m_CurrentMinLeanVelocity : m_CurrentMinLeanVelocity;
            }

            m_LeanValue += m_LeanVelocity * Time.deltaTime;
            
            // PreGameOver clears m_WorldUpdateEnabled, so this block stops from the next frame.
            // The rest of this frame still runs, and the clamp keeps the slider and camera at the
            // edge.
            if (!m_BalanceSettings.m_CheatNoDeath) {
                if (m_LeanValue > 1.0f) {
                    Debug.Log("Game over on right side!");
                    PreGameOver();
                    m_LeanValue = 1.0f;
                } else if (m_LeanValue < -1.0f) {
                    Debug.Log("Game over on left side");
                    PreGameOver();
                    m_LeanValue = -1.0f;
                } else {
                    //all good
                }
            }

            // Constant per-second difficulty ramp from the current round, applied whether or not
            // the player moves.
            m_FallSpeed += m_CurrentFallSpeedIncrease * Time.deltaTime;

            GameInfo.TimePlayed += Time.deltaTime;
            // Maps the lean onto the slider reversed: lean +1 gives 0, lean 0 gives 0.5, and lean
            // -1 gives 1.
            m_rBalanceSlider.Value = 1.0f - ((m_LeanValue + 1.0f) * 0.5f);

            // TimePlayed advances only while the world updates and is zeroed by CleanUpGame.
            // RoundWon pauses the game, so Update bails out from the next frame on.
            float remainingTime = m_CurrentRoundDuration - GameInfo.TimePlayed;
            if (remainingTime <= 0) {
                remainingTime = 0;
                RoundWon();
            }
            UpdateGameTimeLabel(remainingTime);
        }
        
        // Runs whenever the gate above passes, even after the world update has stopped.
        if (m_DrawDebugLines) {
            DrawDebugLines();
        }
    }
    
    void LateUpdate() {
        // m_CameraMovementEnabled is set once the world updates and is cleared only in GameOver.
        if (m_CameraMovementEnabled) {
            UpdateCameraMotion();
        }
    }

    /// <summary>
    /// Formats seconds as MM:SS:CC with truncation; 65.5 gives minutes 1, seconds 5 and cents 50,
    /// which is "01:05:50".
    /// </summary>
    void UpdateGameTimeLabel(float inRemainingTime) {
        int remainingMinutes = (int)(inRemainingTime / 60);
        int remainingSeconds = (int)(inRemainingTime - (remainingMinutes * 60));
        int remainingCents = (int)((inRemainingTime - (int)inRemainingTime) * 100);

        string remainingTimeString = (remainingMinutes < 10 ? "0" + remainingMinutes : string.Empty + remainingMinutes) + ":" +
            (remainingSeconds < 10 ? "0" + remainingSeconds : string.Empty + remainingSeconds) + ":" +
            (remainingCents < 10 ? "0" + remainingCents : string.Empty + remainingCents);

        if (m_rTime != null) {
            m_rTime.Value = remainingTimeString;
        }
    }

    void UpdateCameraMotion() {
        // Offsets are in camera space and scaled by the lean.
        Vector3 posVel = Camera.main.transform.rotation * new Vector3(m_LeanValue * m_CameraPositionOffsetStrength.x, m_LeanValue * m_CameraPositionOffsetStrength.y, m_LeanValue * m_CameraPositionOffsetStrength.z);

        // Lerps a fraction speed*dt of the remaining gap toward the rest pose plus the offset
        // (about 0.022 at 1.4 and 60 fps), so the camera eases rather than snapping.
        Vector3 newPos = Vector3.Lerp(Camera.main.transform.localPosition, m_CameraNormalPosition + posVel, m_CameraPositionOffsetSpeed * Time.deltaTime);
        Camera.main.transform.localPosition = newPos;

        // Only the x, y and z components of the rotation strength are used, as degrees per unit of
        // lean.
        Vector3 targetRot = new Vector3(m_LeanValue * m_CameraRotationOffsetStrength.x, m_LeanValue * m_CameraRotationOffsetStrength.y, m_LeanValue * m_CameraRotationOffsetStrength.z);
        Vector3 targetRotation = m_CameraNormalRotation + targetRot;

        // Each Euler axis is lerped separately with LerpAngle, so wrapping past 360 takes the
        // short way.
        Vector3 rot = Vector3.zero;
        rot.x = Mathf.LerpAngle(Camera.main.transform.localRotation.eulerAngles.x, targetRotation.x, m_CameraRotationOffsetSpeed * Time.deltaTime);
        rot.y = Mathf.LerpAngle(Camera.main.transform.localRotation.eulerAngles.y, targetRotation.y, m_CameraRotationOffsetSpeed * Time.deltaTime);
        rot.z = Mathf.LerpAngle(Camera.main.transform.localRotation.eulerAngles.z, targetRotation.z, m_CameraRotationOffsetSpeed * Time.deltaTime);

        Camera.main.transform.localEulerAngles = rot;
    }

    public float GetLeanValue() {
        return m_LeanValue;
    }

    override public void ShowHighScore() {
        EnableHighScoreMarker(true);
    }

    /// <summary>
    /// Restarts from round 0: cleans up, replays the intro and get-up voice-over, snaps the camera
    /// to the rest pose captured after an earlier intro, and zeroes round and score before
    /// GameStart. Update stays idle until the intro callback sets m_DogIsReady again.
    /// </summary>
    public override void OnReset() {
        base.OnReset();

        CleanUpGame();

        // The animation call returns a delay in seconds, so the callback fires when the intro
        // ends.
        Invoke("OnPlayStartGameAnimationDone", m_Dog.PlayStartGameAnimation());
        m_VOGetUp.PlayRandom();
        Invoke("PlaySnackLandSound", m_BalanceSettings.m_SnackLandAtStartSoundTriggerTime);
        
        Camera.main.transform.localPosition = m_CameraNormalPosition;
        Camera.main.transform.localEulerAngles = m_CameraNormalRotation;

        m_GameInfo.Round  = 0;
        m_GameInfo.Score = 0;

        GameStart();
    }
    
    /// <summary>
    /// Continues only if the base accepts. It loads the round's tuning, enables the component,
    /// input and world update, keeps the screen awake and resets the lean and labels.
    /// </summary>
    override public bool GameStart() {
        if (!base.GameStart()) {
            return false;
        }
        Initialize();

        Debug.Log("Game start, round:" + m_GameInfo.Round);

        enabled = true;
        m_InteractionsEnabled = true;
        m_WorldUpdateEnabled = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        //harden with defaults if not enough rounds
        if (m_GameInfo.Round < m_BalanceSettings.m_Rounds.Count) {
            m_CurrentRound = m_BalanceSettings.m_Rounds[m_GameInfo.Round];
        } else if (m_GameInfo.Round == 0){
            m_CurrentRound = m_BalanceSettings.m_DefaultRound;
        } else {
            Debug.Log("Went past the last defined round! Using the increased values from previous round.");
            //use a set of values, on a copy so that the settings' rounds stay as they are
            m_CurrentRound = m_CurrentRound.Copy();
            m_CurrentRound.m_RoundDuration += 5.0f;
            m_CurrentRound.m_FallSpeedIncrease += 0.1f;
            m_CurrentRound.m_InputStrengthMultiplier += 2.0f;
            m_CurrentRound.m_MinLeanVelocity += 0.1f;
            m_CurrentRound.m_ScoreAwarded *= 2;
        }

        {
            m_CurrentRoundDuration = m_CurrentRound.m_RoundDuration;
            m_CurrentFallSpeedIncrease = m_CurrentRound.m_FallSpeedIncrease;
            m_CurrentInputStrengthMultiplier = m_CurrentRound.m_InputStrengthMultiplier;
            m_CurrentMinLeanVelocity = m_CurrentRound.m_MinLeanVelocity;
        }
        
        // The side is picked at random at m_StartLeanAmount, so the minimum drift and fall speed
        // push the dog off-centre right away.
        m_LeanValue = Random.value > 0.5f ? m_BalanceSettings.m_StartLeanAmount : -m_BalanceSettings.m_StartLeanAmount;
        m_FallSpeed = m_BalanceSettings.m_StartFallSpeed;

        if (m_rRound != null) {
            m_rRound.Value = "" + m_GameInfo.Round;
        }
        if (m_rBestRound != null) {
            // Shows the higher of the round now being played and the stored best.
            m_rBestRound.Value = Mathf.Max(m_GameInfo.Round, m_GameInfo.BestRound);
        }

        UpdateGameTimeLabel(m_CurrentRoundDuration);
        
        // The first movement voice-over waits for one random interval.
        m_MovementVOTimerLimit = Random.Range(m_BalanceSettings.m_MovementVORandomTimeMin, m_BalanceSettings.m_MovementVORandomTimeMax);
        
        return true;
    }

    /// <summary>
    /// Picks the snack prefab for the current round index, falling back to the default round past
    /// the list; it never uses the ramped copy. It destroys the previous snack and parents the new
    /// one to the head-prop bone, or the nose bone if that is absent, with zeroed local pose. If
    /// neither bone is found, the snack stays at this object's position.
    /// </summary>
    private void SetupSnack() {
        GameObject snackToInstantiate = null;

        if (m_GameInfo.Round < m_BalanceSettings.m_Rounds.Count) {
            snackToInstantiate = m_BalanceSettings.m_Rounds[m_GameInfo.Round].m_SnackPrefab;
        } else {
            //use default;
            snackToInstantiate = m_BalanceSettings.m_DefaultRound.m_SnackPrefab;
        }

        if (m_SnackInstance) {
            Destroy(m_SnackInstance);
            m_SnackInstance = null;
        }

        if (snackToInstantiate) {
            m_SnackInstance = Instantiate(snackToInstantiate, transform.position, transform.rotation) as GameObject;

            Transform bone = LucidStaticUtils.SearchHierarchyForBone(m_Dog.transform, "CAT_HEAD_PROP");

			if (bone == null) {
				bone = LucidStaticUtils.SearchHierarchyForBone(m_Dog.transform, "CAT_Nose");
			}

            if (bone != null) {
                m_SnackInstance.transform.parent = bone;
                m_SnackInstance.transform.localRotation = Quaternion.identity;
                m_SnackInstance.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Stops countdown ticks and input and freezes the world. It then schedules GameOver for the
    /// end of the fall animation and HitGround for the sound-trigger time.
    /// </summary>
    public void PreGameOver() {
        CancelInvoke("PlayCountdownSound");
        m_InteractionsEnabled = false;
        m_WorldUpdateEnabled = false;

        Invoke("GameOver", m_Dog.PlayGameOverAnimation());
        Invoke("HitGround", m_BalanceSettings.m_HitGroundSoundTriggerTime);

        PlayGameOverVO();
    }
    
    /// <summary>
    /// Turns off the shake that HitGround enabled and stops the camera motion. CleanUpGame then
    /// cancels any invoke still pending.
    /// </summary>
    override public bool GameOver() {
        if (!base.GameOver()) {
            return false;
        }

        CameraShake camShake = GetComponent<CameraShake>();
        if (camShake) {
            camShake.EnableCameraShake(false);
        }

        m_CameraMovementEnabled = false;
        m_InteractionsEnabled = false;

        CleanUpGame();

        return true;
    }

    /// <summary>
    /// Centres the lean and pauses the game so Update stops, then awards the round's score. Round
    /// is incremented last, so the delayed SetupSnack and the later GameStart both see the next
    /// round's index.
    /// </summary>
    private void RoundWon() {
        CancelInvoke("PlayCountdownSound");
        m_LeanValue = 0.0f;
        m_InteractionsEnabled = false;
        m_bGamePaused = true; //pause while showing info overlay
        
        AddScore(m_CurrentRound.m_ScoreAwarded);

        // Both branches show the same GUI group; only this one schedules the animation, sound and
        // snack chain. Otherwise the NextRoundButton, through OnClick, starts the next round.
        if (m_BalanceSettings.m_AutomaticallyContinueToNextRound) {
            Invoke("OnPlayRoundWonAnimationDone", m_Dog.PlayRoundWonAnimation());
            Invoke("PlaySnackEatingSound", m_BalanceSettings.m_SnackEatingSoundTriggerTime);
            Invoke("SetupSnack", m_BalanceSettings.m_SetupSnackForNextRoundTriggerTime);
            Invoke("PlaySnackLandSound", m_BalanceSettings.m_SnackLandAtRoundWonSoundTriggerTime);
            Invoke("HideSnack", m_BalanceSettings.m_HideSnackTime);
            GUIController.SwitchToGroup("MiniGameRoundWon");
        } else {
            GUIController.SwitchToGroup("MiniGameRoundWon");
        }

        if (m_BalanceSettings.m_RoundWonShowAudioClip) {
            NGUITools.PlaySound(m_BalanceSettings.m_RoundWonShowAudioClip, m_BalanceSettings.m_Volume, m_BalanceSettings.m_Pitch);
        }

        m_GameInfo.Round++;
    }

    private void PlaySnackLandSound() {
        if (m_BalanceSettings.m_SnackLandAudioClip) {
            NGUITools.PlaySound(m_BalanceSettings.m_SnackLandAudioClip, m_BalanceSettings.m_Volume, m_BalanceSettings.m_Pitch);
        }
    }

    private void PlaySnackEatingSound() {
        if (m_BalanceSettings.m_SnackEatingAudioClip) {
            NGUITools.PlaySound(m_BalanceSettings.m_SnackEatingAudioClip, m_BalanceSettings.m_Volume, m_BalanceSettings.m_Pitch);
        }
    }

    private void HitGround() {
        if (m_BalanceSettings.m_HitGroundAudioClip) {
            NGUITools.PlaySound(m_BalanceSettings.m_HitGroundAudioClip, m_BalanceSettings.m_Volume, m_BalanceSettings.m_Pitch);
        }

        m_VOHitGround.PlayRandom();

        CameraShake camShake = GetComponent<CameraShake>();
        if (camShake) {
            camShake.EnableCameraShake(true);
        }
    }

    /// <summary>
    /// Called every m_CountdownRate seconds, and silent while paused. In the last
    /// m_CountdownGetLouderTime seconds it plays the quick clip instead: in a 20 s round with 3 s
    /// set, that is from 17 s played on.
    /// </summary>
    private void PlayCountdownSound() {
        if (m_bGameRunning && !m_bGamePaused) {
            if (m_CurrentRoundDuration - GameInfo.TimePlayed <= m_BalanceSettings.m_CountdownGetLouderTime) {
                if (m_BalanceSettings.m_CountdownQuickAudioClip) {
                    NGUITools.PlaySound(m_BalanceSettings.m_CountdownQuickAudioClip, m_BalanceSettings.m_Volume, m_BalanceSettings.m_Pitch);
                }
            } else {
                if (m_BalanceSettings.m_CountdownAudioClip) {
                    NGUITools.PlaySound(m_BalanceSettings.m_CountdownAudioClip, m_BalanceSettings.m_Volume, m_BalanceSettings.m_Pitch);
                }
            }
        }
    }
    
    /// <summary>
    /// Hides only the first renderer found in the snack's children, at m_HideSnackTime after a
    /// round win.
    /// </summary>
    private void HideSnack() {
        if (m_SnackInstance) {
            Renderer r = m_SnackInstance.GetComponentInChildren<Renderer>();
            if (r) {
                r.enabled = false;
            }
        }
    }

    /// <summary>
    /// Sets up the dog and disables the camera's Sway, remembering that it was on so CloseGame can
    /// restore it. It places the snack, shows the round's duration, starts the intro and centres
    /// the slider.
    /// </summary>
    override public bool PrepareGame() {
        if (!base.PrepareGame()) {
            return false;
        }

        m_Dog.InitDog(this);

        Sway sway = Camera.main.GetComponent<Sway>();
        if (sway && sway.enabled) {
            m_MainCameraHadSway = true;
            sway.enabled = false;
        }

        SetupSnack();

        //reset for retries
        if (m_GameInfo.Round < m_BalanceSettings.m_Rounds.Count) {
            // Only the duration is read here, to fill the timer label; GameStart later loads the
            // full round.
            m_CurrentRoundDuration = m_BalanceSettings.m_Rounds[m_GameInfo.Round].m_RoundDuration;
        } else {
            m_CurrentRoundDuration = m_BalanceSettings.m_DefaultRound.m_RoundDuration;
        }
        UpdateGameTimeLabel(m_CurrentRoundDuration);

        Invoke("OnPlayStartGameAnimationDone", m_Dog.PlayStartGameAnimation());
        Invoke("PlaySnackLandSound", m_BalanceSettings.m_SnackLandAtStartSoundTriggerTime);

        m_VOGetUp.PlayRandom();

        m_rBalanceSlider.Value = 0.5f;
        m_rBestRound.Value = GameInfo.BestRound;

        return true;
    }
    
    /// <summary>
    /// Disabling the component stops Update and LateUpdate. CancelInvoke drops every pending Invoke
    /// and InvokeRepeating, including the countdown ticks. The running and ready flags and all lean
    /// state are cleared.
    /// </summary>
    public override void CleanUpGame() {
        base.CleanUpGame();

        enabled = false;

        CancelInvoke();
        
        m_bGameRunning = false;
        m_DogIsReady = false;

        GameInfo.TimePlayed = 0;
        m_TiltValue = 0;
        m_LeanValue = 0;
        m_LeanVelocity = 0;
        m_FallSpeed = 0;
        m_rBalanceSlider.Value = 0.5f;
    }
    
    /// <summary>
    /// Undoes PrepareGame and GameStart: it restores Sway if it was on, destroys the dog and snack,
    /// zeroes score and round, and restores the original sleep timeout.
    /// </summary>
    public override bool CloseGame() {
        if (!base.CloseGame()) {
            return false;
        }

        Sway sway = Camera.main.GetComponent<Sway>();
        if (sway && m_MainCameraHadSway) {
            sway.enabled = true;
        }

        CleanUpGame();

        m_Dog.DestroyDog();

        if (m_SnackInstance) {
            Destroy(m_SnackInstance);
            m_SnackInstance = null;
        }

        m_GameInfo.Score = 0;
        m_GameInfo.Round = 0;

        Screen.sleepTimeout = m_OriginalSleepTimeout;

        return true;
    }
    
    /* Buttons */
    public override void OnClick(GameObject clickedGO) {
        // Buttons are matched by GameObject name.
        switch (clickedGO.name) {
        case "FinishGameButton":
            GameOver();
            break;
        case "NextRoundButton":
            StartNextRound();
            break;
        }
    }

    /// <summary>
    /// No intro animation runs between rounds, so the dog is marked ready directly after
    /// CleanUpGame cleared it. The countdown is restarted because CleanUpGame cancelled it.
    /// </summary>
    private void StartNextRound() {
        CleanUpGame();

        m_DogIsReady = true;

        InvokeRepeating("PlayCountdownSound", m_BalanceSettings.m_CountdownRate, m_BalanceSettings.m_CountdownRate);
        GameStart();
        // Adding zero score shows the high score marker again, which CleanUpGame hid, when the
        // score already beats the high score.
        AddScore(0);
    }
    
    /// <summary>
    /// The rest pose is captured only once the intro ends, so camera offsets are relative to where
    /// the intro leaves the camera.
    /// </summary>
    private void OnPlayStartGameAnimationDone() {
        m_DogIsReady = true;
        
        m_CameraNormalPosition = Camera.main.transform.localPosition;
        m_CameraNormalRotation = Camera.main.transform.localRotation.eulerAngles;

        InvokeRepeating("PlayCountdownSound", m_BalanceSettings.m_CountdownRate, m_BalanceSettings.m_CountdownRate);
    }
    
    private void OnPlayRoundWonAnimationDone() {
        if (m_BalanceSettings.m_RoundWonHideAudioClip) {
            NGUITools.PlaySound(m_BalanceSettings.m_RoundWonHideAudioClip, m_BalanceSettings.m_Volume, m_BalanceSettings.m_Pitch);
        }

        StartNextRound();
        VOEventManager.PlayEvent("MinigameSnackCaught");
    }

    /// <summary>
    /// offset is this object's horizontal right axis from its yaw, (cos y, 0, -sin y). Red posts at
    /// ±10 units mark the ±1 lean limits and are joined by a bar at height 10. Yellow marks the
    /// centre, green sits at lean*10 and shortens as |lean| grows, and blue shows tilt*10 raised by
    /// 20.
    /// </summary>
    private void DrawDebugLines() {
        Vector3 start;
        Vector3 end;

        float offsetDegrees = transform.rotation.eulerAngles.y;
        float offsetRadians = offsetDegrees * Mathf.Deg2Rad;
        Vector3 offset = new Vector3(Mathf.Cos(offsetRadians), 0, -Mathf.Sin(offsetRadians));

        start = transform.position + offset.MultV3AndFloat(-10.0f);
        end = start + new Vector3(0, 15, 0);
        Debug.DrawLine(start, end, Color.red);

        start = transform.position + offset.MultV3AndFloat((10.0f));
        end = start + new Vector3(0, 15, 0);
        Debug.DrawLine(start, end, Color.red);

        start = transform.position + offset.MultV3AndFloat(-10.0f);
        start.y += 10;
        end = transform.position + offset.MultV3AndFloat(10.0f);
        end.y = start.y;
        Debug.DrawLine(start, end, Color.red);

        start = transform.position;
        end = start + new Vector3(0, 20, 0);
        Debug.DrawLine(start, end, Color.yellow);

        start = transform.position + offset.MultV3AndFloat(m_LeanValue * 10.0f);
        end = start + new Vector3(0, ((1.0f - Mathf.Abs(m_LeanValue)) * 15.0f) + 10.0f, 0);
        Debug.DrawLine(start, end, Color.green);

        start = transform.position + offset.MultV3AndFloat(m_TiltValue * 10.0f) + new Vector3(0, 20, 0);
        end = start + new Vector3(0, 5.0f, 0);
        Debug.DrawLine(start, end, Color.blue);
    }
}

/// <summary>
/// Per-round tuning, edited in the inspector through BalanceSettings and read by GameStart.
/// </summary>
[System.Serializable]
public class BalanceRound {
    public GameObject m_SnackPrefab;
    public float m_RoundDuration = 20;
    public float m_FallSpeedIncrease = 0.1f;
    public float m_InputStrengthMultiplier = 1.0f;
    public float m_MinLeanVelocity = 0.05f;
    public int m_ScoreAwarded = 5;

    /// <summary>
    /// Shallow copy: the snack prefab reference is shared, and the numeric fields can be ramped
    /// without altering the settings' list.
    /// </summary>
    public BalanceRound Copy() { return (BalanceRound)MemberwiseClone(); }
}

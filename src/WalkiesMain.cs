/*
 * Runs the walking minigame: steps from a Pedometer component on the same GameObject feed this
 * class's score and the WalkiesDog animation. Start finds or adds the Pedometer, switches it off,
 * hides the extras and loads the saved step total. The Pedometer is switched on only in GameStart,
 * and switched off again by GameOver, CloseGame and pausing. While it is on, it calls OnStep
 * through SendMessage. OnStep adds the steps to the session score and the lifetime total, then
 * passes the time since the last step to the dog. The lifetime total is kept in PlayerPrefs
 * through Save, Load and RevertSave.
 */
using UnityEngine;

public class WalkiesMain : MiniGameMain 
{
    /// <summary>
    /// Lifetime step total across sessions, separate from the per-session m_GameInfo.Score. Start
    /// links it to m_ScoreTotalLabel.
    /// </summary>
    private IFRef<int>  m_rScoreTotal = new IFRef<int>(0);

    public UILabel      m_ScoreTotalLabel;

    public GameObject   m_Stage;
    public GameObject[] m_Extras;

    public MiniGameMain.C_VOGroup m_VOStep;
    public bool m_StageRotateClockWise = true;

    public AudioClip    m_AmbientAudio;

    private Pedometer   m_PedoMeter;
    private WalkiesDog  m_Dog;
    /// <summary>
    /// Time.time of the previous OnStep call, and 0 before the first one. For example, a step at
    /// 12.4 s after one at 11.9 s gives the dog an interval of 0.5 s.
    /// </summary>
    private float       m_LastStepTime = 0;
    private AudioSource m_AmbientAudioSource;

    public override void Awake()
    {
        base.Awake();
        m_Dog = GetComponentInChildren<WalkiesDog>();
        if (LucidStaticUtils.ObjectIsNull(m_Dog, "m_Dog"))
        {
            return;
        }
       
    }

    public override void Start()
    {
        base.Start();

        // Grab the Pedometer from my game object, if I have one, otherwise add it on.
        m_PedoMeter = this.gameObject.GetComponent<Pedometer>();
        if (m_PedoMeter == null)
        {
            Debug.LogError("The mini game, game object for " + this.ToString() + " does not own a required Pedometer component." +
                                    "Adding one now to prevent crash, please add one in the editor.");
            m_PedoMeter = this.gameObject.AddComponent<Pedometer>();
        }

        // Keeps steps from being counted before the game starts. Re-enabling it later also
        // triggers its OnEnable, which clears the sample buffer.
        m_PedoMeter.enabled = false;
        ToggleExtras(false);
        Load();

        GUILabelLink.SetLink(string.Empty, m_rScoreTotal, m_ScoreTotalLabel, false);
    }

    public override void OnClick(GameObject clickedGO)
    {
        base.OnClick(clickedGO);

        // Just so we can debug it...        
        if (clickedGO.name == "GameOverButton")
        {
            GameOver();
        }        
        
        if (clickedGO.name == "DebugStepButton")
        {
            m_PedoMeter.DoDebugStep();
        }
    }
    
    /// <summary>
    /// numSteps is 1 for a detected or debug step. It can be larger when the app resumes and the
    /// native pedometer's stored count arrives all at once.
    /// </summary>
    public void OnStep(int numSteps)
    {
        if (m_GameInfo != null)
        {
            m_GameInfo.Score += numSteps; // Update the High Score
        }

        m_rScoreTotal.Value += numSteps; // Update the Total Score

        // However many steps arrive, the dog is given only one step time.
        m_Dog.TakeStep(Time.time - m_LastStepTime);
        m_LastStepTime = Time.time;
        m_VOStep.PlayRandom(-1.0f, false);
    }

    public override bool PrepareGame()
    {
        if (!base.PrepareGame())
        {
            return false;
        }

        m_Dog.InitDog(this);
        m_Stage.SetActive(true);
        ToggleExtras(true);

        VolumeController.FadeTo(m_Music, m_FadeTime);

        // If no ambient specified, don't attempt to play.
        if (m_AmbientAudio != null)
        {
            PlayAmbientAudio();
        }

        return true;
    }

    private void ToggleExtras(bool bActivate)
    {
        foreach (GameObject lCurrGO in m_Extras)
        {
            if (lCurrGO != null)
            {
                lCurrGO.SetActive(bActivate);
            }
        }
    }

    public override void ShowHighScore()
    {
    }

    public override void OnReset()
    {
        base.OnReset();

        // The finished session's score is submitted before it is zeroed, and GameStart then
        // switches the pedometer back on.
        m_GameInfo.SubmitHighScore();
        m_GameInfo.Score = 0;
        GameStart();
    }

    public override bool GameStart()
    {
        if (!base.GameStart())
        {
            return false;
        }

        m_PedoMeter.enabled = true;
        m_GameInfo.Score = 0;
        m_Dog.OnStartGame();

        return true;
    }

    private void PlayAmbientAudio()
    {
        m_AmbientAudioSource = NGUITools.PlaySound(m_AmbientAudio, m_MinigameSettings.m_Volume, m_MinigameSettings.m_Pitch);
        // Loops the ambient clip by rescheduling this method each time the clip's length has
        // passed. StopAmbientAudio cancels the schedule.
        Invoke("PlayAmbientAudio", m_AmbientAudio.length);
    }

    private void StopAmbientAudio()
    {
        CancelInvoke("PlayAmbientAudio");
        if (m_AmbientAudioSource != null)
        {
            m_AmbientAudioSource.Stop();
        }
    }

    public override bool GameOver()
    {
        if (!base.GameOver())
        {
            return false;
        }

        m_PedoMeter.enabled = false;

        return true;
    }

    public override bool CloseGame()
    {
        // The dog is cleaned up before base.CloseGame, so its pending Invokes are cancelled even
        // when the base call returns false.
        m_Dog.CleanUp();
        m_Dog.DestroyDog();

        if (!base.CloseGame())
        {
            return false;
        }

        m_Stage.transform.localRotation = Quaternion.identity;
        m_Stage.SetActive(false);
        m_PedoMeter.enabled = false;
        ToggleExtras(false);
        StopAmbientAudio();

        return true;
    }

    public override void SetPause(bool bPause)
    {
        base.SetPause(bPause);

        // m_bGamePaused is set by the base SetPause, so the pedometer runs only while the game is
        // unpaused.
        m_PedoMeter.enabled = !m_bGamePaused;
    }

    /// <summary>
    /// Reverts the persistent save game data from this minigame session.
    /// </summary>
    public override void RevertSave()
    {
        if (m_rScoreTotal != null)
        {
            m_rScoreTotal.Value = 0;
        }

        // With the key removed, Load falls back to its default of 0.
        PlayerPrefs.DeleteKey("WalkiesMain_ScoreTotal");
    }

    /// <summary>
    /// Saves the score of this mini-game to persistent memory.
    /// </summary>
    public override void Save()
    {
        if (m_rScoreTotal != null)
        {
            PlayerPrefs.SetInt("WalkiesMain_ScoreTotal", m_rScoreTotal.Value);
        }
    }

    /// <summary>
    /// Loads the score of this mini-game from persistent memory.
    /// </summary>
    public override void Load()
    {
        if (m_rScoreTotal != null)
        {
            m_rScoreTotal.Value = PlayerPrefs.GetInt("WalkiesMain_ScoreTotal", 0);
        }
    }
}

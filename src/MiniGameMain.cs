using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Abstract base for every mini-game: prepare, start, pause, game over, then close through the
/// advert screen, which returns the camera and GUI.
/// </summary>
public abstract class MiniGameMain : SerializableObject
{

	// This class does the basic operation of the minigame, it exists so that code for all the potential minigames can be shared

	[Serializable]
	public class C_VOInfo
    {
        public string m_UID = string.Empty;
	    public int m_Weight = 1;
	}
    
    [Serializable]
    public class C_VOGroup
    {
        public C_VOInfo[] VOInfos;
        public float m_DelayStartBy = -1;

		private int[] m_RandomTable;
		private int m_RandomTableSize;
		private bool m_IsInitialized;
		
		/// <summary>
		/// Built once per group and cached. Each VO index appears m_Weight times, so weights {2,1}
		/// give table [0,0,1] and index 0 is picked two times in three.
		/// </summary>
		private bool InitRandomTable()
		{
			if (m_IsInitialized)
				return true;
			
			// An empty group returns false without setting m_IsInitialized, so the warning is
			// logged again on every play attempt.
			if (VOInfos.Length == 0)
			{
				Debug.LogWarning("No VO given in VOInfos");
				return false;
			}
			
			//calculate table size
			for (int i = 0; i < VOInfos.Length; i++)
			{
				// The size is the sum of the weights; a weight of zero leaves its entry out of the
				// table entirely.
				m_RandomTableSize += VOInfos[i].m_Weight;
			}
			
			m_RandomTable = new int[m_RandomTableSize];
			
			//initialize table
			int index = 0;
			for (int i = 0; i < VOInfos.Length; i++)
			{
				for (int t = 0; t < VOInfos[i].m_Weight; t++)
				{
					m_RandomTable[index] = i;
					index++;
				}
			}
			m_IsInitialized = true;
			return true;
		}
		
		/// <summary>
		/// Random.Range with int arguments excludes the maximum, so every slot in the table can be
		/// picked.
		/// </summary>
		public void PlayRandom(float inDelay = -1f, bool inOverrideVO = false)
		{
			if (!InitRandomTable())
				return;
			
			Play(m_RandomTable[UnityEngine.Random.Range(0, m_RandomTableSize)], inDelay, inOverrideVO);
		}
		
		/// <summary>
		/// An explicit positive delay wins over m_DelayStartBy; if neither is above zero the line
		/// plays immediately.
		/// </summary>
		public void Play(int inIndex, float inDelay = -1f, bool inOverrideVO = false)
		{
			if (inIndex < VOInfos.Length)
			{
				if( inDelay > 0 )
				{
					VOEventManager.PlayEventAfterDelay(VOInfos[inIndex].m_UID, inDelay, inOverrideVO);
				}
				else if( m_DelayStartBy > 0 )
				{
					VOEventManager.PlayEventAfterDelay(VOInfos[inIndex].m_UID, m_DelayStartBy, inOverrideVO);
				}
				else
				{
					VOEventManager.PlayEvent(VOInfos[inIndex].m_UID, inOverrideVO);
				}
			}
			else
				Debug.LogWarning("C_VOGroup: Tried to play VO out of index!");
		}
	}

    // Audio
	public AudioClip		m_Music = null;

    // Cam
	public CameraTarget                                     m_GameCameraTarget;
    public CameraTargetController.ETransitionType			m_CameraTransitionType;
	public CameraTarget                                     m_ReturnCameraTarget;
    public CameraTargetController.ETransitionType			m_CameraReturnTransitionType;

    public bool m_PauseGameOnFocus = true;
	public float m_FadeTime = 0.2f;

    // GUI
	public string m_GameGUI = "ChoreBrushing";
	public string m_AdvertGUI = "AdvertMiniGame";
	public string m_ReturnGUI = "Roaming";
	public string m_InstructionsGUI = "MiniGameInstructions";
	public string m_PauseGUI = "MiniGamePause";
	public string m_GameOverGUI = "MiniGameGameOver";

	public bool IsPaused
	{
		get	{	return m_bGamePaused; }
	}

    // Gamedata
	protected MiniGameInfo m_GameInfo = null;
	public MiniGameInfo GameInfo
	{
		get	{ return m_GameInfo; }
		set	{ m_GameInfo = value; }
	}

    // Awards
	private AwardPanel m_AwardPanel = null;
	public List<C_AwardInfo.C_AwardDef> m_Awards = new List<C_AwardInfo.C_AwardDef>();

    // Status
	protected bool m_bGameRunning = false;
	protected bool m_bGamePaused = false;
	public bool IsActive
	{
		get { return m_bGameRunning; }
	}
    protected bool m_GamePrepared = false;
    protected bool m_InteractionsEnabled = false;

	// General callback after advert
	private delegate bool AfterAdvert();
	private AfterAdvert m_AdvertCB = null;

	// Misc
    protected CameraTargetController    m_CameraController = null;
    public UISprite						m_HighScoreMarker = null;

	public C_VOGroup m_VOGameOverLowScore;
	public C_VOGroup m_VOGameOverGoodScore;

	public MinigameSettings m_MinigameSettings;

	/// <summary>
	/// Both the camera controller and the settings are fetched here; PlayGameOverVO reads
	/// m_MinigameSettings, so that component has to be on the same object.
	/// </summary>
	public virtual void Awake()
	{
		m_CameraController = Camera.main.GetComponent<CameraTargetController>();

		m_MinigameSettings = GetComponent<MinigameSettings>();
	}

	/// <summary>
	/// The controller is looked up again in Start, in case Camera.main was not ready during Awake.
	/// </summary>
	public virtual void Start()
	{
		m_CameraController = Camera.main.GetComponent<CameraTargetController>();
	}

    // Callbacks //
    public void OnPlayButtonClick()
    {
        // The instructions screen only appears when preparing succeeds, that is, when the game was
        // not already prepared and the camera target was queued.
        if (PrepareGame())
        {
            GUIController.SwitchToGroup(m_InstructionsGUI);

            VOEventManager.PlayEvent("MinigameInstructions");
        }
    }
    
    /// <summary>
    /// Starting is ignored unless PrepareGame has run and CloseGame has not cleared it since.
    /// </summary>
    public void OnEnsurePlaySuccess()
	{
		if (m_GamePrepared)
			GameStart();
	}
	
	public void OnEnsurePlayFailButton()
	{
		CloseGame();
	}

	public void OnPauseButton()
	{
		SetPause(true);
	}
	
	public void OnPauseBackButton()
	{
		SetPause(false);
	}

	public void OnQuitButton()
	{
		CloseGame();
	}
	
	public void OnContinueToQuitButton()
	{
		CloseGame();
	}
	
	public void OnRestartButton()
	{
		OnReset();
	}
    
	/// <summary>
	/// Pauses only when the app resumes (bDidPause false), and only while a game is running.
	/// </summary>
	public void OnApplicationPause(bool bDidPause)
	{
		if (!m_bGameRunning)
			return;

		if (!bDidPause && m_PauseGameOnFocus)
			SetPause(true);
	}

	public virtual void OnClick(GameObject clickedGO) { return; }
	public virtual void OnPress(GameObject clickedGO, bool isPressed) { return; }

	/// <summary>
	/// Each award is multiplied by score and the type modifier and rounded up: 2 credits, score 7,
	/// modifier 1.5 gives CeilToInt(21) = 21.
	/// </summary>
	protected void InitAwardPanel(int score)
	{
		GameObject awardPanelObject = GUIController.ActiveGroup.FindObject("GameOver/AwardPanel");
		if (awardPanelObject != null)
		{
			m_AwardPanel = awardPanelObject.GetComponent<AwardPanel>();
			if (m_AwardPanel != null)
			{
				m_AwardPanel.ClearAwards();

                foreach(C_AwardInfo.C_AwardDef awardDef in m_Awards)
				{
					float modifier = C_AwardInfo.GetAwardModifier(awardDef.m_Type);
                    AwardPanelItem.C_PanelAwardInfo awardInfo = new AwardPanelItem.C_PanelAwardInfo(awardDef.m_Type, GameInfo, Mathf.CeilToInt(awardDef.m_CreditPoint * score * modifier), Mathf.CeilToInt(awardDef.m_XPPoint * score * modifier));
                    m_AwardPanel.AddAward(awardInfo);
				}

				m_AwardPanel.Init();
				m_AwardPanel.Play();
				m_AwardPanel.ConfirmAwards(false);
			}
		}
	}

	public int GetScore()
	{
		return GameInfo.Score;
	}

    /// <summary>
    /// The high score display fires on every increment once the score is above the stored high
    /// score, not only the first time it passes it.
    /// </summary>
    public void AddScore( int inAmount )
    {
        m_GameInfo.Score += inAmount;
        if ( m_GameInfo.Score > m_GameInfo.HighScore )
        {
            ShowHighScore();
        }
    }

	public virtual void ShowHighScore()
	{	
		return;
	}

    /// <summary>
    /// Returns false if already prepared or if the camera refuses the queued target. In either case
    /// m_GamePrepared keeps its current value.
    /// </summary>
    public virtual bool PrepareGame() //returns if the game prepared successfully
    {
        if (m_GamePrepared)
            return false; // Game has already been prepared. Maybe we missed a OnEnsurePlayFail before?

        if (m_GameCameraTarget != null && m_CameraController != null)
        {
            // Queue target
            if (m_CameraController.bIsTransitioning) m_CameraController.ForceFinishTransition();
            if (!m_CameraController.QueueTarget(m_GameCameraTarget, m_CameraTransitionType))
                return false;

        }
        m_GamePrepared = true;
        return true;
    }

    public virtual bool GameStart()
    {
        // Can only start a game that's not running
        if (m_bGameRunning)
            return false;

        // Load is overridden below to do nothing, so this call currently has no effect.
        Load(); // Load last highscore

        VolumeController.FadeTo(m_Music, m_FadeTime);

        m_bGameRunning = true;

        // Unpausing also switches to m_GameGUI and fades to the game music and VO.
        SetPause(false);

        return true;
    }

    public virtual bool GameOver()
    {
        // Can only end a game that's running
        if (!m_bGameRunning)
            return false;

        // Results are submitted and saved before the GUI switch and award panel, so both read the
        // final values.
        if (m_GameInfo.SubmitHighScore(true))
            Debug.Log("New high score!");

        if (m_GameInfo.SubmitBestRound())
            Debug.Log("New best round!");

        if (m_GameInfo.SubmitBestTimePlayed())
            Debug.Log("New best time!");

        m_GameInfo.Save();

        Save(); // Save current score to a separate highscore object for display in the workshop

        // Show game over "window"
        GUIController.SwitchToGroup(m_GameOverGUI);

        // Add points to pet and award panel
        InitAwardPanel(GetScore());

		// Game stopped running
		m_bGameRunning = false;

        return true;
    }
	
	// Forfeit a game, or close after game over
	public virtual bool CloseGame()
	{
		// Cancels pending Invoke calls even when the close is refused.
		CancelInvoke();
		
		// Can't close a game that wasn't prepared.
		if (!m_GamePrepared)
			return false;
		
		// Run the garbage collector to prevent weird things from happening 
		// like unloading while objects are still working etc.
		System.GC.Collect();
		
		// Show advert
		ShowAdvert(delegate()
		   {
					// Queue return target
					if (m_ReturnCameraTarget != null && m_CameraController != null)
					{
			            // If the return camera target cannot be queued, the remaining steps are
			            // skipped and the game stays prepared.
			            if (!m_CameraController.QueueTarget(m_ReturnCameraTarget, m_CameraReturnTransitionType))
			                return false;
					}
					
					// Show GUI
					GUIController.SwitchToGroup(m_ReturnGUI);
					
					// Fade out music
					VolumeController.FadeToMain(m_FadeTime);

					// Allow clicking on inspectables again
					InspectableObjectManager.ActiveInfo = null;

                    VOEventController.EnableVO(true);
                    m_bGameRunning = false;
                    m_GamePrepared = false;
					return true;
			} );
			
		return true;
	}
	
	/// <summary>
	/// Only one callback is held; a later call replaces any earlier one that has not run yet.
	/// </summary>
	private void ShowAdvert(AfterAdvert cb)
	{
		m_AdvertCB = cb;
		GUIController.SwitchToGroup(m_AdvertGUI);
	}
	
	public void OnAdvertContinueButton()
	{
		if (m_AdvertCB != null)
			m_AdvertCB();
	}

    public virtual void OnReset()
    {
		// Unpasue game (if paused)
		SetPause(false);
    }

	public virtual void SetPause(bool bPause)
	{
		m_bGamePaused = bPause;
		// Switches the GUI on every call, even when the pause state does not change.
		GUIController.SwitchToGroup(m_bGamePaused?m_PauseGUI:m_GameGUI);
		
		if (bPause)
			VolumeController.FadeToMain(m_FadeTime);
		else
			VolumeController.FadeTo(m_Music, m_FadeTime);
		
		VOEventController.EnableVO(!bPause);
	}

	public virtual void CleanUpGame()
	{
		EnableHighScoreMarker(false); // Hide the highscore marker
	}

	public void EnableHighScoreMarker( bool inEnable )
	{
	  // Calls SetActive only when the state actually changes.
	  if ( m_HighScoreMarker != null && m_HighScoreMarker.gameObject.activeSelf != inEnable )
		m_HighScoreMarker.gameObject.SetActive( inEnable );
	}

	public void PlayGameOverVO()
	{
		// Scores at or below the limit count as low.
		if(GetScore() <= m_MinigameSettings.m_LowScoreLimit)
			m_VOGameOverLowScore.PlayRandom();
		else 
			m_VOGameOverGoodScore.PlayRandom();
	}
	
	#region SerializableObject

	/// <summary>
	/// These empty overrides keep per-instance state unsaved; only MiniGameInfo keeps scores.
	/// </summary>
	public override void RevertSave()
	{
	  //should do nothing, we only want the highscore on the mini-game info to be saved, not every game instance
	}

	public override void Save()
	{
	  //should do nothing, we only want the highscore on the mini-game info to be saved, not every game instance
	}

	public override void Load()
	{
		//should do nothing, we only want the highscore on the mini-game info to be saved, not every game instance
	}
	#endregion
}

/*
 * Base controller for a lane-based dodge-and-collect minigame. Awake finds the dog, particles and
 * settings. Initialize, run from OnReset, caches lane geometry, speed and spawn interval, then
 * builds the pool, reads the pattern XML and turns one pattern into a row-by-lane digit grid.
 * Swipes arrive through MESSAGE_OnSwipe, are classified into four directions and passed to
 * ProcessSwipe. SwitchLane only acts while LaneDogIsIn finds the dog inside a lane band. Pool
 * creation, spawning, updates and swipe handling are empty virtual hooks here. GameOver, OnReset
 * and CloseGame all go through CleanUpGame.
 */
using System.Xml;
using UnityEngine;

public class DodgeAndCollectMain : MiniGameMain 
{
    public enum eCollectableCreationState   { Start, Middle, ImpossibleLoop }
    public enum eSwipeDirection             { None, Left, Right, Up, Down } // a Left,Right is actually a cross left and right with an up.
    public enum eMoveDirection              { Left, Right, }
    public enum eGameState                  { Inactive, PendingPrepare, 
                                              Preparing, Starting, Started, 
                                              Ending, Ended }

    public Vector2 m_SwipeThresholds        = new Vector2(5f, 8f);   // x=the percent of travel when swipe commence, y=the min pixel height needed to include a swipe action
    public bool m_QueueOneSwipe             = true;
    public bool m_InverseSwipeX             = false;
    public bool m_InverseSwipeY             = false;
    public bool m_DrawDebugLines            = true;
    public float m_DebugJumpClearHeight     = 5f;
    public bool m_DuckEnabled               = false;

    public int TargetLane { get; set; }

    public MiniGameMain.C_VOGroup m_VOSwipe;

    public const int COLLECTABLE_POOL_MAX = 64;

    protected MinigameDog                   m_Dog;
    protected DodgeAndCollectSettings       m_Settings;
    protected DodgeAndCollectCollectable[]  m_CollectablePool;
    protected bool                          m_IsInitialized;
    protected bool                          m_WorldUpdateEnabled = false;
    protected bool                          m_CollectableUpdateEnabled = false;

    // Cached varibles from setting
    protected float                         m_LaneWidth;
    protected int                           m_CurrentLane;
    protected float                         m_CurrentGameWidth;
    protected float                         m_CurrentLaneCount;

	// code-only attributes
	protected int                           m_FreeCollectablePoolIndex;
	protected GameObject                    m_PoolContainer;
	protected XmlDocument                   m_XMLDoc;
    /// <summary>
    /// Pattern grid indexed [row, lane] and filled by LoadNextCollectablesPattern with one digit
    /// per cell. Its lane dimension is the settings' lane count, not the XML laneCount attribute.
    /// </summary>
    protected int[,]                        m_Data;
    protected int                           m_CurrentDataRow;
    protected int                           m_DataRowCount;
    protected int                           m_DataLaneCount;
    /// <summary>
    /// Number of patterns in each of the three XML sections. They are read in CreateCollectableData
    /// and used as the exclusive upper bound when a pattern is picked at random.
    /// </summary>
    protected int                           m_StartPatternCount;
    protected int                           m_MiddlePatternCount;
    protected int                           m_ImpossiblePatternCount;
    protected string                        m_PatternName;
    protected int                           m_PatternIndex;
	/// <summary>
	/// Selects which XML section the next pattern is drawn from, and Initialize resets it to Start.
	/// </summary>
	protected eCollectableCreationState     m_CreationState = eCollectableCreationState.Start;
	protected ParticleSystem                m_Particles;
	protected eSwipeDirection               m_QueuedSwipe;
	protected float                         m_CreationTime;
    protected int                           m_CollectablesAliveCount;
    /// <summary>
    /// Both values are overwritten by Initialize from the settings, so these initializers only
    /// matter before the first Initialize.
    /// </summary>
    protected float                         m_Speed = 5f;
    protected float                         m_SpawnInterval = 0.5f;

	
	// World attributes 
    /*
     * Awake
     */
    public override void Awake()
    {
        base.Awake();

        m_Dog = GetComponentInChildren<MinigameDog>();
        if (LucidStaticUtils.ObjectIsNull(m_Dog, "m_Dog"))
            return;

        m_Particles = GetComponentInChildren<ParticleSystem>();
        if (LucidStaticUtils.ObjectIsNull(m_Particles, "m_Particles"))
            return;

        m_Settings = GetComponent<DodgeAndCollectSettings>();
        if (LucidStaticUtils.ObjectIsNull(m_Settings, "m_Settings"))
            return;
    }


    /*
     * Initialize
     * 
     */
    public virtual void Initialize()
    {
        // Cache variables
        m_LaneWidth = m_Settings.m_GameWidth / Mathf.Max(m_Settings.m_LaneCount, 1);
        // Clamping keeps the start lane a valid index; the default 1 of 3 lanes is the middle
        // lane.
        m_CurrentLane = Mathf.Clamp(m_Settings.m_StartingLane, 0, m_Settings.m_LaneCount-1);
        this.TargetLane = m_CurrentLane;
        m_CurrentGameWidth = m_Settings.m_GameWidth;
        m_CurrentLaneCount = m_Settings.m_LaneCount;
        m_GameInfo.Score = 0;
        m_CreationTime = 0f;
        m_CollectablesAliveCount = 0;
        m_CreationState = eCollectableCreationState.Start;
        m_DataLaneCount = 0;
        m_CurrentDataRow = 0;
        m_Speed = m_Settings.m_StartSpeed;
        // The interval is the reciprocal of the density, so the default density of 2 gives 0.5.
        // The inspector range on density starts at 0.1, which keeps the divisor above zero there.
        m_SpawnInterval = 1f / m_Settings.m_StartSpawnDensity;
        GameInfo.TimePlayed = 0f;

		// The curve is checked at time 1 only to log a warning; initialization carries on
		// regardless.
		if(m_Settings.m_SpeedIncreaseCurve.Evaluate(1f) <= 0.1f) {
			Debug.LogWarning("m_Settings.m_SpeedIncreaseCurve makes no sense; the end has near 0 value! Check it.");
		}

        // Each step overwrites m_IsInitialized, so it ends up holding the result of the pattern
        // load alone. The XML must be read first because pattern loading uses m_XMLDoc and the
        // section counts.
        m_IsInitialized = CreateCollectablePool();

        // Read XML Data
        m_IsInitialized = CreateCollectableData(m_Settings.m_XMLFileName);

        // Sets up the collectable pattern.
        m_IsInitialized = LoadNextCollectablesPattern();
    }

    /*
     * CleanUpCollectablePool [virtual]
     * 
     */
    public virtual bool CleanUpCollectablePool()
    {
        if (m_CollectablePool != null)
        {
            for (int i = 0; i < m_CollectablePool.Length; ++i)
            {
                Object.Destroy(m_CollectablePool[i].gameObject);
            }

            m_CollectablePool = null;

            return true;
        }

        Object.Destroy(m_PoolContainer);

        return false;
    }
    	
	
    /*
     * CreateCollectablePool  [virtual]
     * 
     */
    public virtual bool CreateCollectablePool()
    {
        // Hook for subclasses; the base creates nothing and reports success.
        return true;
    }
    
    /*
     * CreateCollectableData
     * 
     */
    protected bool CreateCollectableData(string inXMLFileName)
    {
        // Nothing in this class clears m_Data after a pattern loads, so later Initialize calls
        // skip the read and keep the earlier m_XMLDoc and section counts.
        if (m_Data != null)
        {
            CustomLog.Log("Collectable data has already been created, no need to read it again");
            return true;
        }
        
        m_XMLDoc = new XmlDocument();
        // With no resolver, the parser does not fetch external entities or DTDs.
        m_XMLDoc.XmlResolver = null;
        TextAsset textXML = (TextAsset)Resources.Load(inXMLFileName, typeof(TextAsset));
        
        if (textXML != null)
        {
            m_XMLDoc.LoadXml(textXML.text);
        }
        else
        {
            Debug.LogWarning("Could not load data from XML/Resources");
            return false;
        }
        
        // Children 0, 1 and 2 of the first node are taken as the Start, Middle and ImpossibleLoop
        // sections, the same order LoadNextCollectablesPattern uses.
        if (m_XMLDoc.HasChildNodes && m_XMLDoc.FirstChild.HasChildNodes)
        {
            m_StartPatternCount = m_XMLDoc.FirstChild.ChildNodes[0].ChildNodes.Count;
            m_MiddlePatternCount = m_XMLDoc.FirstChild.ChildNodes[1].ChildNodes.Count;
            m_ImpossiblePatternCount = m_XMLDoc.FirstChild.ChildNodes[2].ChildNodes.Count;
        }
        else
        {
            Debug.LogWarning("XML did not have enough children!");
            return false;
        }
        
        return true;
    }
    
    /*
     * LoadNextCollectablesPattern
     * 
     */
    protected bool LoadNextCollectablesPattern()
    {
        // This placeholder never reaches m_PatternName, which is only assigned on the success path
        // at the end.
        string patternName = "error";
        
        // Any count other than three sections sends control to the warning branch.
        if (m_XMLDoc.HasChildNodes && m_XMLDoc.FirstChild.HasChildNodes && 
                m_XMLDoc.FirstChild.ChildNodes.Count == 3) // 3=count of the collectable sections in the XML file
        {
            XmlNode xmlData = null;
            switch(m_CreationState)
            {
            case eCollectableCreationState.Start:
                // Random.Range with int arguments excludes the maximum, so the pick lies in
                // 0..count-1.
                xmlData = m_XMLDoc.FirstChild.ChildNodes[0].ChildNodes[Random.Range(0, m_StartPatternCount)];
                break;
            case eCollectableCreationState.Middle:
                xmlData = m_XMLDoc.FirstChild.ChildNodes[1].ChildNodes[Random.Range(0, m_MiddlePatternCount)];
                break;
            case eCollectableCreationState.ImpossibleLoop:
                xmlData = m_XMLDoc.FirstChild.ChildNodes[2].ChildNodes[Random.Range(0, m_ImpossiblePatternCount)];
                break;
            }
            
            if (xmlData == null)
            {
                Debug.LogWarning("Could not read xmlData!");
                return false;
            }
            
            // A pattern node carries the attributes pattern and laneCount, and its rows are the
            // children of its first child.
            patternName = xmlData.Attributes["pattern"].Value;
            
            if (!int.TryParse(xmlData.Attributes["laneCount"].Value, out m_DataLaneCount))
            {
                Debug.LogWarning("Could not read laneCount from XML file!");
                m_DataLaneCount = 0;
                return false;
            }
            
            m_DataRowCount = xmlData.FirstChild.ChildNodes.Count;
            CustomLog.Log("RowCount=" + m_DataRowCount + " / laneCount=" + m_DataLaneCount);
            // The grid width is the settings' lane count, and cells past the end of a short row
            // string stay 0.
            m_Data = new int[m_DataRowCount, m_Settings.m_LaneCount];
            
            for (int row = 0; row < m_DataRowCount; ++row)
            {
                string rowStr = xmlData.FirstChild.ChildNodes[row].InnerText;
                CustomLog.Log("-->row(" + row + ") = " + rowStr);
                
                // With 3 lanes, row "1020" fills lanes 0 to 2 with 1, 0 and 2 and drops the fourth
                // character, while row "1" fills only lane 0.
                int colCount = Mathf.Min(m_Settings.m_LaneCount, rowStr.Length);
                for (int lane = 0; lane < colCount; ++lane)
                {
                    // Subtracting '0' turns a digit character into its value, so non-digit
                    // characters give values outside 0..9.
                    m_Data[row, lane] = rowStr[lane] - '0';
                }
            }
        }
        else
        {
            Debug.LogWarning("Had trouble finding required XML nodes!");
            return false;
        }
        
        m_PatternName = patternName;
        return true;
    }

    /*
     * SwitchLane  [virtual]
     * 
     */
    public virtual void SwitchLane(eMoveDirection inDir)
    {
        // No lane change is accepted while the dog's x lies outside every lane band, for example
        // between two lanes.
        if (LaneDogIsIn() == -1)
        {
            return;
        }

        bool doSwitch = false;
        if (inDir == eMoveDirection.Left)
        {
            // TargetLane, not the dog's current lane, is stepped and bounded, so it stays within
            // 0..LaneCount-1.
            if (this.TargetLane > 0)
            {
                this.TargetLane--;
                doSwitch = true;
            }
        }
        else if (inDir == eMoveDirection.Right)
        {
            if (this.TargetLane < (m_Settings.m_LaneCount - 1))
            {
                this.TargetLane++;
                doSwitch = true;
            }
        }

        if (doSwitch)
        {
            // The lane centre is -width/2 + (lane + 0.5) * laneWidth. With width 40 and 3 lanes,
            // lane 0 sits near -13.33, lane 1 at 0 and lane 2 near 13.33.
            m_Dog.MoveTowards(new Vector3(-m_Settings.m_GameWidth * 0.5f + 
                (this.TargetLane + 0.5f) * m_LaneWidth, 0f, 0f));
            NGUITools.PlaySound(m_Settings.m_SwitchLaneAudioClip, m_Settings.m_Volume, m_Settings.m_Pitch);
            m_VOSwipe.PlayRandom();
        }
    }

    /*
     * LaneDogIsIn
     * 
     */
    public virtual int LaneDogIsIn()
    {
        int outLane = -1;
        // This is the half-width of a lane's band. With InLanePct 0.6 and a lane width of 13.33 it
        // is 4 units, so 8 of each lane's 13.33 units count as inside the lane.
        float outLaneSize = m_Settings.m_InLanePct * m_LaneWidth * 0.5f;

        for (int i = 0; i < m_Settings.m_LaneCount; ++i)
        {
            float originPos = -m_Settings.m_GameWidth * 0.5f + 
                (i + 0.5f) * m_LaneWidth;
            float lowerPos = originPos - outLaneSize;
            float upperPos = originPos + outLaneSize;
            // Both band edges are inclusive. With InLanePct up to 1, neighbouring bands can at
            // most touch, and the break keeps the lower lane.
            if (m_Dog.transform.localPosition.x >= lowerPos &&
                m_Dog.transform.localPosition.x <= upperPos)
            {
                outLane = i;
                break;
            }
        }

        return outLane;
    }
	

    /*
     * UpdateWorld [virtual]
     * 
     */
    public virtual void UpdateWorld()
    {
    }

    /*
     * MESSAGE_OnSwipe
     * 
     */
    public virtual void MESSAGE_OnSwipe(Vector2 inSwipeVec)
    {
        // Swipes are ignored unless the game is active and interactions are on; PreGameOver and
        // CleanUpGame turn interactions off.
        if (!this.IsActive || !m_InteractionsEnabled)
        {
            return;
        }

        // Inversion happens before classification, so it flips which direction is reported.
        if (m_InverseSwipeX)
        {
            inSwipeVec.x *= -1f;
        }
        if (m_InverseSwipeY)
        {
            inSwipeVec.y *= -1f;
        }

        eSwipeDirection eSwipe = eSwipeDirection.None;

        // Determine direction: Uses the dot product of the normalized vector
        // to one of four 'directions will be returned as a polar coordinate.
        Vector2 normV = inSwipeVec.normalized;
        // Under 45 degrees from +x is Right and over 135 is Left. Angles from 45 to 135 inclusive
        // are split by the sign of y. For example, (1, 2) normalizes to about (0.447, 0.894), acos
        // gives about 63.4 degrees, and positive y gives Up. A zero vector normalizes to zero,
        // giving 90 degrees and then Down.
        float outRad = Mathf.Acos(Vector2.Dot(normV, Vector2.right));	//result in radians which equals [0, PI]
        float deg = outRad * Mathf.Rad2Deg;				//convert to easier angle dimension		

        if (deg < 45f)
        {
            eSwipe = eSwipeDirection.Right;
        }
        else if (deg > 135f)
        {
            eSwipe = eSwipeDirection.Left;
        }
        else
        {
            float dot = Vector2.Dot(normV, Vector2.up);
            // if 'false', then it is negative from center line above, i.e. below
            eSwipe = dot > 0 ? eSwipeDirection.Up : eSwipeDirection.Down;
        }

        // Classification stops here; acting on the direction is left to the ProcessSwipe override.
        ProcessSwipe(eSwipe);
    }

    /*
     * ProcessSwipe
     * 
     */
    public virtual void ProcessSwipe(eSwipeDirection inSwipeDirection)
    {
    }

    /*
     * OnPlayStartGameAnimationDone [virtual]
     * 
     */
    public virtual void OnPlayStartGameAnimationDone()
    {
    }

    /*
     * UpdateCollectables   [virtual]
     * 
     */
    public virtual void UpdateCollectables()
    {
    }

    /*
     * CreateNextCollectables   [virtual]
     */
    public virtual void CreateNextCollectables()
    {
    }

    /// <summary>
    /// The order matters here. CleanUpGame clears the previous run, and Initialize rebuilds state.
    /// The start animation's return value is the Invoke delay in seconds, and GameStart then
    /// re-enables the component.
    /// </summary>
    public override void OnReset()
    {
        base.OnReset();
        
        CleanUpGame();
        
        this.Initialize();

        // Invoke finds the method by its string name, so renaming OnPlayStartGameAnimationDone
        // silently stops this call.
        Invoke("OnPlayStartGameAnimationDone", m_Dog.PlayStartGameAnimation());

        GameStart();
    }
    /*
     * GameStart
     * 
     */
    public override bool GameStart()
    {
        if (!base.GameStart())
        {
            return false;
        }
        
        // This re-enables the component, which Start in subclasses or CleanUpGame may have turned
        // off.
        this.enabled = true;

        return true;
    }
    
    /*
     * PreGameOver [virtual]
     * 
     * This method is called BEFORE gameover happens, so that
     * you can have a slight delay between when the dog hits the obstacle
     * and when you actual open the gameover dialog window.
     * 
     */
    public virtual void PreGameOver()
    {
        // This only blocks input, so the game keeps running until GameOver is called.
        m_InteractionsEnabled = false;
    }
    
    /*
     * GameOver
     * 
     */
    public override bool GameOver()
    {
        if (!base.GameOver())
        {
            return false;
        }
        
        // Particles are only touched when ShowParticles is set, matching SetPause and CleanUpGame.
        if (m_Settings.m_ShowParticles)
        {
            m_Particles.Stop();
        }

        // This clears the pool and disables the component right after the base game-over succeeds.
        CleanUpGame();
        
        return true;
    }

    /*
     * SetPause
     * 
     */
    public override void SetPause(bool bPause)
    {
        // While paused, particles pause and resume with the game, but only if they are shown.
        base.SetPause(bPause);
        
        if (m_Settings.m_ShowParticles)
        {
            if (bPause)
            {
                m_Particles.Pause();
            }
            else
            {
                m_Particles.Play();
            }
        }
    }
    
    /*
     * PrepareGame
     * 
     */
    public override bool PrepareGame()
    {
        if (!base.PrepareGame())
        {
            return false;
        }
        return true;
    }

    /*
     * CleanUpGame  [virtual]
     * 
     * This code clears out particles and collectables so that the minigame
     * can be set up without these interfering.
     * 
     */
    public override void CleanUpGame()
    {
        base.CleanUpGame();

        // These flags are cleared before the pool is destroyed, so input and game running stop
        // together.
        this.enabled = false;
        m_bGameRunning = false;
        m_InteractionsEnabled = false;
        if (m_Settings.m_ShowParticles)
        {
            m_Particles.Stop();
            m_Particles.Clear();
        }

        // CleanUpGame may run more than once, through GameOver, OnReset and CloseGame. When the
        // pool is already gone, this takes the no-pool branch and destroys m_PoolContainer.
        CleanUpCollectablePool();
    }

    /*
     * CloseGame
     * 
     * This is called when it is time to leave the minigame,
     * so just turn off everything that may have been turned on.
     * 
     * As this should be done before the gameobject is set to inactive,
     * that part will be left out here.
     * 
     */
    public override bool CloseGame()
    {
        if (!base.CloseGame())
        {
            return false;
        }

        CleanUpGame();

        // The dog is destroyed only after cleanup and only when the base CloseGame succeeds.
        m_Dog.DestroyDog();

        return true;
    }

    /*
     * DrawDebugLines  [virtual]
     * 
     */
    public virtual void DrawDebugLines()
    {
    }

}

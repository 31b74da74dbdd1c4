/*
 * Runs a bubble-catching minigame on top of DodgeAndCollectMain. A fixed pool of Bubble objects is
 * created once, rows of a lane pattern in m_Data are spawned at an interval that shrinks over
 * time, and each frame the bubbles fall and pop when they pass the pop height band in the dog's
 * lane. Swipes or arrow keys change TargetLane and drive BubblesDog.MoveTowards, and the dog
 * reports back through OnDogReachedTarget. A countdown, m_GameTimeLeft, is lowered every frame,
 * changed by popped bubbles and shown on a slider through a smoothed copy; when that copy reaches
 * zero, PreGameOver plays the dog's animation and schedules GameOver. m_State moves from Preparing
 * to Starting, to Started once the intro ends, then to Ending and Ended, and back to Inactive on
 * CloseGame.
 */
using UnityEngine;

[RequireComponent(typeof(BubblesSettings))]
public class BubblesMain : DodgeAndCollectMain
{
    //------------------------------

    public UISlider m_TimeSlider;
    
    /// <summary>
    /// Seconds of game time per real second by which the displayed value catches up with the real
    /// time left.
    /// </summary>
    [Range(1,30)]public float m_TimeSliderInterpSpeed = 20.0f;
        
    public UILabel m_HighScoreLabel;

    public bool m_KeyboardEnabled;
    
    public MiniGameMain.C_VOGroup m_VOGoodBubble;
    public MiniGameMain.C_VOGroup m_VOBadBubble;

    public AudioSource m_BubbleAmbientAudioSource;
    public AudioClip m_BubbleAmbientSound;
    public AudioSource m_MotorAudioSource;
    public AudioClip m_MotorStartSound;
    public AudioClip m_MotorLoopSound;

    /// <summary>
    /// Awake hands these to the slider and label link helpers, so the code writes .Value instead of
    /// touching the widgets.
    /// </summary>
    IFRef<float>            m_rTimeSlider           = new IFRef<float>( 0.0f );
    IFRef<int>              m_rHighScore            = new IFRef<int>( 0 );
    
    private BubblesDog      m_BubblesDog            = null;
    private BubblesSettings m_BubbleSettings        = null;
    private float           m_GameTimeLeft          = 20.0f;
    /// <summary>
    /// Trails m_GameTimeLeft at m_TimeSliderInterpSpeed; game over is tested on this value, not on
    /// the raw time.
    /// </summary>
    private float           m_TimeSliderInterpValue = 0.0f;
    /// <summary>
    /// Reciprocal of the maximum game time; with a maximum of 60, a smoothed value of 30 gives a
    /// slider of 1 - 0.5 = 0.5.
    /// </summary>
    private float           m_TimeSliderPCTMultiplier = 0.0f;

    private GameObject      m_BubbleWheel           = null;

    private bool            m_IsPlayingIntro        = true;
    
    private DodgeAndCollectMain.eGameState m_State = DodgeAndCollectMain.eGameState.Inactive;
    //------------------------------

    public override void Awake()
    {
        base.Awake();

        m_BubblesDog = m_Dog as BubblesDog;

        // Each check returns early, so a missing reference also leaves every link after it unset.
        if( LucidStaticUtils.ObjectIsNull( m_BubblesDog, "m_BubblesDog" ) )
        {
            return;
        }

        m_BubbleSettings = m_Settings as BubblesSettings;

        if( LucidStaticUtils.ObjectIsNull( m_BubbleSettings, "m_BubbleSettings" ) )
        {
            return;
        }

        if( LucidStaticUtils.ObjectIsNull( m_TimeSlider, "m_TimeSlider" ) )
        {
            return;
        }

        GUISliderLink.SetLink( m_rTimeSlider, m_TimeSlider );

        if( LucidStaticUtils.ObjectIsNull( m_HighScoreLabel, "m_HighScoreLabel" ) )
        {
            return;
        }

        GUILabelLink.SetLink( string.Empty, m_rHighScore, m_HighScoreLabel, false );
    }
    
    public override void Initialize()
    {
        base.Initialize();
        
        // Initialize also runs again from Update when the settings change, so the clock restarts
        // from m_StartGameTime then.
        m_GameTimeLeft = m_BubbleSettings.m_StartGameTime;

        m_TimeSliderInterpValue = m_GameTimeLeft;
        m_TimeSliderPCTMultiplier = 1.0f / m_BubbleSettings.m_MaxGameTime;

		// Lane centre: a width of 30 with a lane width of 10 puts lane 1 at -15 + 10 + 5 = 0.
		Vector3 position = new Vector3 ( -m_BubbleSettings.m_GameWidth * 0.5f + m_CurrentLane * m_LaneWidth + m_LaneWidth * 0.5f, 0.0f, 0.0f );
        m_BubblesDog.SetPosition( position );

        int curLevel = GameInfo.Level;
        // The wheel is the first child of the current level's object; with the level out of range,
        // m_BubbleWheel keeps its old value and EnableAmbientAudio skips it while it is null.
        if( curLevel < GameInfo.Objects.Count )
        {
            m_BubbleWheel = GameInfo.Objects[curLevel].m_Object.transform.GetChild( 0 ).gameObject;
        }
    }
    
    public override  bool CreateCollectablePool()
    {
        if( !base.CreateCollectablePool() )
        {
            return false;
        }

        // A pool left over from an earlier game is emptied and then replaced by a new array.
        if( m_CollectablePool != null )
        {
            CustomLog.Log( "Pool already existed, using it (after killing bubbles)!" );

            CleanUpCollectablePool();
        }

        m_CollectablePool = new Bubble[ COLLECTABLE_POOL_MAX ];

        m_PoolContainer = new GameObject();

        m_PoolContainer.name = "Runtime Pool";

        m_PoolContainer.transform.position = transform.position;
        m_PoolContainer.transform.rotation = transform.rotation;
        m_PoolContainer.transform.parent = transform;

        for( int i = 0; i < COLLECTABLE_POOL_MAX; i++ )
        {
           // Every pooled bubble starts at the creation height under the runtime container and
           // waits to be reused by GetFreeBubble.
           m_CollectablePool[ i ] = Instantiate( m_BubbleSettings.m_BubblePrefab, new Vector3( 0.0f, m_BubbleSettings.m_CreationHeight, 0.0f ), transform.rotation ) as Bubble;
           m_CollectablePool[ i ].transform.parent = m_PoolContainer.transform;
        }
        
        CustomLog.Log( "Created " + COLLECTABLE_POOL_MAX + " Bubbles in the pool!" );

        return true;
    }

    private void Update()
    {
        if( !m_bGameRunning || m_bGamePaused || !m_IsInitialized )
        {
            return;
        }

        if( m_KeyboardEnabled && m_InteractionsEnabled )
        {
            if ( Input.GetKeyDown( KeyCode.LeftArrow ) )
            {
                ProcessSwipe( DodgeAndCollectMain.eSwipeDirection.Left );
            }

            if ( Input.GetKeyDown( KeyCode.RightArrow ) )
            {
                ProcessSwipe( DodgeAndCollectMain.eSwipeDirection.Right );
            }
        }

        // Editing the width or lane count while playing rebuilds the layout through Initialize,
        // which also resets the time left.
        if( ( m_CurrentGameWidth != m_BubbleSettings.m_GameWidth ) || ( m_CurrentLaneCount != m_BubbleSettings.m_LaneCount ) )
        {
            Initialize();
        }
        
        if( ( m_State == eGameState.Starting ) && !m_IsPlayingIntro && m_bGameRunning )
        {
            m_State = eGameState.Started;
        }

        // The lane is recomputed before UpdateCollectables so hit tests use this frame's position;
        // SwitchLane treats -1 as being between lanes.
        m_CurrentLane = LaneDogIsIn();

        // Bubbles move and spawn before Started as well, so they already fall during the intro;
        // the clock and difficulty only run after it.
        UpdateCollectables();
        
        if( m_State != eGameState.Started )
        {
            return;
        }

        ModifyGameTime( -Time.deltaTime );

        GameInfo.TimePlayed += Time.deltaTime;

        // Example: with 60 s to reach maximum difficulty and 30 s played, timePct is 0.5; with no
        // curve assigned it is used linearly and keeps growing past 1.
        float timePct = GameInfo.TimePlayed / m_BubbleSettings.m_TimeToReachMaxDifficulty;

        //Sort out speed
        float speedPct = m_BubbleSettings.m_SpeedIncreaseCurve != null ? m_BubbleSettings.m_SpeedIncreaseCurve.Evaluate( timePct ) : timePct;
        float speedIncrease = speedPct * m_BubbleSettings.m_SpeedIncreaseMax;
        
        m_Speed = m_BubbleSettings.m_StartSpeed + speedIncrease;
        m_Particles.startSpeed = m_BubbleSettings.m_ParticlesStartSpeed + speedIncrease;

        //Sort out spawn density
        float densityPct = m_BubbleSettings.m_SpawnDensityCurve != null ? m_BubbleSettings.m_SpawnDensityCurve.Evaluate( timePct ) : timePct;
        float densityIncrease = densityPct * m_BubbleSettings.m_SpawnDensityIncreaseMax;

        // Spawn density is bubbles rows per second; a start of 1 plus an increase of 1 gives an
        // interval of 0.5 s.
        m_SpawnInterval = 1.0f / ( m_BubbleSettings.m_StartSpawnDensity + densityIncrease );

        //Sort out time left
        if( m_TimeSliderInterpValue < m_GameTimeLeft )
        {
            m_TimeSliderInterpValue += Time.deltaTime * m_TimeSliderInterpSpeed;

            m_TimeSliderInterpValue = Mathf.Min( m_TimeSliderInterpValue, m_GameTimeLeft );
        }
        else if( m_TimeSliderInterpValue > m_GameTimeLeft )
        {
            m_TimeSliderInterpValue -= Time.deltaTime * m_TimeSliderInterpSpeed;

            m_TimeSliderInterpValue = Mathf.Max( m_TimeSliderInterpValue, m_GameTimeLeft );
        }

        // PreGameOver sets m_State to Ending, so the early return above keeps it from being called
        // again on later frames.
        if( m_TimeSliderInterpValue <= 0.0f )
        {
            PreGameOver();
        }
        else
        {
            // The slider shows the fraction of the maximum time used up: a full clock gives 0, and
            // an empty one gives 1.
            m_rTimeSlider.Value = Mathf.Max( 1.0f - ( m_TimeSliderInterpValue * m_TimeSliderPCTMultiplier ), 0.0f );
        }

        if( m_DrawDebugLines )
        {
            DrawDebugLines();
        }
    }

    public override void SwitchLane( DodgeAndCollectMain.eMoveDirection inDir )
    {
        // No switch is taken while the dog is between lanes.
        if( LaneDogIsIn() == -1 )
        {
            return;
        }

        bool switchedLane = false;

        if( inDir == DodgeAndCollectMain.eMoveDirection.Left )
        {
            // TargetLane is kept within 0 to LaneCount - 1; a swipe past either edge changes
            // nothing and plays no sound.
            if( TargetLane > 0 )
            {
                TargetLane--;
                switchedLane = true;
            }
        }
        else if( inDir == DodgeAndCollectMain.eMoveDirection.Right )
        {
            if( TargetLane < ( m_Settings.m_LaneCount - 1 ) )
            {
                TargetLane++;
                switchedLane = true;
            }
        }

        if( switchedLane )
        {
            // Mid-slide only TargetLane changes; OnDogReachedTarget picks it up when the current
            // slide ends. Sound and voice play either way.
            if( m_Dog.IsInDefaultState() )
            {
				m_Dog.MoveTowards( new Vector3( -m_Settings.m_GameWidth * 0.5f + ( TargetLane + 0.5f ) * m_LaneWidth, 0.0f, 0.0f ) );
            }

			NGUITools.PlaySound( m_Settings.m_SwitchLaneAudioClip, m_Settings.m_Volume, m_Settings.m_Pitch );

            if( m_VOSwipe.VOInfos.Length > 0 )
            {
                m_VOSwipe.PlayRandom();
            }
        }
    }

    /// <summary>
    /// Example: two quick right swipes from lane 0 make TargetLane 2 while the dog slides to lane
    /// 1; on arrival this sends it on to lane 2, and at lane 2 it returns to idle.
    /// </summary>
    public void OnDogReachedTarget()
    {
        m_CurrentLane = LaneDogIsIn();

        if( TargetLane != m_CurrentLane )
        {
            m_Dog.MoveTowards( new Vector3( -m_Settings.m_GameWidth * 0.5f + ( TargetLane + 0.5f ) * m_LaneWidth, 0.0f, 0.0f ) );
        }
        else
        {
            m_Dog.ResumeDefaultState();
        }
    }

    public override void MESSAGE_OnSwipe( Vector2 inSwipeVec )
    {
        base.MESSAGE_OnSwipe( inSwipeVec );
    }

    public override void ProcessSwipe( DodgeAndCollectMain.eSwipeDirection inSwipeDirection )
    {
        base.ProcessSwipe( inSwipeDirection );

        // The base handler still receives swipes while paused; only lane switching is skipped.
        if( m_bGamePaused )
        {
            return;
        }

        switch( inSwipeDirection )
        {
            // Up and down swipes have no effect in this game.
            case DodgeAndCollectMain.eSwipeDirection.Up:
                break;
            case DodgeAndCollectMain.eSwipeDirection.Down:
                break;
            case DodgeAndCollectMain.eSwipeDirection.Left:
                SwitchLane( DodgeAndCollectMain.eMoveDirection.Left );
                break;
            case DodgeAndCollectMain.eSwipeDirection.Right:
                SwitchLane( DodgeAndCollectMain.eMoveDirection.Right );
                break;
        }
    }
    
    /// <summary>
    /// Height bands are tested lowest first: below m_KillHeight a bubble is recycled; below the
    /// ground pop height it pops without effect; between m_BubblePopMin and m_BubblePopMax in the
    /// dog's lane it is caught. m_IsCollected keeps a bubble from popping twice on its way down.
    /// </summary>
    public override void UpdateCollectables()
    {
        for( int i = 0; i < m_CollectablePool.Length; i++ )
        {
            Bubble bubble = m_CollectablePool[i] as Bubble;
                        
            if( bubble.m_IsAlive )
            {
                bubble.Move( m_Speed );

                if( bubble.transform.localPosition.y <= m_BubbleSettings.m_KillHeight )
                {
                    bubble.Kill();
                    m_CollectablesAliveCount--;
                }
                else if( ( bubble.transform.localPosition.y <= m_BubbleSettings.m_PopGroundHeight ) && !bubble.m_IsCollected )
                {
                    bubble.Collect();
                }
                else if( bubble.transform.localPosition.y <= m_BubbleSettings.m_BubblePopMax )
                {
                    if( ( bubble.transform.localPosition.y >= m_BubbleSettings.m_BubblePopMin ) && ( bubble.m_LaneIndex == m_CurrentLane ) && !bubble.m_IsCollected )
                    {
                        bubble.Collect();
                        m_BubblesDog.OnHitCollectable();
                        
                        // With interactions off, during the intro or after game over, a caught
                        // bubble still pops and the dog reacts, but score, sounds and time stay
                        // unchanged.
                        if( m_InteractionsEnabled )
                        {
                            if( bubble.IsGoodBubble )
                            {
                                AddScore( bubble.m_OnCollectedScore );

                                NGUITools.PlaySound( bubble.m_GoodPopAudioClip, bubble.m_Volume, bubble.m_Pitch );

                                m_VOGoodBubble.PlayRandom();
                            }
                            else
                            {
                                NGUITools.PlaySound( bubble.m_BadPopAudioClip, bubble.m_Volume, bubble.m_Pitch );

                                m_VOBadBubble.PlayRandom();
                            }

                            ModifyGameTime( bubble.IsGoodBubble ? m_BubbleSettings.m_GoodBubbleTimeGain : m_BubbleSettings.m_BadBubbleTimeLoss );
                        }
                    }
                }
            }
        }

        // This accumulator catches up on long frames: with an interval of 0.5 and 1.2 s stored,
        // two rows spawn and 0.2 s carries over.
        m_CreationTime += Time.deltaTime;

        while ( m_CreationTime > m_SpawnInterval )
        {
            CreateNextCollectables();
            m_CreationTime -= m_SpawnInterval;
        }
    }
    
    public override void CreateNextCollectables()
    {
        base.CreateNextCollectables();

        CustomLog.Log( "Creating next bubbles!" );

        for( int i = 0; i < m_BubbleSettings.m_LaneCount; i++ )
        {
            // Lanes past the pattern's width read as empty. A value of 1 means a good bubble, and
            // any other non-zero value a bad one.
            int val = ( i < m_CurrentLaneCount ) ? m_Data[ m_CurrentDataRow, i ] : 0;
            
            if( val != 0 )
            {
                // A full pool abandons the rest of the row, and the pattern row does not advance
                // on this call.
                if( m_CollectablesAliveCount > m_CollectablePool.Length )
                {
                    Debug.LogWarning( "Bubble pool is full! Not creating new ones!" );
                    return;
                }

                Bubble bubble = GetFreeBubble();

                // A null result skips this lane without raising the alive count.
                if( bubble )
                {
                    bubble.IsGoodBubble = ( val == 1 );
                    
                    // The lane centre at creation height plus a random offset, and the base scale
                    // plus a random variation, which may be uniform depending on settings.
                    bubble.Reset(   new Vector3( -m_BubbleSettings.m_GameWidth * 0.5f + ( i + 0.5f ) * m_LaneWidth, m_BubbleSettings.m_CreationHeight, 0.0f ) + LucidStaticUtils.RandomV3( m_BubbleSettings.m_PositionVariation, false , false ),
                                    new Vector3( m_BubbleSettings.m_BubbleScale, m_BubbleSettings.m_BubbleScale, m_BubbleSettings.m_BubbleScale ) + LucidStaticUtils.RandomV3( m_BubbleSettings.m_ScaleVariation, m_BubbleSettings.m_UniformScaleVariation, false ), 
                                    i, 
                                    m_BubbleSettings.m_SinRandomAmplifyMax,
                                    m_BubbleSettings.m_SinRandomFreqMax );

                    m_CollectablesAliveCount++;
                }
            }
        }

        //Create next collectables
        if( m_CurrentDataRow == ( m_DataRowCount - 1 ) )
        {
            m_CurrentDataRow = 0;

            switch( m_CreationState )
            {
                case eCollectableCreationState.Start:
                    m_CreationState = eCollectableCreationState.Middle;
                    LoadNextCollectablesPattern();
                    break;
                case eCollectableCreationState.Middle:
                    m_CreationState = eCollectableCreationState.ImpossibleLoop;
                    LoadNextCollectablesPattern();
                    break;
                case eCollectableCreationState.ImpossibleLoop:
                    LoadNextCollectablesPattern();
                    break;
                default:
                    break;
            }
        }
        else
        {
            m_CurrentDataRow++;
        }
    }

    private Bubble GetFreeBubble()
    {
        Bubble retVal = null;

        // Returns null if no index is set or the slot's bubble is still alive; an index of -1
        // becomes 0 through the increment below.
        if( ( m_FreeCollectablePoolIndex != -1 ) && !m_CollectablePool[ m_FreeCollectablePoolIndex ].m_IsAlive )
        {
            retVal = m_CollectablePool[ m_FreeCollectablePoolIndex ] as Bubble;
        }
        else
        {
            Debug.LogWarning( "Could not get m_FreeCollectablePoolIndex so no new Bubble was set! Waiting for new slots..." );
        }

        // The index cycles through the pool whatever the result; a slot still holding a live
        // bubble is not handed out.
        m_FreeCollectablePoolIndex = ( ( m_FreeCollectablePoolIndex == ( COLLECTABLE_POOL_MAX - 1 ) ) ? 0 : ++m_FreeCollectablePoolIndex );

        CustomLog.Log( "m_FreeCollectablePoolIndex after = " + m_FreeCollectablePoolIndex );

        return retVal;
    }

    public override void ShowHighScore()
    {
        // The label shows this game's score instead of the stored high score set in PrepareGame.
        m_rHighScore.Value = m_GameInfo.Score;
        EnableHighScoreMarker( true );
    }

    private void ModifyGameTime( float inAmount )
    {
        m_GameTimeLeft += inAmount;

        // Only the top is clamped; example: with a maximum of 30, 28 plus a 5 s gain gives 30.
        // Nothing stops the value from going below zero.
        m_GameTimeLeft = Mathf.Min( m_GameTimeLeft, m_BubbleSettings.m_MaxGameTime );
    }

    public override void OnReset()
    {
        base.OnReset();
        
        m_IsPlayingIntro = true;

        m_State = eGameState.Starting;

        // The slider snaps to the current time without smoothing.
        m_TimeSliderInterpValue = m_GameTimeLeft;
        m_rTimeSlider.Value = Mathf.Max( 1.0f - ( m_TimeSliderInterpValue * m_TimeSliderPCTMultiplier ), 0.0f );

        // Input stays off until OnPlayStartGameAnimationDone turns it back on.
        m_InteractionsEnabled = false;

        EnableAmbientAudio( true );
    }

    public override bool GameStart()
    {
        if( !base.GameStart() )
        {
            return false;
        }

        m_State = eGameState.Starting;

        return true;
    }

    public override void PreGameOver()
    {
        m_InteractionsEnabled = false;

        // GameOver runs by name after the dog's game-over animation length; the Ending state stops
        // the timer logic in Update in the meantime.
        Invoke( "GameOver", m_BubblesDog.PlayGameOverAnimation() );
        
        PlayGameOverVO();

        m_State = eGameState.Ending;
    }

    public override bool GameOver()
    {
        if( !base.GameOver() )
        {
            return false;
        }

        EnableAmbientAudio( false );

        m_State = eGameState.Ended;

        return true;
    }

    public override bool PrepareGame()
    {
        // Initialize comes first so settings-derived values, such as the time multiplier, exist
        // before the base preparation and the slider update below.
        Initialize();

        if( !base.PrepareGame() )
        {
            return false;
        }

        m_BubblesDog.InitDog( this );

        // The intro ends when the dog's start animation duration has passed; GameStart then sets
        // Starting, and Update moves to Started.
        Invoke( "OnPlayStartGameAnimationDone", m_BubblesDog.PlayStartGameAnimation() );

        m_IsPlayingIntro = true;
        
        if( m_BubbleSettings.m_ShowParticles )
        {
            m_Particles.Play();
        }

        EnableAmbientAudio( true );
        
        m_rTimeSlider.Value = Mathf.Max( 1.0f - ( m_TimeSliderInterpValue * m_TimeSliderPCTMultiplier ), 0.0f );
        m_rHighScore.Value = GameInfo.HighScore;
        
        m_State = eGameState.Preparing;

        return true;
    }

    /// <summary>
    /// Invoked after the one-shot start sound ends, it swaps the motor source to the looping clip.
    /// </summary>
    private void StartMotorLoopSound()
    {
        if( m_MotorAudioSource != null )
        {
            m_MotorAudioSource.Stop();

            if( m_MotorLoopSound != null )
            {
                m_MotorAudioSource.clip = m_MotorLoopSound;
                m_MotorAudioSource.loop = true;
                m_MotorAudioSource.Play();
            }
        }
    }

    public override void CleanUpGame()
    {
        base.CleanUpGame();
        
        m_BubblesDog.CleanUp();

        m_IsInitialized = false;
    }

    public override bool CloseGame()
    {
        if( !base.CloseGame() )
        {
            return false;
        }

        // Cancels any pending GameOver, OnPlayStartGameAnimationDone or StartMotorLoopSound call
        // so none fires after closing.
        CancelInvoke();

        EnableAmbientAudio( false );
        
        m_State = eGameState.Inactive;

        return true;
    }

    /// <summary>
    /// Turns the motor sound, the looping bubble ambience and the wheel animation on or off
    /// together; a missing source, clip or wheel is skipped.
    /// </summary>
    private void EnableAmbientAudio( bool inEnable )
    {
        if( inEnable )
        {
            if( ( m_MotorAudioSource != null ) && ( m_MotorStartSound != null ) )
            {
                m_MotorAudioSource.PlayOneShot( m_MotorStartSound );

                Invoke( "StartMotorLoopSound", m_MotorStartSound.length );
            }
            
            if( ( m_BubbleAmbientAudioSource != null ) && ( m_BubbleAmbientSound != null ) )
            {
                m_BubbleAmbientAudioSource.clip = m_BubbleAmbientSound;
                m_BubbleAmbientAudioSource.loop = true;
                m_BubbleAmbientAudioSource.Play();
            }

            //Bubble Wheel Animation
            if( m_BubbleWheel != null )
            {
                if( ( m_BubbleWheel.animation != null ) && ( m_BubbleWheel.animation.clip != null ) )
                {
                    m_BubbleWheel.animation.Play( m_BubbleWheel.animation.clip.name );
                }
            }
        }
        else
        {
            if( m_MotorAudioSource != null )
            {
                m_MotorAudioSource.Stop();
                m_MotorAudioSource.clip = null;
            }

            if( m_BubbleAmbientAudioSource != null )
            {
                m_BubbleAmbientAudioSource.Stop();
                m_BubbleAmbientAudioSource.clip = null;
            }

            //Bubble Wheel Animation
            if( m_BubbleWheel != null )
            {
                if( m_BubbleWheel.animation != null )
                {
                    m_BubbleWheel.animation.Stop();
                }
            }
        }
    }

    public override void OnPlayStartGameAnimationDone()
    {
        m_BubblesDog.ResumeDefaultState();
        // Update sees m_IsPlayingIntro false on its next frame and moves Starting to Started,
        // which starts the clock.
        m_InteractionsEnabled = true;

        m_IsPlayingIntro = false;
    }
    
    public float GetLineWidth()
    {
        // Example: a width of 30 over 3 lanes gives 10; the result is 0 when settings are missing.
        return m_BubbleSettings != null ? ( m_BubbleSettings.m_GameWidth / m_BubbleSettings.m_LaneCount ) : 0.0f;
    }

    public override void DrawDebugLines()
    {
        //Draw debug lines
        Vector3 start;
        Vector3 end;

        float yAxisRotationInRadians = transform.rotation.eulerAngles.y * Mathf.Deg2Rad;

        // Rotating the x-axis about Y by the object's yaw gives (cos, 0, -sin), so the lines
        // follow the game's turned width axis.
        Vector3 localRight = new Vector3( Mathf.Cos( yAxisRotationInRadians ), 0, -Mathf.Sin( yAxisRotationInRadians ) );

        //Draw level field size
        start = transform.position + (localRight * -m_BubbleSettings.m_GameWidth * 0.5f);
        end = start + new Vector3( 0, 20.0f, 0 );

        Debug.DrawLine( start, end, Color.red );

        start = transform.position + ( localRight * m_BubbleSettings.m_GameWidth * 0.5f );
        end = start + new Vector3( 0, 20.0f, 0 );

        Debug.DrawLine( start, end, Color.red );

        //Draw lanes
        for( int i = 0; i < m_BubbleSettings.m_LaneCount; i++ )
        {
            if( i != 0 )
            {
                //Draw divider of lane
                start = transform.position + ( localRight * ( -m_BubbleSettings.m_GameWidth * 0.5f + ( ( i ) * m_LaneWidth ) ) );
                end = start + new Vector3( 0, 20.0f, 0 );

                Debug.DrawLine( start, end, Color.green );
            }

            //Draw line of area where collectables have to be in to be collected
            start = transform.position + (localRight * (-m_BubbleSettings.m_GameWidth * 0.5f + ((i + 0.5f - m_BubbleSettings.m_InLanePct * 0.5f) * m_LaneWidth)));
            end = start + new Vector3( 0, 12.0f, 0 );
            
            Debug.DrawLine( start, end, Color.blue );

            start = transform.position + ( localRight * ( -m_BubbleSettings.m_GameWidth * 0.5f + ( ( i + 0.5f + m_BubbleSettings.m_InLanePct * 0.5f ) * m_LaneWidth ) ) );
            end = start + new Vector3( 0, 12.0f, 0 );

            Debug.DrawLine( start, end, Color.blue );
        }

        if( m_CurrentLane != -1 )
        {
            // Marks the dog only while it is in a lane.
            start = m_BubblesDog.transform.position;
            end = start + new Vector3( 0.0f, 8.0f, 0.0f );

            Debug.DrawLine( start, end, Color.blue );
        }


        //Draw min and max pos where bubble explodes
        start = transform.position + ( localRight * ( -m_BubbleSettings.m_GameWidth * 0.5f ) );
        start.y += m_BubbleSettings.m_BubblePopMax;

        end = transform.position + ( localRight * m_BubbleSettings.m_GameWidth * 0.5f );
        end.y = start.y;

        Debug.DrawLine( start, end, Color.red );

        start = transform.position + ( localRight * ( -m_BubbleSettings.m_GameWidth * 0.5f ) );
        start.y += m_BubbleSettings.m_BubblePopMin;

        end = transform.position + ( localRight * m_BubbleSettings.m_GameWidth * 0.5f );
        end.y = start.y;

        Debug.DrawLine( start, end, Color.red );

        //Draw cross
        start = transform.position + ( localRight * ( -m_BubbleSettings.m_GameWidth * 0.5f ) );
        start.y += m_BubbleSettings.m_BubblePopMin;

        end = transform.position + ( localRight * m_BubbleSettings.m_GameWidth * 0.5f );
        end.y += m_BubbleSettings.m_BubblePopMax;

        Debug.DrawLine( start, end, Color.red );

        start = transform.position + ( localRight * m_BubbleSettings.m_GameWidth * 0.5f );
        start.y += m_BubbleSettings.m_BubblePopMin;

        end = transform.position + ( localRight * ( -m_BubbleSettings.m_GameWidth * 0.5f ) );
        end.y += m_BubbleSettings.m_BubblePopMax;

        Debug.DrawLine( start, end, Color.red );
    }

    //--------------------------------------------------
}

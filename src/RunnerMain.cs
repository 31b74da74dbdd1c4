using UnityEngine;

/// <summary>
/// The runner minigame: the dog runs on the rim of a world that turns about up, rows of rewards
/// and obstacles come round from m_CreationAngle, and the dog switches lanes and jumps to collect
/// and dodge them until it crashes. Awake expects m_Settings to be a RunnerSettings and the dog to
/// be a RunnerDog, and stops early otherwise.
/// </summary>
[RequireComponent(typeof(RunnerSettings))]
public class RunnerMain : DodgeAndCollectMain
{
    /// <summary>
    /// The kind of a pattern cell; the digit in the patterns file is the value, so '0' is empty,
    /// '1' a reward and '4' a jump obstacle.
    /// </summary>
    public enum eCollectableType
    {
        None = 0,
        Reward,
        HighReward,
        DodgeObstacle,
        JumpObstacle
    }

    //------------------------------

    /// <summary>
    /// The turning world; its object's position is the centre the collectables turn about. Must be
    /// set: it is not looked up.
    /// </summary>
    public RunnerWorld m_RunnerWorld;

    /// <summary>
    /// Both labels are optional; the high score label shows the stored high score until the
    /// score beats it, then the score.
    /// </summary>
    public UILabel m_ScoreLabel;
    public UILabel m_HighScoreLabel;

    /// <summary>
    /// These refs are linked to the NGUI labels in Awake; writing Value updates the widget.
    /// </summary>
    IFRef<int>              m_rScore                = new IFRef<int>( 0 );
    IFRef<int>              m_rHighScore            = new IFRef<int>( 0 );

    private RunnerDog       m_RunnerDog             = null;
    private RunnerSettings  m_RunnerSettings        = null;

    /// <summary>
    /// One flag a pool slot: set once its collectable has gone past m_PassedAngle unhit, so it can
    /// no longer be hit.
    /// </summary>
    private bool[]          m_PassedCollectables    = null;

    private bool            m_IsPlayingIntro        = true;

    private DodgeAndCollectMain.eGameState m_State = DodgeAndCollectMain.eGameState.Inactive;
    //------------------------------

    public override void Awake()
    {
        base.Awake();

        m_RunnerDog = m_Dog as RunnerDog;

        // Each check returns early, so a missing reference skips every link set after it.
        if( LucidStaticUtils.ObjectIsNull( m_RunnerDog, "m_RunnerDog" ) )
        {
            return;
        }

        m_RunnerSettings = m_Settings as RunnerSettings;

        if( LucidStaticUtils.ObjectIsNull( m_RunnerSettings, "m_RunnerSettings" ) )
        {
            return;
        }

        if( m_ScoreLabel != null )
        {
            GUILabelLink.SetLink( string.Empty, m_rScore, m_ScoreLabel, false );
        }

        if( m_HighScoreLabel != null )
        {
            GUILabelLink.SetLink( string.Empty, m_rHighScore, m_HighScoreLabel, false );
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        m_QueuedSwipe = DodgeAndCollectMain.eSwipeDirection.None;
        m_WorldUpdateEnabled = false;
        m_CollectableUpdateEnabled = false;

        // The dog starts on the ground in the centre of the starting lane.
        m_RunnerDog.SetPosition( GetLanePosition( m_CurrentLane ) );

        m_rScore.Value = 0;
    }

    public override bool CreateCollectablePool()
    {
        if( !base.CreateCollectablePool() )
        {
            return false;
        }

        // A pool left from an earlier round is emptied before it is replaced, so its collectables
        // do not stay in the scene.
        if( m_CollectablePool != null )
        {
            CustomLog.Log( "Pool already existed, replacing it (after killing collectables)!" );

            CleanUpCollectablePool();
        }

        // A container left from an earlier pool goes as well.
        if( m_PoolContainer != null )
        {
            Destroy( m_PoolContainer );
        }

        if( LucidStaticUtils.ObjectIsNull( m_RunnerSettings.m_CollectablePrefab, "m_CollectablePrefab" ) )
        {
            return false;
        }

        m_CollectablePool = new RunnerCollectable[ COLLECTABLE_POOL_MAX ];
        m_PassedCollectables = new bool[ COLLECTABLE_POOL_MAX ];
        m_FreeCollectablePoolIndex = 0;

        m_PoolContainer = new GameObject();

        m_PoolContainer.name = "Runtime Pool";

        m_PoolContainer.transform.position = transform.position;
        m_PoolContainer.transform.rotation = transform.rotation;
        m_PoolContainer.transform.parent = transform;

        for( int i = 0; i < COLLECTABLE_POOL_MAX; i++ )
        {
            m_CollectablePool[ i ] = Instantiate( m_RunnerSettings.m_CollectablePrefab, transform.position, Quaternion.identity ) as RunnerCollectable;
            m_CollectablePool[ i ].transform.parent = m_PoolContainer.transform;
        }

        CustomLog.Log( "Created " + COLLECTABLE_POOL_MAX + " runner collectables in the pool!" );

        return true;
    }

    private void Update()
    {
        if( !m_bGameRunning || m_bGamePaused || !m_IsInitialized )
        {
            return;
        }

        // The world and the rows only start once the intro animation has finished.
        if( ( m_State == eGameState.Starting ) && !m_IsPlayingIntro )
        {
            m_State = eGameState.Started;

            m_WorldUpdateEnabled = true;
            m_CollectableUpdateEnabled = true;
        }

        m_CurrentLane = LaneDogIsIn();

        if( m_State == eGameState.Started )
        {
            GameInfo.TimePlayed += Time.deltaTime;

            // Difficulty is a ratio of total play time to m_TimeToReachMaxDifficulty, fed through
            // optional curves; without a curve it grows linearly with no cap above 1.
            float timePct = GameInfo.TimePlayed / m_RunnerSettings.m_TimeToReachMaxDifficulty;

            // The speed is the world's turn in degrees per second.
            float speedPct = m_RunnerSettings.m_SpeedIncreaseCurve != null ? m_RunnerSettings.m_SpeedIncreaseCurve.Evaluate( timePct ) : timePct;

            m_Speed = m_RunnerSettings.m_StartSpeed + speedPct * m_RunnerSettings.m_SpeedIncreaseMax;

            float densityPct = m_RunnerSettings.m_SpawnDensityCurve != null ? m_RunnerSettings.m_SpawnDensityCurve.Evaluate( timePct ) : timePct;

            // Density is rows per second, so its inverse is seconds per row.
            m_SpawnInterval = 1.0f / ( m_RunnerSettings.m_StartSpawnDensity + densityPct * m_RunnerSettings.m_SpawnDensityIncreaseMax );

            // The stride keeps pace with the ground: twice the start speed runs twice as fast.
            m_RunnerDog.SetAnimationSpeed( m_Speed / m_RunnerSettings.m_StartSpeed );
        }

        if( m_WorldUpdateEnabled )
        {
            UpdateWorld();
        }

        if( m_CollectableUpdateEnabled )
        {
            UpdateCollectables();
        }
    }

    public override void UpdateWorld()
    {
        // Turns the same way and at the same rate as the collectables, so they stay on the ground.
        if( m_RunnerWorld.m_WorldObject != null )
        {
            m_RunnerWorld.m_WorldObject.transform.Rotate( Vector3.up, m_Speed * Time.deltaTime );
        }
    }

    /// <summary>
    /// Called by the dog when it is back to running after a jump or a lane switch (and at the end
    /// of the intro); a swipe that came in meanwhile is carried out now.
    /// </summary>
    public void OnReturnedToRunning()
    {
        m_CurrentLane = LaneDogIsIn();

        if( m_QueuedSwipe == DodgeAndCollectMain.eSwipeDirection.None )
        {
            return;
        }

        DodgeAndCollectMain.eSwipeDirection queuedSwipe = m_QueuedSwipe;

        m_QueuedSwipe = DodgeAndCollectMain.eSwipeDirection.None;

        ProcessSwipe( queuedSwipe );
    }

    public override void ProcessSwipe( DodgeAndCollectMain.eSwipeDirection inSwipeDirection )
    {
        base.ProcessSwipe( inSwipeDirection );

        if( m_bGamePaused || !m_InteractionsEnabled )
        {
            return;
        }

        // There is no duck, so a swipe down does nothing.
        if( ( inSwipeDirection != DodgeAndCollectMain.eSwipeDirection.Up ) &&
            ( inSwipeDirection != DodgeAndCollectMain.eSwipeDirection.Left ) &&
            ( inSwipeDirection != DodgeAndCollectMain.eSwipeDirection.Right ) )
        {
            return;
        }

        // A swipe waits while the dog is in the air or between lanes: a jump would leave it
        // between lanes, and a lane switch in the air would be lost. Only the last one is kept.
        if( m_RunnerDog.IsJumping() || m_RunnerDog.IsSwitchingLanes() )
        {
            if( m_QueueOneSwipe )
            {
                m_QueuedSwipe = inSwipeDirection;
            }

            return;
        }

        switch( inSwipeDirection )
        {
            case DodgeAndCollectMain.eSwipeDirection.Up:
                m_RunnerDog.JumpUp();
                NGUITools.PlaySound( m_RunnerSettings.m_JumpAudioClip, m_Settings.m_Volume, m_Settings.m_Pitch );
                break;
            case DodgeAndCollectMain.eSwipeDirection.Left:
                SwitchLane( DodgeAndCollectMain.eMoveDirection.Left );
                break;
            case DodgeAndCollectMain.eSwipeDirection.Right:
                SwitchLane( DodgeAndCollectMain.eMoveDirection.Right );
                break;
        }
    }

    public override void UpdateCollectables()
    {
        for( int i = 0; i < m_CollectablePool.Length; i++ )
        {
            RunnerCollectable collectable = m_CollectablePool[ i ] as RunnerCollectable;

            if( !collectable.m_IsAlive )
            {
                continue;
            }

            collectable.Move( m_Speed );

            // 0 is the dog's line; a row comes round from -m_CreationAngle and goes on past it.
            float angle = GetCollectableAngle( collectable );

            if( angle >= m_RunnerSettings.m_KillAngle )
            {
                collectable.Kill();
                m_CollectablesAliveCount--;
            }
            else if( !collectable.m_IsCollected && !m_PassedCollectables[ i ] )
            {
                if( angle >= m_RunnerSettings.m_PassedAngle )
                {
                    m_PassedCollectables[ i ] = true;
                }
                else if( ( m_State == eGameState.Started ) && ( Mathf.Abs( angle ) <= m_RunnerSettings.m_CollectableHitAngle ) && ( collectable.m_LaneIndex == m_CurrentLane ) )
                {
                    OnHitCollectable( collectable );
                }
            }
        }

        // No new rows once the dog has crashed.
        if( m_State != eGameState.Started )
        {
            return;
        }

        m_CreationTime += Time.deltaTime;

        // A loop so that long frames or short intervals spawn every row that is due, keeping the
        // leftover time.
        while( m_CreationTime > m_SpawnInterval )
        {
            CreateNextCollectables();
            m_CreationTime -= m_SpawnInterval;
        }
    }

    /// <summary>
    /// The dog meets a collectable in its lane: a reward scores, a dodge obstacle crashes, and a
    /// jump obstacle crashes unless the dog is above its clear height. A jump obstacle cleared
    /// stays live, so coming down on it while it is still within the hit angle crashes.
    /// </summary>
    private void OnHitCollectable( RunnerCollectable inCollectable )
    {
        switch( inCollectable.m_CollectableType )
        {
            case eCollectableType.Reward:
            case eCollectableType.HighReward:
                inCollectable.Collect();

                AddScore( inCollectable.m_OnCollectedScore );

                m_rScore.Value = m_GameInfo.Score;
                break;
            case eCollectableType.JumpObstacle:
                if( m_RunnerDog.transform.localPosition.y > inCollectable.GetSettings().m_JumpClearHeight )
                {
                    break;
                }

                Crash( inCollectable );
                break;
            case eCollectableType.DodgeObstacle:
                Crash( inCollectable );
                break;
        }
    }

    private void Crash( RunnerCollectable inCollectable )
    {
        // Collect marks the obstacle hit and plays its own sound and particles.
        inCollectable.Collect();

        if( m_RunnerSettings.m_CheatNoDeath )
        {
            return;
        }

        PreGameOver();
    }

    public override void CreateNextCollectables()
    {
        base.CreateNextCollectables();

        for( int i = 0; i < m_RunnerSettings.m_LaneCount; i++ )
        {
            // Lanes past the loaded pattern width are treated as empty.
            int val = ( i < m_CurrentLaneCount ) ? m_Data[ m_CurrentDataRow, i ] : 0;

            // Anything but the digits 1 to 4 is left empty.
            if( ( val <= (int)eCollectableType.None ) || ( val > (int)eCollectableType.JumpObstacle ) )
            {
                continue;
            }

            eCollectableType type = (eCollectableType)val;

            GameObject prefab = GetCollectablePrefab( type );

            if( prefab == null )
            {
                Debug.LogWarning( "No prefab for runner collectable type " + type + "!" );
                continue;
            }

            int poolIndex = GetFreeCollectableIndex();

            if( poolIndex == -1 )
            {
                Debug.LogWarning( "Runner collectable pool is full! Not creating new ones!" );
                break;
            }

            RunnerCollectable collectable = m_CollectablePool[ poolIndex ] as RunnerCollectable;

            // The type is set first, as Reset decides from it whether to rebuild the instance.
            collectable.m_CollectableType = type;

            collectable.Reset( GetCollectableStartPosition(),
                               Vector3.zero,
                               Vector3.one,
                               i,
                               m_RunnerSettings.m_CreationAngle,
                               prefab,
                               GetLanePosition( i ).x );

            m_PassedCollectables[ poolIndex ] = false;

            m_CollectablesAliveCount++;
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

    /// <summary>
    /// A random prefab from the settings' list for the type; null when the list is empty.
    /// </summary>
    private GameObject GetCollectablePrefab( eCollectableType inType )
    {
        System.Collections.Generic.List<GameObject> prefabs = null;

        switch( inType )
        {
            case eCollectableType.Reward:
                prefabs = m_RunnerSettings.m_RewardCollectables;
                break;
            case eCollectableType.HighReward:
                prefabs = m_RunnerSettings.m_HighRewardCollectables;
                break;
            case eCollectableType.DodgeObstacle:
                prefabs = m_RunnerSettings.m_DodgeObstacles;
                break;
            case eCollectableType.JumpObstacle:
                prefabs = m_RunnerSettings.m_JumpObstacles;
                break;
        }

        if( ( prefabs == null ) || ( prefabs.Count == 0 ) )
        {
            return null;
        }

        return prefabs[ Random.Range( 0, prefabs.Count ) ];
    }

    /// <summary>
    /// The next pool slot that is not alive, searching on from the last one handed out; -1 when
    /// every slot is alive.
    /// </summary>
    private int GetFreeCollectableIndex()
    {
        for( int i = 0; i < m_CollectablePool.Length; i++ )
        {
            int index = ( m_FreeCollectablePoolIndex + i ) % m_CollectablePool.Length;

            if( !m_CollectablePool[ index ].m_IsAlive )
            {
                m_FreeCollectablePoolIndex = ( index + 1 ) % m_CollectablePool.Length;

                return index;
            }
        }

        return -1;
    }

    /// <summary>
    /// The centre of a lane on the dog's line, in this object's space; for example width 30,
    /// three lanes of 10, lane 1 gives -15 + 10 + 5 = 0.
    /// </summary>
    private Vector3 GetLanePosition( int inLane )
    {
        return new Vector3( -m_Settings.m_GameWidth * 0.5f + ( inLane + 0.5f ) * m_LaneWidth, 0.0f, 0.0f );
    }

    /// <summary>
    /// Where a collectable turns about: the world's centre in the pool's space, or the pool's own
    /// origin without a world object. Each collectable prefab's local position is its offset from
    /// there to the dog's line at angle 0.
    /// </summary>
    private Vector3 GetCollectableStartPosition()
    {
        if( m_RunnerWorld.m_WorldObject != null )
        {
            return m_PoolContainer.transform.InverseTransformPoint( m_RunnerWorld.m_WorldObject.transform.position );
        }

        return Vector3.zero;
    }

    /// <summary>
    /// The collectable's turn about up in degrees, -180 to 180: it starts at -m_CreationAngle and
    /// grows as it moves, 0 being the dog's line.
    /// </summary>
    private float GetCollectableAngle( RunnerCollectable inCollectable )
    {
        return Mathf.DeltaAngle( 0.0f, inCollectable.transform.eulerAngles.y );
    }

    public override void ShowHighScore()
    {
        m_rHighScore.Value = m_GameInfo.Score;
        EnableHighScoreMarker( true );
    }

    public override void OnReset()
    {
        // A crash still waiting for its game over must not end the new round.
        CancelInvoke();

        base.OnReset();

        m_IsPlayingIntro = true;

        m_InteractionsEnabled = false;

        m_rHighScore.Value = GameInfo.HighScore;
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
        base.PreGameOver();

        m_QueuedSwipe = DodgeAndCollectMain.eSwipeDirection.None;

        m_State = eGameState.Ending;

        // The world and the rows either keep turning past the crashed dog or stop with it.
        m_WorldUpdateEnabled = m_RunnerSettings.m_MoveCollectablesOnCrash;
        m_CollectableUpdateEnabled = m_RunnerSettings.m_MoveCollectablesOnCrash;

        // GameOver is delayed by the crash animation length, and the Ending state stops any
        // further hit, so PreGameOver runs only once.
        Invoke( "GameOver", m_RunnerDog.PlayGameOverAnimation() );

        // The game over lines, after the crash delay.
        if( GetScore() <= m_MinigameSettings.m_LowScoreLimit )
        {
            m_VOGameOverLowScore.PlayRandom( m_RunnerSettings.m_DelayForCrashVO );
        }
        else
        {
            m_VOGameOverGoodScore.PlayRandom( m_RunnerSettings.m_DelayForCrashVO );
        }
    }

    public override bool GameOver()
    {
        if( !base.GameOver() )
        {
            return false;
        }

        m_State = eGameState.Ended;

        return true;
    }

    public override bool PrepareGame()
    {
        if( !base.PrepareGame() )
        {
            return false;
        }

        // Sets lane width, the pool and the first pattern, and puts the dog in its lane.
        Initialize();

        m_RunnerDog.InitDog( this );

        m_RunnerWorld.InitWorld();

        // Interactions stay off until this callback ends the intro.
        Invoke( "OnPlayStartGameAnimationDone", m_RunnerDog.PlayStartGameAnimation() );

        m_IsPlayingIntro = true;

        if( m_RunnerSettings.m_ShowParticles )
        {
            m_Particles.Play();
        }

        m_rHighScore.Value = GameInfo.HighScore;

        m_State = eGameState.Preparing;

        return true;
    }

    public override void CleanUpGame()
    {
        base.CleanUpGame();

        // The base leaves the emptied container behind, so it goes here.
        if( m_PoolContainer != null )
        {
            Destroy( m_PoolContainer );
        }

        m_RunnerDog.CleanUp();

        m_RunnerWorld.CleanUp();

        m_WorldUpdateEnabled = false;
        m_CollectableUpdateEnabled = false;
        m_QueuedSwipe = DodgeAndCollectMain.eSwipeDirection.None;

        m_IsInitialized = false;
    }

    public override bool CloseGame()
    {
        if( !base.CloseGame() )
        {
            return false;
        }

        CancelInvoke();

        m_RunnerWorld.DestroyWorld();

        m_State = eGameState.Inactive;

        return true;
    }

    public override void OnPlayStartGameAnimationDone()
    {
        // Puts the dog back on its run cycle, which also carries out any queued swipe.
        m_RunnerDog.ResumeRunning();

        m_InteractionsEnabled = true;

        m_IsPlayingIntro = false;
    }

    //--------------------------------------------------
}

/*
 * Runs a brushing chore in which the player drags a UI marker that a spawned 3D tool follows over
 * the client, earning points as the marker moves. When the chore starts it plays an optional
 * client start clip, then builds the tool and its effects. MESSAGE_OnDrag records a drag target
 * and flags for the current frame. ActiveUpdate consumes and clears those flags each frame, blends
 * sound, particles and client animation between brushing and idle, and moves the marker. Ending
 * destroys the tool and plays an end clip and a finished or unfinished voice event, and HasStarted
 * and HasEnded wait on the flags these set.
 */
using UnityEngine;
using System.Linq;
public class BrushingChoreMain : ChoreObjectMain
{
    public Object					m_ToolPrefab;
	public AnimationClip			m_ToolAnimation;
    public ParticleSystem 			m_ToolCreatedPrefab;
    public ParticleSystem 			m_ToolInUsePrefab;
    public ParticleSystem 			m_ToolDestroyedPrefab;
	public AudioClip				m_ToolCreatedSound;
	public AudioClip				m_ToolDestroyedSound;
	public AudioClip				m_BrushingSound;
    public Collider                 m_ActivationVolume;
	public AnimationClip 			m_OnStartAnimation;
	public AnimationClip 			m_OnEndAnimation;
	public AnimationClip 			m_DraggingAnimation;
	public AnimationClip			m_IdleAnimation;

	private GameObject				m_ToolUI;
	private UIRoot					m_UIRoot;
	private Vector3					m_BrushDst;
	private float					m_IdleTimer;
	private bool					m_PreDragging;
	private bool					m_Dragging;
	private GameObject				m_ToolObject;
	private float					m_BrushingTime;
	private Animation				m_AnimationCompo;
	private bool					m_bOnStartAnimFinished;
	private bool					m_bOnEndAnimFinished;
	private bool					m_bPlayingDragAnim;
	private bool					m_DragInActivationVolume;
	private AudioSource				m_BrushAudioPlayer;
	private float					m_BrushSoundBlend;
	private float					m_WaitingTimer;
	private float					m_ActiveVOTimer;
	private bool					m_bEndVOEventFinished;
	private ParticleSystem			m_BrushingInstance;
	private ParticleSystem			m_ToolDestroyedInstance;
	private ParticleSystem			m_ToolCreatedInstance;
	private float					m_LastAnimChangeTime;
	
	/// <summary>
	/// Points per UI unit the marker moves on a dragging frame; for example, a 40 unit step at
	/// 0.0025 awards 0.1.
	/// </summary>
	public float 					m_PointsRate					= 0.0025f;
	public float 					m_MinBrushingTime				= 2.0f;
	public Vector2 					m_BrushStartPosition			= new Vector2(0.5f,0.9f);	// in percentage of screen
	/// <summary>
	/// Share of the remaining gap the marker covers per second. At 20 with a 0.016 s frame it
	/// closes 32% of the gap, and when speed times deltaTime reaches 1 the step is capped at the
	/// whole gap.
	/// </summary>
	public float 					m_BrushMoveSpeed				= 20.0f;
	public float 					m_BrushOverStep					= 0.75f;	// A percentage past linear dst to allow a smooth concave transition
	public float 					m_IdleResetTime					= 2.0f;
	public float 					m_EndVODelay					= 0.5f;
	public float 					m_ToolObjectDepth				= 5.0f; 	// The distance above the pet that the tool will travel to
	public float 					m_ToolObjectScale				= 0.1f;
	public float 					m_BrushingVolume				= 1.0f;
	public float 					m_BrushingSoundBlendRate		= 0.1f;
	public float 					m_MinBrushingPitch				= 0.5f;
	public float 					m_MaxBrushingPitch				= 1.5f;
	/// <summary>
	/// Marker-to-target distance at which pitch reaches m_MaxBrushingPitch.
	/// </summary>
	public float 					m_MaxBrushingPitchMagnatude		= 1.0f;
	public float 					m_DragAnimationFadeTime			= 0.3f;
	/// <summary>
	/// A marker that is closer than this to the drag target counts as idle, even while dragging.
	/// </summary>
	public float					m_BrushDistanceThreashold		= 1.0f;
	
	/// <summary>
	/// Seconds after one drag or idle crossfade before the other may start; until then the switch
	/// is retried every frame.
	/// </summary>
	public float					m_AnimChangeMinInterval			= 1.0f;

	public float					m_VODelayMin					= 1.0f;
	public float					m_VODelayMax					= 5.0f;
	/// <summary>
	/// Seconds without a brushing frame before the waiting VO may play.
	/// </summary>
	public float					m_VOWaitingThreashold			= 3.0f;

	public string					m_BrushingVO					= "ChoreBrush";
	public string					m_WaitingVO						= "ChoreBrushWaiting";
	public string					m_FinishedVO					= "ChoreBrushFinished";
	public string					m_UnFinishedVO					= "ChoreBrushUnfinished";
	
    /// <summary>
    /// The brushing time must be strictly above the minimum, so exactly 2.0 s with the default
    /// fails. DoEndVO also reads this to pick the finished or unfinished line.
    /// </summary>
    protected override bool ChoreComplete { get { return base.ChoreComplete && m_BrushingTime > m_MinBrushingTime; } }

    public override ChoreObjectInfo.EChoreType ChoreType { get { return ChoreObjectInfo.EChoreType.Brushing; } }

    
	// Init the chore object
	public override void Start()
	{
		base.Start();
      
        // The volume stays off until OnStarted enables it, and OnClosed turns it off again.
        if (m_ActivationVolume != null) { m_ActivationVolume.enabled = false; }
	}

    #region Chore Events
    

    /// <summary>
    /// The navigator stays off until OnEndAnimFinished. When there is no client, Animation
    /// component or start clip, OnStartAnimFinished runs at once, so HasStarted never waits on a
    /// clip that cannot play.
    /// </summary>
    protected override bool StartChore()
    {
        if(!base.StartChore())      { return false; }

        Client client = ClientManager.MainClient;
        ToggleClientNavigator(false);
        m_bOnStartAnimFinished = false;
		m_bOnEndAnimFinished = false;
		m_bPlayingDragAnim = false;
		
		bool bTriggerAnimEvent = false;
		
		if(client != null)
		{
			m_AnimationCompo = client.GetComponentInChildren<Animation>();
			if(m_AnimationCompo != null && m_OnStartAnimation != null && m_AnimationCompo[m_OnStartAnimation.name] != null)
			{	
				m_AnimationCompo.CrossFade(m_OnStartAnimation.name,m_DragAnimationFadeTime);
				
				if(m_IdleAnimation != null && m_AnimationCompo[m_IdleAnimation.name] != null)
				{
					// Idle is queued behind the start clip, so the client settles into idle when
					// the start clip ends.
					m_AnimationCompo.CrossFadeQueued(m_IdleAnimation.name,m_DragAnimationFadeTime);
				}
				
				// The flag is set after the clip's own length; the crossfade time is not added.
				Invoke("OnStartAnimFinished",m_OnStartAnimation.length);
				bTriggerAnimEvent = true;
			}
		}

		if(!bTriggerAnimEvent)
		{
			OnStartAnimFinished();
		}
   
        return true;
    }
	
	private void OnStartAnimFinished()
	{
		m_bOnStartAnimFinished = true;
	}
 
    /// <summary>
    /// Starting waits for the start clip as well as the base condition.
    /// </summary>
    protected override bool HasStarted()
    {

        return base.HasStarted() && m_bOnStartAnimFinished;
    }
    

    /// <summary>
    /// The order matters here. m_UIRoot must be found before ResetTool(false) scales the start
    /// position with it, and the marker is snapped there before the tool is built and placed by
    /// UpdateTool.
    /// </summary>
    protected override void OnStarted()
    {
        base.OnStarted();

        if(m_ActivationVolume != null) { m_ActivationVolume.enabled = true; }
    
        // Find the object the chore must interact with
        if ((m_ToolUI = GUIController.ActiveGroup.FindObject("ChoreTool4Way")) == null) { Debug.LogWarning("Failed to find the ChoreTool in the active GUI group"); }
        else if (!(m_UIRoot = NGUITools.FindInParents<UIRoot>(m_ToolUI))) { Debug.LogWarning("Failed to find the UIRoot for the ChoreTool"); }
		
		
		
		// These are cleared on each start, so every run must earn the minimum brushing time anew.
		m_BrushingTime		= 0.0f;
		m_IdleTimer			= 0.0f;
		
		
		ResetTool(false);
		CreateToolObject();
		UpdateTool();
    }
	
	/// <summary>
	/// Spawns the tool under this object and takes the inspectable's ActiveObject as the host for
	/// the in-use particles and the tool clip. Particle instances are created once and reused while
	/// their fields stay set.
	/// </summary>
	private void CreateToolObject()
	{
		
		
		if( m_ToolPrefab != null )
		{
			m_ToolObject = Instantiate(m_ToolPrefab) as GameObject;
			
			if( m_ToolObject != null )
			{
				m_ToolObject.transform.parent = this.gameObject.transform;

                InspectableObjectInfo inspectable = m_ToolObject.GetComponent<InspectableObjectInfo>();
                GameObject            suggestedObject = null;
                if (inspectable != null)
                {
                    // Sets the inspectable to this chore's level and then disables the component.
                    inspectable.SetLevel(ChoreInfo.Level, false);
                    inspectable.enabled = false;

                    suggestedObject = inspectable.ActiveObject;
                }
				
				m_ToolObject.transform.localScale = new Vector3(m_ToolObjectScale,m_ToolObjectScale,m_ToolObjectScale);
				if( m_ToolCreatedPrefab != null )
				{
					if( m_ToolCreatedInstance == null )
					{
						m_ToolCreatedInstance = Instantiate(m_ToolCreatedPrefab) as ParticleSystem;

                        // Set the materials on the emiters to high render queue so they don't draw behind the tool
                        foreach (Material m in m_ToolCreatedInstance.renderer.materials) { if (m.renderQueue >= 3000) { m.renderQueue += 100; } }
					}
					m_ToolCreatedInstance.transform.parent = m_ToolObject.transform;
					m_ToolCreatedInstance.transform.localPosition	= Vector3.zero;
					m_ToolCreatedInstance.transform.localRotation	= Quaternion.identity;
					m_ToolCreatedInstance.transform.localScale		= Vector3.one;
					m_ToolCreatedInstance.Play();
				}
				
				m_BrushAudioPlayer = m_ToolObject.GetComponent<AudioSource>();
				if( m_BrushAudioPlayer == null )
				{
					m_BrushAudioPlayer = m_ToolObject.AddComponent<AudioSource>();
				}
				
				m_BrushAudioPlayer.clip 		= m_BrushingSound;
				m_BrushAudioPlayer.loop 		= true;
				// The volume starts silent. UpdateBrushing raises the blend and UpdateIdle lowers
				// it, so at a rate of 0.1 a full fade takes 10 seconds.
				m_BrushAudioPlayer.volume		= 0.0f;
				m_BrushAudioPlayer.minDistance	= 3.0f;
			
				m_BrushSoundBlend = 0.0f;
				
				if( suggestedObject != null )
				{
					if(  m_BrushingInstance == null && m_ToolInUsePrefab != null )
					{
						m_BrushingInstance = Instantiate(m_ToolInUsePrefab) as ParticleSystem;

                        // Set the materials on the emiters to high render queue so they don't draw behind the tool
                        foreach (Material m in m_BrushingInstance.renderer.materials) { if (m.renderQueue >= 3000) { m.renderQueue += 100; } }

						m_BrushingInstance.transform.parent = suggestedObject.transform;
						m_BrushingInstance.transform.localPosition = Vector3.zero;
						m_BrushingInstance.transform.localRotation = Quaternion.identity;
						m_BrushingInstance.transform.localScale = Vector3.one;
					}
					
					if(		m_ToolAnimation != null)
					{
						Animation toolAnim = suggestedObject.animation;
						if(toolAnim == null)
						{
							toolAnim = suggestedObject.AddComponent<Animation>();
						}
						// The clip is added only when no clip of that name exists, so the host
						// never gets it twice.
						if(toolAnim[m_ToolAnimation.name] == null)
						{
                            toolAnim.AddClip(m_ToolAnimation, m_ToolAnimation.name);
						}
						toolAnim.Play(m_ToolAnimation.name);
					}
				}

				
				if(m_ToolCreatedSound != null){ NGUITools.PlaySound(m_ToolCreatedSound); }
			}
		}
	}
	
	/// <summary>
	/// Places the destroy effect at the tool's transform before the tool is removed, because
	/// CopyTransform reads from it. After DestroyImmediate, m_ToolObject compares as null, so
	/// UpdateToolObject returns early.
	/// </summary>
	private void DestroyToolObject()
	{
		if(m_ToolObject)
		{
			if( m_ToolDestroyedPrefab != null )
			{
				if( m_ToolDestroyedInstance == null ){ 
					m_ToolDestroyedInstance = Instantiate(m_ToolDestroyedPrefab) as ParticleSystem;

                    // Set the materials on the emiters to high render queue so they don't draw behind the tool
                    foreach (Material m in m_ToolDestroyedInstance.renderer.materials) { if (m.renderQueue >= 3000) { m.renderQueue += 100; } }
				}
				
				LucidStaticUtils.CopyTransform(m_ToolObject.transform, m_ToolDestroyedInstance.transform, true);
				
				m_ToolDestroyedInstance.Play();
			}
			
			if(m_ToolDestroyedSound != null){ NGUITools.PlaySound(m_ToolDestroyedSound); }
			
			DestroyImmediate(m_ToolObject);
		}
	}
	
    /// <summary>
    /// The tool is removed first. One UpdateIdle call then stops the particles, lowers the sound
    /// blend by one step and tries to cross to idle. The end VO and the end clip run in parallel,
    /// and HasEnded waits on both.
    /// </summary>
    protected override bool EndChore()
    {
        if(!base.EndChore())        { return false; }
        
        DestroyToolObject();

        UpdateIdle();

		// Do the End VO
		m_bEndVOEventFinished = false;
		Invoke("DoEndVO",m_EndVODelay);
		
		Client client = ClientManager.MainClient;
		bool bTriggerAnimEvent = false;
		
		if(client != null)
		{
			m_AnimationCompo = client.GetComponentInChildren<Animation>();
			if(m_AnimationCompo != null && m_OnEndAnimation != null  && m_AnimationCompo[m_OnEndAnimation.name] != null)
			{
				m_AnimationCompo.CrossFade(m_OnEndAnimation.name,m_DragAnimationFadeTime);
				
				Invoke("OnEndAnimFinished",m_OnEndAnimation.length);
				bTriggerAnimEvent = true;
			}
		}

		if(!bTriggerAnimEvent)
		{
			OnEndAnimFinished();
		}
        
        return true;
    }
	
	/// <summary>
	/// On OK the completion callback is registered. BLOCKED retries every 0.1 s until the call
	/// stops being blocked. Any other error marks the VO finished at once, so HasEnded is not left
	/// waiting.
	/// </summary>
	private void DoEndVO()
	{
		EVOEventError error = VOEventController.PlayEvent((ChoreComplete)? m_FinishedVO : m_UnFinishedVO);
		
		switch(error)
		{
			// This assignment replaces any OnFinish handler set before it.
			case EVOEventError.OK:        VOEventController.OnFinish = OnEndVOEventEnd; break;
			case EVOEventError.BLOCKED:   Invoke("DoEndVO",0.1f); break;
			default:					  OnEndVOEventEnd(null); break;
		}
	}
	
	public bool OnEndVOEventEnd(C_VOEventData data)
	{
		m_bEndVOEventFinished = true;
		return true;
	}
	
	/// <summary>
	/// This is the only place that turns the navigator back on.
	/// </summary>
	private void OnEndAnimFinished()
	{
		m_bOnEndAnimFinished = true;
		ToggleClientNavigator(true);
	}
 
    /// <summary>
    /// Ending needs the end clip and the end VO to finish, as well as the base condition.
    /// </summary>
    protected override bool HasEnded()
    {
        return base.HasEnded() && m_bOnEndAnimFinished && m_bEndVOEventFinished;
    }
    
    protected override void OnClosed()
    {
        base.OnClosed();

        if (m_ActivationVolume != null) { m_ActivationVolume.enabled = false; }
    }
    #endregion

    #region MESSAGES
    /// <summary>
    /// Does nothing while inactive. The ray runs from the main camera through the touch to 100
    /// units. With no activation volume the flag is only ever cleared, so drags move the target but
    /// never count as brushing.
    /// </summary>
    public void MESSAGE_OnDrag(MobileInput.C_TouchExtended exTouch)
    {

        if(!IsActive)   { return; }

        if(m_ActivationVolume != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(exTouch.position);
            RaycastHit hitInfo = new RaycastHit();
            m_DragInActivationVolume = m_ActivationVolume.Raycast(ray, out hitInfo, 100.0f);
        }

        // Only a stroke over the dog (the activation volume) brushes and earns points; the tool
        // still follows the finger off it.
        m_Dragging		= m_DragInActivationVolume;
		// Converts pixels into UI units; for example, a touch at (800,600) with an adjustment of
		// 1.5 gives (1200,900). UpdateToolObject divides this back out.
		m_BrushDst 		= new Vector3(exTouch.position.x, exTouch.position.y) * ( (m_UIRoot != null) ? m_UIRoot.pixelSizeAdjustment : 1.0f);
		// Each drag message holds off the idle reset that UpdateTool performs after
		// m_IdleResetTime.
		m_IdleTimer		= 0.0f;
		// Brushing time only builds up on frames that get a drag message over the activation
		// volume. ChoreComplete requires it to go above m_MinBrushingTime.
		if (m_DragInActivationVolume)
			m_BrushingTime += Time.deltaTime;
    }
    #endregion

    /// <summary>
    /// Drag flags live for one frame. They are read for the brushing or idle choice and for
    /// drag-stop detection, then cleared before UpdateTool, so continued brushing needs a drag
    /// message every frame.
    /// </summary>
    protected override void ActiveUpdate()
    {
		{
			Vector3 toolPos = m_ToolUI.transform.localPosition;
			Vector3 brushVect = m_BrushDst - toolPos;
			
			if( m_Dragging && brushVect.magnitude > m_BrushDistanceThreashold && m_DragInActivationVolume)
			{
				m_WaitingTimer = 0.0f;
				UpdateBrushing();
			}
			else
			{
				m_WaitingTimer += Time.deltaTime;
				UpdateIdle();
			}
		}
		
		// The VO timer runs only while it is nonnegative. Once it drops below zero, the waiting
		// line plays after the idle threshold, or the brushing line plays on a brushing frame,
		// where the waiting timer is exactly 0.
		if( m_ActiveVOTimer < 0 )
		{
			if( m_WaitingTimer > m_VOWaitingThreashold)
			{
				// A result at or below BLOCKED in the enum's order sets the next delay. For
				// example, 2 s remaining plus a random 3 gives 5 s. Any other result leaves the
				// timer negative, so the line is tried again next frame.
				if( VOEventController.PlayEvent(m_WaitingVO) <= EVOEventError.BLOCKED )
				{
					m_ActiveVOTimer = VOEventController.TimeRemaining + Random.Range(m_VODelayMin, m_VODelayMax);
				}
			}
			else if( m_WaitingTimer == 0.0f )
			{
				if( VOEventController.PlayEvent(m_BrushingVO) <= EVOEventError.BLOCKED )
				{
					m_ActiveVOTimer = VOEventController.TimeRemaining + Random.Range(m_VODelayMin, m_VODelayMax);
				}
			}
		}
		else
		{
			m_ActiveVOTimer -= Time.deltaTime;
		}
		
		
		// A drag that ended this frame pushes the target past its last point.
		if( m_PreDragging && !m_Dragging )
		{
			OnDragStop();
		}
		// m_PreDragging now holds this frame's drag state for UpdateTool's points, and next frame
		// compares against it.
		m_PreDragging = m_Dragging;
		m_Dragging = false;
		m_DragInActivationVolume = false;
		
		if(m_ToolUI != null)
		{
			UpdateTool();
		}
		
        base.ActiveUpdate();
    }
	
	/// <summary>
	/// Starts the looping sound if it is stopped and raises the blend, capped at 1. Pitch follows
	/// the gap; for example, a gap of 0.5 with pitch limits 0.5 to 1.5 and a magnitude of 1 gives a
	/// pitch of 1.0.
	/// </summary>
	private void UpdateBrushing()
	{
		if(m_BrushAudioPlayer != null)
		{
			if( !m_BrushAudioPlayer.isPlaying )
			{
				m_BrushAudioPlayer.Play();
			}
			
			m_BrushSoundBlend = Mathf.Min(m_BrushSoundBlend + m_BrushingSoundBlendRate * Time.deltaTime, 1.0f);
			m_BrushAudioPlayer.volume = m_BrushingVolume * NGUITools.soundVolume * m_BrushSoundBlend;

			Vector3 toolPos = m_ToolUI.transform.localPosition;
			Vector3 brushVect = m_BrushDst - toolPos;
			m_BrushAudioPlayer.pitch = Mathf.Lerp(m_MinBrushingPitch, m_MaxBrushingPitch, Mathf.Clamp01(brushVect.magnitude / m_MaxBrushingPitchMagnatude));
		}
		
		if( m_BrushingInstance != null && !m_BrushingInstance.isPlaying )
		{
			m_BrushingInstance.Play();
		}
		
		if(	!m_bPlayingDragAnim)
		{
			if( Time.time - m_LastAnimChangeTime >= m_AnimChangeMinInterval)
			{
				if(m_AnimationCompo != null && m_DraggingAnimation != null && m_AnimationCompo[m_DraggingAnimation.name] != null)
				{	
					m_AnimationCompo.CrossFade(m_DraggingAnimation.name,m_DragAnimationFadeTime);
					m_bPlayingDragAnim = true;
					m_LastAnimChangeTime = Time.time;
				}
			}
		}
	}
	
	/// <summary>
	/// Lowers the sound blend to a floor of 0 without stopping the source, stops the in-use
	/// particles, and returns the client to idle once the interval allows.
	/// </summary>
	private void UpdateIdle()
	{
		if(m_BrushAudioPlayer != null)
		{
			m_BrushSoundBlend = Mathf.Max(m_BrushSoundBlend - m_BrushingSoundBlendRate * Time.deltaTime, 0.0f);
			m_BrushAudioPlayer.volume = m_BrushingVolume * NGUITools.soundVolume * m_BrushSoundBlend;
		}
		
		if( m_BrushingInstance != null && m_BrushingInstance.isPlaying )
		{
			m_BrushingInstance.Stop();
		}
		
		if(	m_bPlayingDragAnim)
		{
			if( Time.time - m_LastAnimChangeTime >= m_AnimChangeMinInterval)
			{
				if(m_AnimationCompo != null && m_IdleAnimation != null && m_AnimationCompo[m_IdleAnimation.name] != null)
				{	
					m_AnimationCompo.CrossFade(m_IdleAnimation.name,m_DragAnimationFadeTime);
					m_bPlayingDragAnim = false;
					m_LastAnimChangeTime = Time.time;
				}
			}
		}
	}
	
    /// <summary>
    /// Eases the marker toward the target. At 100 units away, speed 20 and dt 0.02, it steps 40
    /// units. At dt 0.06 the step would be 120 units, so it is capped at 100 and lands exactly on
    /// the target.
    /// </summary>
    private void UpdateTool()
    {
		// Update the tool
		Vector3 toolPos		= m_ToolUI.transform.localPosition;
		Vector3 brushVect	= m_BrushDst - toolPos;
		Vector3 brushStep	= brushVect * m_BrushMoveSpeed * Time.deltaTime;
        brushStep			= (brushVect.magnitude < brushStep.magnitude) ? brushVect : brushStep;
		m_ToolUI.transform.localPosition += brushStep;
		UpdateToolObject();
		
		// Increment the points (based on the tools velocity)
		if(m_PreDragging)
		{
			// Points scale with how far the tool moved this frame (brushStep already carries
			// deltaTime), so a faster stroke earns more per frame.
			float pointIncrease = brushStep.magnitude * m_PointsRate;
			AwardPoints(pointIncrease);
		}
		
		// Check for idle reset
		m_IdleTimer += Time.deltaTime;
		// The tweened reset only moves the target back to the start, and later frames glide the
		// marker there.
		if (m_IdleTimer > m_IdleResetTime)
		{
			ResetTool();
		}
    }
	
	/// <summary>
	/// Maps the UI marker back to screen pixels and uses m_ToolObjectDepth as the distance from the
	/// camera for ScreenToWorldPoint.
	/// </summary>
	private void UpdateToolObject()
	{
        if (m_ToolObject == null) { return; }

		// Get the position from the ui location
		Vector3 posUI = m_ToolUI.transform.localPosition;		// Ui position will be local to a camera therefore will be in world space units
		posUI *= 1.0f / ((m_UIRoot != null) ? m_UIRoot.pixelSizeAdjustment : 1.0f);
		posUI.z += m_ToolObjectDepth;
		
		// Convert into world space
		posUI = Camera.main.ScreenToWorldPoint(posUI);
		
		// Update the position and direction
		m_ToolObject.transform.position = posUI;
		Vector3 clientPos = ClientManager.MainClient.transform.position;
		
		Vector3 dirVect = clientPos - m_ToolObject.transform.position;
		// The tool's up axis points away from the client, so its underside faces the client.
		m_ToolObject.transform.up = dirVect * -1.0f;
	}
	
	/// <summary>
	/// Moves the target further along the remaining gap. With the marker at 0, the target at 100
	/// and 0.75, the target becomes 175.
	/// </summary>
	private void OnDragStop()
	{
		// Overshoot the brush stroke
		Vector3 toolPos		= m_ToolUI.transform.localPosition;
		Vector3 brushVect	= m_BrushDst - toolPos;
		
		m_BrushDst += brushVect * m_BrushOverStep;
	}
				
    
	/// <summary>
	/// Scales the screen fraction to pixels and then to UI units; for example, on 1024x768
	/// (0.5,0.9) becomes (512,691.2). With bTween set, only the target moves.
	/// </summary>
	private void ResetTool(bool bTween = true)
	{
        Vector3 startPos = new Vector3(m_BrushStartPosition.x, m_BrushStartPosition.y, 0.0f);
		startPos.x *= Screen.width;
		startPos.y *= Screen.height;
		startPos *= (m_UIRoot != null) ? m_UIRoot.pixelSizeAdjustment : 1.0f;

        m_BrushDst = startPos;

        if (!bTween)
        {
            m_ToolUI.transform.localPosition = startPos;
        }

	}
}

/*
 * Runs a three-stage bathing chore (Shower, then Lather, then Rinse) in which the player drags an
 * on-screen tool over the main client. StartChore undresses the client and plays the into-bath
 * clip, and HasStarted holds until that clip's timer fires. OnStarted then resets every stage and
 * selects Shower through ChangeTaskData, which swaps the tool, extras and effects for the current
 * stage. MESSAGE_OnDrag records each frame's touch and adds stage time, while ActiveUpdate
 * consumes that per-frame drag state to move the tool, pick washing or idle feedback, trigger VO
 * and advance stages. EndChore plays the closing VO and animations, and HasEnded waits for both to
 * report back.
 */
using UnityEngine;

public class BathingChoreMain : ChoreObjectMain 
{
    /// <summary>
    /// Minimum seconds between animation crossfades, enforced by both UpdateWashing and UpdateIdle
    /// against m_LastAnimChangeTime.
    /// </summary>
    public float m_AnimChangeMinInterval = 1.0f;
    /// <summary>
    /// Range of a random extra delay added to the VO controller's remaining time before
    /// ActiveUpdate may trigger another stage VO.
    /// </summary>
    public float m_VODelayMin = 1.0f;
    public float m_VODelayMax = 5.0f;
    /// <summary>
    /// Seconds of continuous idling (m_WaitingTimer) before the stage's waiting VO is allowed.
    /// </summary>
    public float m_VOWaitingThreashold = 3.0f;
    public string m_FinishedVO = "ChoreBathFinished";
    public string m_UnFinishedVO = "ChoreBathUnfinished";
    /// <summary>
    /// Copied into m_TaskChangeTime on every stage switch; it only counts down while the current
    /// stage is complete.
    /// </summary>
    public float m_TaskChangeDelay = 1.0f;

    /// <summary>
    /// Kept disabled outside the active chore (Start, OnClosed); while enabled, drags count only
    /// when the touch ray hits it within 100 units.
    /// </summary>
    public Collider m_ActivationVolume;
    public AnimationClip m_IntoBath;
    public AnimationClip m_DefaultIdle;
    public AnimationClip m_PostEnd;
    public AnimationClip m_OutOfBath;
    public AudioClip m_PostEndAudio; //played while climbing out of bath
    public float m_PostEndAudioDelay; //how long to wait after the start of post end animation before playing the sound
    /// <summary>
    /// Crossfade length; EndChore budgets it twice per closing clip when working out when the exit
    /// animation ends.
    /// </summary>
    private float m_AnimationFadeTime = 0.25f;
    
    public BathingStateData m_ShowerData = new BathingStateData(EBathingStates.Shower);
    public BathingStateData m_LatherData = new BathingStateData(EBathingStates.Lather);
    public BathingStateData m_RinseData = new BathingStateData(EBathingStates.Rinse);

    /// <summary>
    /// Constant turns the tool's particles and looping audio on when the tool is created, and off
    /// when it is destroyed with a destroyed-effect prefab set; OnUse toggles the particles per
    /// frame between washing and idling.
    /// </summary>
    public enum EToolParticleTrigger
    {
        Constant,
        OnUse,
    }

    [System.Serializable]
    public class BathingStateData
    {
        /// <summary>
        /// Type has a private setter, so it is fixed per instance; ActiveUpdate switches on it to
        /// pick the next stage.
        /// </summary>
        public BathingStateData(EBathingStates type) { Type = type; }

        public EBathingStates Type { get; private set; }
        /// <summary>
        /// Seconds of drag over the activation volume, added frame by frame in MESSAGE_OnDrag and
        /// zeroed by Reset.
        /// </summary>
        public float TotalActiveTime { get; set; }
        public float m_ActiveTime = 5.0f;
        public string m_ActiveVO = string.Empty;
        public string m_WaitingVO = string.Empty;
        public AnimationClip m_ActiveAnim;
        public AnimationClip m_WaitingAnim;
        public Object m_ToolPrefab;
        /// <summary>
        /// Fractions of the screen size; ResetTool scales them, so (0.5, 0.9) on a 1920x1080 screen
        /// with adjustment 1 gives (960, 972).
        /// </summary>
        public Vector2 m_ToolStartPosition = new Vector2(0.5f, 0.9f);
        public float m_ToolMoveSpeed = 20.0f;
        /// <summary>
        /// On drag release, OnDragStop pushes the destination further by this fraction of the
        /// tool's remaining offset.
        /// </summary>
        public float m_ToolOverStep = 0.75f;
        /// <summary>
        /// Seconds without a drag message after which UpdateTool sends the tool gliding back to its
        /// start position.
        /// </summary>
        public float m_IdleResetTime = 2.0f;
        /// <summary>
        /// A drag only counts as washing while the tool is still farther than this from its
        /// destination, so a tool resting under the finger reads as idle.
        /// </summary>
        public float m_ToolActiveDistThreashold = 1.0f;
        public string m_ToolUIAddress = "ChoreTool";
        /// <summary>
        /// Fractions of the screen; UpdateTool scales xMin/yMin and xMax/yMax and uses the scaled
        /// max values, stored in the Rect's width/height slots, as the upper clamp bounds.
        /// </summary>
        public Rect m_MovementArea = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
        public float m_ToolObjectDepth = 5.0f;
        public float m_ToolObjectScale = 0.1f;
        public EToolParticleTrigger m_ParticleTrigger;
        public ParticleSystem m_ToolCreatedPrefab;
        public ParticleSystem m_ToolDestroyedPrefab;
        public AudioClip m_ToolCreatedSound;
        public AudioClip m_ToolDestroyedSound;
        public AudioClip m_ActiveSound;
        public float m_ActiveVolume = 1.0f;
        /// <summary>
        /// Blend change per second; at 0.1 the tool sound takes ten seconds of washing to reach
        /// full volume.
        /// </summary>
        public float m_ActiveSoundBlendRate = 0.1f;
        public float m_MinActiveVolume = 0.0f;
        public float m_MinActivePitch = 0.5f;
        public float m_MaxActivePitch = 1.5f;
        /// <summary>
        /// Tool-to-destination distance at which pitch reaches m_MaxActivePitch; shorter distances
        /// map linearly between min and max pitch.
        /// </summary>
        public float m_MaxActivePitchMagnatude = 1.0f;
        /// <summary>
        /// Shown only while this stage is current (ChangeTaskData) and hidden at Start.
        /// </summary>
        public GameObject[] m_Extras;

        /// <summary>
        /// Strictly greater, so with the default 5.0 the stage completes on the first drag frame
        /// that pushes the total past five seconds.
        /// </summary>
        public bool Complete { get { return TotalActiveTime > m_ActiveTime; } }

        /// <summary>
        /// Null array and null entries are skipped, so the extras list can be left empty or sparse.
        /// </summary>
        public void ToggleExtras(bool bActivate)
        {
            if (m_Extras == null)
                return;

            foreach (GameObject obj in m_Extras)
            {
                if (obj != null)
                    obj.SetActive(bActivate);
            }
        }

        //=====================================================================
        public void Reset()
        {
            // Also hides this stage's tool UI so no stale tool shows before ChangeTaskData calls
            // CreateTool.
            TotalActiveTime = 0.0f;

            GameObject uiObject = null;
            if ((uiObject = GUIController.ActiveGroup.FindObject(m_ToolUIAddress)) != null)
                uiObject.SetActive(false);
        }
    }

    public enum EBathingStates
    {
        Shower,
        Lather,
        Rinse,
    }
    //=====================================================================

    public override ChoreObjectInfo.EChoreType ChoreType { get { return ChoreObjectInfo.EChoreType.Bathing; } }
    /// <summary>
    /// Requires the base condition and all three stages; EndChore uses it to choose the finished or
    /// unfinished VO.
    /// </summary>
    protected override bool ChoreComplete { get { return base.ChoreComplete && m_ShowerData.Complete && m_LatherData.Complete && m_RinseData.Complete; } }
    
    /// <summary>
    /// Null before OnStarted, after Rinse completes, and after OnEnded; every update path checks
    /// for that.
    /// </summary>
    private BathingStateData m_CurrentData = null;
    private float m_TaskChangeTime = 0.0f;
    /// <summary>
    /// Gate HasStarted and HasEnded; set by Invoke timers, or directly when no clip could play.
    /// </summary>
    private bool m_bStartAnimFinished = false;
    private bool m_bEndAnimFinished = false;


    private GameObject m_ToolUI = null;
    private UIRoot m_UIRoot = null;
    private GameObject m_ToolObject = null;
    private float m_IdleTimer = 0.0f;
    private ParticleSystem m_ToolDestroyedEffect = null;
    /// <summary>
    /// Prefab the cached destroyed effect came from, so the instance is reused while stages share
    /// the same prefab.
    /// </summary>
    private ParticleSystem m_ToolDestroyedEffectPrefab = null;
    private ParticleSystem m_ToolCreatedEffect = null;
    private AudioSource m_ToolAudioPlayer = null;
    /// <summary>
    /// 0..1 mix between min and active volume, raised by UpdateWashing and lowered by UpdateIdle.
    /// </summary>
    private float m_ToolSoundBlend = 0.0f;
    public Transform m_ToolLookAtTrans = null;

    /// <summary>
    /// Zeroed on every washing frame, so an exact 0 in ActiveUpdate means washing is happening now.
    /// </summary>
    private float m_WaitingTimer = 0.0f;
    /// <summary>
    /// Negative means a new VO may be requested; otherwise it counts down each update.
    /// </summary>
    private float m_ActiveVOTimer = 0.0f;

    private bool m_bEndVOEventFinished = false;

    /// <summary>
    /// Per-frame drag flags: MESSAGE_OnDrag sets them, ActiveUpdate reads them and then clears
    /// them, while m_PreDragging keeps the previous update's value for release detection.
    /// </summary>
    private bool m_DragInActivationVolume = false;
    private bool m_PreDragging = false;
    private bool m_Dragging = false;
    /// <summary>
    /// Tool destination in UI units: screen pixels multiplied by the UIRoot pixelSizeAdjustment.
    /// </summary>
    private Vector3 m_ToolDst = Vector3.zero;
    /// <summary>
    /// Tracks which clip family was last chosen, so washing and idle each crossfade once per switch
    /// rather than every frame.
    /// </summary>
    private bool m_bPlayingWashAnim = false;
    private float m_LastAnimChangeTime = 0.0f;

    public ParticleSystem m_ShakeWaterParticles;
    
    public override void Start()
    {
        // The volume and all extras start hidden so nothing of the chore shows before it begins.
        base.Start();
        if (m_ActivationVolume != null)
            m_ActivationVolume.enabled = false;

        m_ShowerData.ToggleExtras(false);
        m_LatherData.ToggleExtras(false);
        m_RinseData.ToggleExtras(false);
    }

    protected override bool StartChore()
    {
        // If the base refuses to start, no client state is touched.
        if (!base.StartChore())
            return false;

        // Navigation stays off until OnClosed re-enables it.
        ToggleClientNavigator(false);
        m_bStartAnimFinished = false;
        
        bool bIntoBathAnimStarted = false;
      
        Client client = ClientManager.MainClient;
        
        if (client != null)
            client.ToggleClothes(false);

        if (client != null)
        {
            Animation animation = client.GetComponentInChildren<Animation>();

            if(animation != null && m_IntoBath != null && animation[m_IntoBath.name] != null)
            {
                animation.Play(m_IntoBath.name);

                // m_CurrentData is null here because OnStarted has not run yet and OnEnded clears
                // it, so this queues m_DefaultIdle.
                AnimationClip waiting = GetWaitingAnim();
                if(waiting != null && animation[waiting.name] != null)
                {
                    animation.PlayQueued(waiting.name);
                }

                // Invoke is timed by clip length, so HasStarted stays false until the into-bath
                // clip has played through.
                Invoke("OnStartAnimFinished", m_IntoBath.length);
                bIntoBathAnimStarted = true;
            }
        }

        // Without a client, Animation component or matching clip, the start is marked finished at
        // once so the chore cannot stall.
        if (!bIntoBathAnimStarted)
            OnStartAnimFinished();

        return true;
    }

    private void OnStartAnimFinished()
    {
        m_bStartAnimFinished = true;
    }

    protected override bool HasStarted()
    {
        return base.HasStarted() && m_bStartAnimFinished;
    }

    protected override void OnStarted()
    {
        // Runs after HasStarted is true, so the tool appears only once the client is in the bath.
        base.OnStarted();

        if (m_ActivationVolume != null)
            m_ActivationVolume.enabled = true;

        // Reset hides every stage's tool UI first; ChangeTaskData then shows only Shower's.
        m_ShowerData.Reset();
        m_LatherData.Reset();
        m_RinseData.Reset();
        
        ChangeTaskData(m_ShowerData);
        m_IdleTimer = 0.0f;

        // Snaps the tool UI to its start with no glide, then one UpdateTool positions the 3D tool
        // to match it.
        ResetTool(false);
        UpdateTool();
    }

    //=====================================================================
    private void CreateTool()
    {
        // Nothing is created when there is no current stage or the stage has no tool prefab.
        if (m_CurrentData != null && m_CurrentData.m_ToolPrefab != null)
        {
            // m_ToolUI is assigned the lookup result even when it is null; later code treats a
            // null UI as no tool to move.
            if ((m_ToolUI = GUIController.ActiveGroup.FindObject(m_CurrentData.m_ToolUIAddress)) == null)
            {
                Debug.LogWarning("Failed to find the ChoreTool in the active GUI group");
            }
            else
            {
                m_ToolUI.SetActive(true);
                // Without a UIRoot, every later conversion uses a pixel size adjustment of 1.
                if(!(m_UIRoot = NGUITools.FindInParents<UIRoot>(m_ToolUI)))
                {
                    Debug.LogWarning("Failed to find the UIRoot for the ChoreTool");
                }
            }

            m_ToolObject = Instantiate(m_CurrentData.m_ToolPrefab) as GameObject;
            if(m_ToolObject != null)
            {
                // Parented under the chore object and scaled uniformly by m_ToolObjectScale.
                m_ToolObject.transform.parent = gameObject.transform;

                InspectableObjectInfo io = m_ToolObject.GetComponent<InspectableObjectInfo> ();
                if( io != null )
                {
                    // The spawned tool gets the chore's level but its inspectable behaviour is
                    // turned off.
                    io.SetLevel( ChoreInfo.Level, false );
					io.enabled = false;
                }

                m_ToolObject.transform.localScale = new Vector3(m_CurrentData.m_ToolObjectScale, m_CurrentData.m_ToolObjectScale, m_CurrentData.m_ToolObjectScale);

                if(m_CurrentData.m_ToolCreatedPrefab != null)
                {
                    if(m_ToolCreatedEffect != null && m_ToolCreatedEffect != m_CurrentData.m_ToolCreatedPrefab)
                    {
                        Destroy(m_ToolCreatedEffect);
                    }

                    // A new created-effect instance is made only when none is held.
                    if(m_ToolCreatedEffect == null)
                    {
                        m_ToolCreatedEffect = Instantiate(m_CurrentData.m_ToolCreatedPrefab) as ParticleSystem;

                        Material[] materials = m_ToolCreatedEffect.renderer.materials;
                        foreach(Material m in materials)
                        {
                            // Materials in queues 3000 and above (Unity's transparent range) move
                            // up 100 so they render after other transparent materials in lower
                            // queues.
                            if(m.renderQueue >= 3000)
                                m.renderQueue += 100;
                        }
                    }

                    // The effect follows the tool by being parented to it with an identity local
                    // transform.
                    m_ToolCreatedEffect.transform.parent = m_ToolObject.transform;
                    m_ToolCreatedEffect.transform.localPosition = Vector3.zero;
                    m_ToolCreatedEffect.transform.localRotation = Quaternion.identity;
                    m_ToolCreatedEffect.transform.localScale = Vector3.one;
                    m_ToolCreatedEffect.Play();
                }

                // Uses an existing AudioSource on the prefab or adds one; the stage's active sound
                // loops from minimum volume with the blend reset.
                m_ToolAudioPlayer = m_ToolObject.GetComponent<AudioSource>();
                if(m_ToolAudioPlayer == null)
                {
                    m_ToolAudioPlayer = m_ToolObject.AddComponent<AudioSource>();
                }
                
                m_ToolAudioPlayer.clip = m_CurrentData.m_ActiveSound;
                m_ToolAudioPlayer.loop = true;
                m_ToolAudioPlayer.volume = m_CurrentData.m_MinActiveVolume;
                m_ToolAudioPlayer.minDistance = 3.0f;
                m_ToolSoundBlend = 0.0f;

                if(m_CurrentData.m_ToolCreatedSound != null)
                {
                    NGUITools.PlaySound(m_CurrentData.m_ToolCreatedSound);
                }

                // Constant tools start their particles and looping sound immediately; OnUse tools
                // wait for UpdateWashing.
                if(m_CurrentData.m_ParticleTrigger == EToolParticleTrigger.Constant)
                {
                    if(m_ToolObject != null)
                        m_ToolObject.SendMessage(ParticleTrigger.ACTIVMSG);

                    if(m_ToolAudioPlayer != null)
                        m_ToolAudioPlayer.Play();
                }

                // Snaps the new tool UI to the stage's start position.
                ResetTool(false);
            }
        }
    }

    //=====================================================================
    private void DestroyToolObject()
    {
        // The UI is hidden and released even when no tool object exists.
        if (m_ToolUI != null)
            m_ToolUI.SetActive(false);
        m_ToolUI = null;

        if (m_ToolObject)
        {
            // Constant particles and audio are stopped only inside this branch, so only when the
            // stage has a destroyed-effect prefab.
            if(m_CurrentData != null && m_CurrentData.m_ToolDestroyedPrefab != null)
            {
                if (m_CurrentData.m_ParticleTrigger == EToolParticleTrigger.Constant)
                {
                    if (m_ToolObject != null)
                        m_ToolObject.SendMessage(ParticleTrigger.DEACTMSG);

                    if (m_ToolAudioPlayer != null)
                        m_ToolAudioPlayer.Stop();
                }

                // A cached effect from a different prefab is destroyed and replaced; one from the
                // same prefab is reused.
                if (m_ToolDestroyedEffect != null && m_ToolDestroyedEffectPrefab != m_CurrentData.m_ToolDestroyedPrefab)
                {
                    Destroy(m_ToolDestroyedEffect.gameObject);
                    m_ToolDestroyedEffect = null;
                }

                if (m_ToolDestroyedEffect == null)
                {
                    m_ToolDestroyedEffect = Instantiate(m_CurrentData.m_ToolDestroyedPrefab) as ParticleSystem;
                    m_ToolDestroyedEffectPrefab = m_CurrentData.m_ToolDestroyedPrefab;

                    Material[] materials = m_ToolDestroyedEffect.renderer.materials;
                    foreach(Material m in materials)
                    {
                        if(m.renderQueue >= 3000)
                            m.renderQueue += 100;
                    }
                }

                // The effect takes the tool's transform so it plays where the tool vanished.
                LucidStaticUtils.CopyTransform(m_ToolObject.transform, m_ToolDestroyedEffect.transform, true);
                m_ToolDestroyedEffect.Play();
            }

            if(m_CurrentData.m_ToolDestroyedSound != null)
            {
                NGUITools.PlaySound(m_CurrentData.m_ToolDestroyedSound);
            }

            // DestroyImmediate makes m_ToolObject test false at once, so repeated calls, as
            // ActiveUpdate makes each frame after completion, do nothing more.
            DestroyImmediate(m_ToolObject);
        }
    }

    //=====================================================================
    protected override bool EndChore()
    {
       
        // If the base refuses to end, nothing here changes.
        if(!base.EndChore())
            return false;

        DestroyToolObject();
        // Tries to crossfade the client back to the idle clip, subject to m_AnimChangeMinInterval.
        UpdateIdle();

        // OK waits for the controller's finish callback; BLOCKED makes EndChore return false; any
        // other result counts as the VO having already finished.
        switch(VOEventController.PlayEvent(ChoreComplete ? m_FinishedVO : m_UnFinishedVO, false, -1)) 
        {
            case EVOEventError.OK:
                m_bEndVOEventFinished = false;
                // The handler is assigned with =, not added.
                VOEventController.OnFinish = OnEndVOEventEnd;
                break;

            case EVOEventError.BLOCKED:
                return false;
                
            default:
                OnEndVOEventEnd(null);
                break;
        }

       
        Client client = ClientManager.MainClient;
        
        m_bEndAnimFinished = false;
        bool bOutOfBathAnimStarted = false;

        if (client != null)
        {
            Animation animation = client.GetComponentInChildren<Animation>();

            if (animation != null)
            {
                float animTime = 0;

                if(m_PostEnd != null && animation[m_PostEnd.name] != null)
                {
                    animation.CrossFade(m_PostEnd.name, m_AnimationFadeTime);
                    // Each clip adds its length plus two fade times; for a 2 s post-end and a 1.5
                    // s out-of-bath clip with 0.25 s fades, the timer is 2.5 + 2.0 = 4.5 s.
                    animTime += m_PostEnd.length + m_AnimationFadeTime * 2.0f;
                    if(m_PostEndAudio != null)
                    {
                        // Delayed from the start of the post-end crossfade by m_PostEndAudioDelay.
                        Invoke("PlayPostEndAudio", m_PostEndAudioDelay);
                    }
                    if(m_ShakeWaterParticles != null)
                    {
                        m_ShakeWaterParticles.Play();
                    }
                }
                
                if(m_OutOfBath != null && animation[m_OutOfBath.name] != null)
                {
                    // Queued, so it starts after the post-end clip; it also plays alone when no
                    // post-end clip exists.
                    animation.CrossFadeQueued(m_OutOfBath.name, m_AnimationFadeTime);
                    animTime += m_OutOfBath.length + m_AnimationFadeTime * 2.0f;
                }

                if(animTime > 0)
                {
                    Invoke("OnEndAnimFinished", animTime);
                    bOutOfBathAnimStarted = true;
                }
            }
        }

        // Without any playable clip, the end is marked finished at once so HasEnded depends only
        // on the VO.
        if (!bOutOfBathAnimStarted)
            OnEndAnimFinished();

        return true;
    }

    private void PlayPostEndAudio()
    {
        NGUITools.PlaySound(m_PostEndAudio, 1.0f, 1.0f);
    }

    public bool OnEndVOEventEnd(C_VOEventData data)
    {
        m_bEndVOEventFinished = true;
        return true;
    }

    private void OnEndAnimFinished()
    {
        m_bEndAnimFinished = true;

        // Stops the water shake started alongside the post-end clip.
        if(m_ShakeWaterParticles != null)
        {
            m_ShakeWaterParticles.Stop();
        }
    }

    protected override bool HasEnded()
    {
        // Ending waits for both the exit animation timer and the closing VO.
        return base.HasEnded() && m_bEndAnimFinished && m_bEndVOEventFinished;
    }

    protected override void OnEnded()
    {
        base.OnEnded();

        // Destroys any tool, hides the current stage's extras and leaves no stage selected.
        ChangeTaskData(null);

        Client client = ClientManager.MainClient;
        if(client != null)
        {
            client.ToggleClothes(true);
        }
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        // Mirrors StartChore and Start: the volume goes off and client navigation comes back on.
        if (m_ActivationVolume != null)
            m_ActivationVolume.enabled = false;

        ToggleClientNavigator(true);

        
    }

    //=====================================================================
    public void MESSAGE_OnDrag(MobileInput.C_TouchExtended exTouch)
    {
        //only drag when active
        if (!IsActive || m_CurrentData == null)
            return;

        // The touch ray is tested only against the activation volume, within 100 units; with no
        // volume set, every drag counts.
        if (m_ActivationVolume != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(exTouch.position);
            RaycastHit curRayHit = new RaycastHit();

            m_DragInActivationVolume = m_ActivationVolume.Raycast(ray, out curRayHit, 100.0f);
        }
        else
        {
            m_DragInActivationVolume = true;
        }

        m_Dragging = true;
        // Converted to UI units so it is comparable with the tool UI's local position.
        m_ToolDst = new Vector3(exTouch.position.x, exTouch.position.y) * (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1.0f);
        // Any drag, even off the volume, holds off the idle reset in UpdateTool.
        m_IdleTimer = 0.0f;
        // Stage progress builds up only on frames that receive a drag message over the dog (the
        // activation volume), by that frame's delta time.
        if (m_DragInActivationVolume)
            m_CurrentData.TotalActiveTime += Time.deltaTime;
    }

    //=====================================================================
    protected override void ActiveUpdate()
    {
        if (m_ToolUI != null)
        {
            Vector3 toolPos = m_ToolUI.transform.localPosition;
            Vector3 toolToDst = m_ToolDst - toolPos;

            // Washing needs a drag this frame, over the volume, with the tool still more than the
            // stage threshold from its destination.
            if (m_Dragging && m_CurrentData != null && toolToDst.magnitude > m_CurrentData.m_ToolActiveDistThreashold && m_DragInActivationVolume)
            {
                m_WaitingTimer = 0.0f;
                UpdateWashing();
            }
            else
            {
                m_WaitingTimer += Time.deltaTime;
                UpdateIdle();
            }
        }

        // The timer runs down to negative between VOs; then waiting VO wins after
        // m_VOWaitingThreashold of idling, and active VO plays only on a washing frame.
        if (m_ActiveVOTimer < 0.0f)
        {
            if(m_WaitingTimer > m_VOWaitingThreashold)
            {
                // Results up to QUEUED count as accepted; for example, 2 s remaining plus a random
                // 3 s blocks another VO for 5 s.
                if(VOEventController.PlayEvent(GetWaitingVO(), false, -1) <= EVOEventError.QUEUED)
                {
                    m_ActiveVOTimer = VOEventController.TimeRemaining + Random.Range(m_VODelayMin, m_VODelayMax);
                }
            }
            else if(m_WaitingTimer == 0.0f)
            {
                if(VOEventController.PlayEvent(GetActiveVO(), false, -1) <= EVOEventError.QUEUED)
                {
                    m_ActiveVOTimer= VOEventController.TimeRemaining + Random.Range(m_VODelayMin, m_VODelayMax);
                }
            }
        }
        else
        {
            m_ActiveVOTimer -= Time.deltaTime;
        }

        //detect drag stop
        if(m_PreDragging && !m_Dragging)
        {
            // A release is detected one update late: dragging last update and no drag message
            // since.
            OnDragStop();
        }

        // Cleared here, so drag state lasts only until the next update unless MESSAGE_OnDrag sets
        // it again.
        m_PreDragging = m_Dragging;
        m_Dragging = false;
        m_DragInActivationVolume = false;

        if (m_ToolUI != null)
        {
            UpdateTool();
        }

        // Once the stage is complete, the tool goes at once and the next stage follows after about
        // m_TaskChangeDelay seconds.
        if (m_CurrentData != null && m_CurrentData.Complete)
        {
            DestroyToolObject();

            m_TaskChangeTime -= Time.deltaTime;
            if (m_TaskChangeTime < 0.0f)
            {
                BathingStateData newTask = null;
                switch (m_CurrentData.Type)
                {
                    case EBathingStates.Shower:
                        newTask = m_LatherData;
                        break;
                    case EBathingStates.Lather:
                        newTask = m_RinseData;
                        break;
                    case EBathingStates.Rinse:
                        // Rinse leads to no stage, which leaves m_CurrentData null and stops stage
                        // updates.
                        newTask = null;
                        break;
                }

                ChangeTaskData(newTask);
            }
        }

        // Runs on every update once all three stages are complete.
        if(m_ShowerData.Complete && m_LatherData.Complete && m_RinseData.Complete)
        {
            AwardPoints(MaxAvaliablePoints);
        }
        
        base.ActiveUpdate();
    }

    //update functions===========================
    private void ChangeTaskData(BathingStateData data)
    {
        // Runs before m_CurrentData changes, so the outgoing tool uses its own stage's destroyed
        // effect and sound.
        DestroyToolObject();

        if (m_CurrentData != null)
        {
            m_CurrentData.ToggleExtras(false);
        }

        m_CurrentData = data;

        if (m_CurrentData != null)
        {
            // Only a real stage restarts the switch countdown and creates its tool.
            m_TaskChangeTime = m_TaskChangeDelay;
            m_CurrentData.ToggleExtras(true);
            CreateTool();
        }

        // Returns the client toward the new stage's waiting clip, or m_DefaultIdle when no stage
        // remains.
        UpdateIdle();
    }

    //======================================
    private void UpdateWashing()
    {
        if (m_CurrentData != null)
        {
            // OnUse tools get the activate message on every washing frame.
            if(m_CurrentData.m_ParticleTrigger == EToolParticleTrigger.OnUse && m_ToolObject != null)
                m_ToolObject.SendMessage(ParticleTrigger.ACTIVMSG);

            if(m_ToolAudioPlayer != null)
            {
                if(m_ToolAudioPlayer.isPlaying == false)
                    m_ToolAudioPlayer.Play();

                // Rises by rate times delta time, capped at 1; the final volume is also scaled by
                // NGUI's global sound volume.
                m_ToolSoundBlend = Mathf.Min(m_ToolSoundBlend + m_CurrentData.m_ActiveSoundBlendRate * Time.deltaTime, 1.0f);
                m_ToolAudioPlayer.volume = Mathf.Lerp(m_CurrentData.m_MinActiveVolume, m_CurrentData.m_ActiveVolume, m_ToolSoundBlend) * NGUITools.soundVolume;

                Vector3 toolPos = m_ToolUI.transform.localPosition;
                Vector3 toolToDst = m_ToolDst - toolPos;
                // With defaults (distance threshold 1, pitch magnitude 1), washing always has
                // distance above 1, so the clamp gives 1 and pitch sits at 1.5.
                m_ToolAudioPlayer.pitch = Mathf.Lerp(m_CurrentData.m_MinActivePitch,
                                                     m_CurrentData.m_MaxActivePitch, 
                                                     Mathf.Clamp01(toolToDst.magnitude/m_CurrentData.m_MaxActivePitchMagnatude));
            }
        }

        //update animations

        if (m_bPlayingWashAnim == false && ClientManager.MainClient != null && (Time.time - m_LastAnimChangeTime) >= m_AnimChangeMinInterval)
        {
            Animation animation = ClientManager.MainClient.GetComponentInChildren<Animation>();
            if(animation != null)
            {
                AnimationClip activeAnim = GetActiveAnim();
                if(activeAnim != null && animation[activeAnim.name] != null)
                {
                    animation.CrossFade(activeAnim.name, m_AnimationFadeTime);
                    m_LastAnimChangeTime = Time.time;
                }

                // Set even when the stage has no playable wash clip, so it is not retried each
                // frame; the interval timer moves only when a crossfade happens.
                m_bPlayingWashAnim = true;
            }
        }
    }

    private void UpdateIdle()
    {

        if (m_CurrentData != null)
        {
            if (m_CurrentData.m_ParticleTrigger == EToolParticleTrigger.OnUse && m_ToolObject != null)
                m_ToolObject.SendMessage(ParticleTrigger.DEACTMSG);

            // Audio fades down only while a tool UI exists, mirroring UpdateWashing's blend at the
            // same rate.
            if (m_ToolAudioPlayer != null && m_ToolUI != null)
            {
                m_ToolSoundBlend = Mathf.Max(m_ToolSoundBlend - m_CurrentData.m_ActiveSoundBlendRate * Time.deltaTime, 0.0f);
                m_ToolAudioPlayer.volume = Mathf.Lerp(m_CurrentData.m_MinActiveVolume, m_CurrentData.m_ActiveVolume, m_ToolSoundBlend) * NGUITools.soundVolume;

                Vector3 toolPos = m_ToolUI.transform.localPosition;
                Vector3 toolToDst = m_ToolDst - toolPos;
                m_ToolAudioPlayer.pitch = Mathf.Lerp(m_CurrentData.m_MinActivePitch,
                                                     m_CurrentData.m_MaxActivePitch,
                                                     Mathf.Clamp01(toolToDst.magnitude / m_CurrentData.m_MaxActivePitchMagnatude));
            }
        }

        //update animations

        if (m_bPlayingWashAnim == true && ClientManager.MainClient != null && (Time.time - m_LastAnimChangeTime) >= m_AnimChangeMinInterval)
        {
            Animation animation = ClientManager.MainClient.GetComponentInChildren<Animation>();
            if(animation != null)
            {
                AnimationClip waitingAnim = GetWaitingAnim();
                if(waitingAnim != null && animation[waitingAnim.name] != null)
                {
                    animation.CrossFade(waitingAnim.name, m_AnimationFadeTime);
                    m_LastAnimChangeTime = Time.time;
                }

                m_bPlayingWashAnim = false;
            }
        }
    }

    //======================================
    private void UpdateTool()
    {
        // Needs both a stage and its tool UI; without them the tool neither moves nor idle-resets.
        if (m_CurrentData == null || m_ToolUI == null)
            return;

        //move the ToolUI to its current destination
        Vector3 toolToDst = m_ToolDst - m_ToolUI.transform.localPosition;
        // Moves a fixed fraction of the remaining gap per frame (speed 20 at 0.016 s is 32%); when
        // the fraction exceeds 1 (speed 20 at 0.1 s gives 2) the move is capped to the gap.
        Vector3 motion = toolToDst * m_CurrentData.m_ToolMoveSpeed * Time.deltaTime;
        motion = toolToDst.sqrMagnitude < motion.sqrMagnitude ? toolToDst : motion;

        // Screen size in UI units, so the movement area shares the units of the tool position.
        Vector2 screenSize = new Vector2(Screen.width, Screen.height) * (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1.0f);
        Rect movementArea = new Rect(m_CurrentData.m_MovementArea.xMin * screenSize.x,
                                        m_CurrentData.m_MovementArea.yMin * screenSize.y,
                                        m_CurrentData.m_MovementArea.xMax * screenSize.x,
                                        m_CurrentData.m_MovementArea.yMax * screenSize.y);

        Vector3 newToolPos = m_ToolUI.transform.localPosition + motion;
        newToolPos.x = Mathf.Clamp(newToolPos.x, movementArea.x, movementArea.width);
        newToolPos.y = Mathf.Clamp(newToolPos.y, movementArea.y, movementArea.height);

        m_ToolUI.transform.localPosition = newToolPos;

        //update the tool object based on the UI positioning
        UpdateToolObject();

        //update idle
        m_IdleTimer += Time.deltaTime;
        // Only MESSAGE_OnDrag zeroes the timer, so the tool drifts back to its start after
        // m_IdleResetTime without drags.
        if (m_IdleTimer > m_CurrentData.m_IdleResetTime)
            ResetTool();
    }

    private void UpdateToolObject()
    {
        // Without a 3D tool there is nothing to place; the UI still moves on its own.
        if (m_ToolObject == null || m_CurrentData == null)
            return;

        Vector3 pos = m_ToolUI.transform.localPosition;
        // Undoes the UI scaling back to screen pixels; z gains the stage depth so
        // ScreenToWorldPoint places the tool that far from the camera.
        pos *= 1.0f / (m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1.0f);
        pos.z += m_CurrentData.m_ToolObjectDepth;
        pos = Camera.main.ScreenToWorldPoint(pos);
        
        m_ToolObject.transform.position = pos;

        if (m_ToolLookAtTrans != null)
        {
            Vector3 lookVec = m_ToolLookAtTrans.position - m_ToolObject.transform.position;
            // Points the tool's up axis away from the look-at target, so its underside faces that
            // target.
            m_ToolObject.transform.up = lookVec * -1.0f;
        }
    }

    //=====================================================================
    private void OnDragStop()
    {
        if (m_CurrentData == null || m_ToolUI == null)
            return;

        // Example: destination x 100, tool x 60, overstep 0.75 gives an offset of 40 and a new
        // destination of 130, so the tool coasts past the release point.
        Vector3 toolToDst = m_ToolDst - m_ToolUI.transform.localPosition;
        m_ToolDst = m_ToolDst + toolToDst * m_CurrentData.m_ToolOverStep;
    }

    //=====================================================================
    private void ResetTool(bool bTween = true)
    {
        // Does nothing without a stage; with bTween true only the destination changes and
        // UpdateTool glides the tool there.
        if (m_CurrentData == null)
            return;

        Vector3 startPos = new Vector3(m_CurrentData.m_ToolStartPosition.x, m_CurrentData.m_ToolStartPosition.y, 0.0f);
        startPos.x *= Screen.width;
        startPos.y *= Screen.height;
        startPos *= m_UIRoot != null ? m_UIRoot.pixelSizeAdjustment : 1.0f;

        m_ToolDst = startPos;

        // With bTween false the UI jumps straight to the start position.
        if (bTween == false && m_ToolUI != null)
            m_ToolUI.transform.localPosition = startPos;
    }

    //=====================================================================
    private string GetWaitingVO() { return m_CurrentData != null ? m_CurrentData.m_WaitingVO : string.Empty; }
    private string GetActiveVO() { return m_CurrentData != null ? m_CurrentData.m_ActiveVO : string.Empty; }
    /// <summary>
    /// Without a stage the waiting clip falls back to m_DefaultIdle, which StartChore and OnEnded
    /// depend on.
    /// </summary>
    private AnimationClip GetWaitingAnim() { return m_CurrentData != null ? m_CurrentData.m_WaitingAnim : m_DefaultIdle; }
    /// <summary>
    /// No stage means no wash clip, so UpdateWashing skips the crossfade.
    /// </summary>
    private AnimationClip GetActiveAnim() { return m_CurrentData != null ? m_CurrentData.m_ActiveAnim : null; }
}

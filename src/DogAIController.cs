using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// This is the main controller class for the dog's AI. 
/// It uses root motion from its current animations to move it forwards so that it matches the model's motion
/// </summary>
public class DogAIController : MonoBehaviour, IWorldTouchListener
{
    //Storage for all states 
    public DogAIStateIdle				m_DogStateIdle = null;
    /// <summary>
    /// The fields below may be left unassigned in the Inspector. InitStates skips null ones, and
    /// the comparisons against m_CurrentState then match only a null current state.
    /// </summary>
    public DogAIStateDisabled			m_DogStateDisabled = null;
    public DogAIStateSleepStart			m_DogStateSleepStart = null;
    public DogAIStateSleeping			m_DogStateSleeping = null;
    public DogAIStateSleepEnd			m_DogStateSleepEnd = null;
    public DogAIStateWalkStart			m_DogStateWalkStart = null;
    public DogAIStateWalking			m_DogStateWalking = null;
    public DogAIStateWalkEnd			m_DogStateWalkEnd = null;
    public DogAIStateWalkUpdateTarget	m_DogStateWalkUpdateTarget = null;
    public DogAIStateTurnOnSpot			m_DogStateTurnOnSpot = null;

    private GameObject m_TargetObject = null;				//The current target that the dog is walking towards
    private float m_TargetAngle;							//The angle the dog will try to face
    private Vector3 m_TargetDirection;						//The Vector3 the dog will try to face
    private float m_WalkSpeedMult;							//The speed multiplier to modify the walking animation speed by so that it matches required speed
    private bool m_HasFoundStateMachines;					//Flag to check that the state machine has been hooked up

    //Root motion stuff
    private Transform m_RootTransform = null;
    private Transform m_PreviousRootTransform = null;
    private Vector3 m_PrevRootMotionLocalPosition;
    private Quaternion m_PrevRootMotionLocalRotation;

    [System.NonSerialized]
    public float m_TargetReachedDistance = 3.0f;	//The distance the dog will walk if it is sent a request to go to a location very close to its current position
    [System.NonSerialized]
    public bool m_QuickFinishIdles = true;			//If true, when the player wants the dog to walk it straight away, the current idle animation will be quick finished
    [System.NonSerialized]
    public float m_WalkEndLongDistance = 13.3735f;
    [System.NonSerialized]
    public float m_LongEndLimitMin = 0.25f;
    [System.NonSerialized]
    public float m_LongEndLimitMax = 0.75f;

    public float				m_WalkTransitionDistance = 8.555f;		//An ideal distance to fire off the 1st half step of the walking animation
    public float				m_WalkCycleDistance = 9.637f;			//An ideal distance to go from the start of the 2nd half step to the end of the 3rd half step
    /// <summary>
    /// m_WalkCycleDistance is exactly two of these half steps (2 × 4.8185 = 9.637).
    /// </summary>
    public float				m_HalfStepDistance = 4.8185f;			//An ideal distance required for the dog to walk 1/2 a step of the walking animation
    public float				m_WalkSpeedModifier = 1.0f;				//An artist tweakable modifier (from the Inspector) to alter the speed the dog walks at
    public bool					m_UseRootMotion = true;					//Flag whether to use root motion
    public List<DogAIState>		m_DogStates = new List<DogAIState>();	//The lists of valid states for this dog
    /// <summary>
    /// IsDogInView replaces the extents of the dog's bounds with this value and keeps only their
    /// center, so the tested box is 13 × 18 × 25 units.
    /// </summary>
    public Vector3              m_VisibilityBoundsExtends = new Vector3(6.5f, 9f, 12.5f);
    public bool                 m_ListenForWorldTouches = true;

    //**Root motion stuff**
    private List<C_RootMotion> m_ActiveRootMotions = new List<C_RootMotion>(); //The list of active root motions. These should just be translation offsets though
    /// <summary>
    /// These listeners are one-shot. OnReachedTarget notifies them and clears the list.
    /// </summary>
    private List<NavigationListener> m_NextStopListeners = new List<NavigationListener>();
    /// <summary>
    /// Keeps the last non-null target. Clearing TargetObject never resets it.
    /// </summary>
    public GameObject LastRealTarget { get; set; }
    /// <summary>
    /// Holds targets picked while the dog is walking. UpdateTarget consumes them.
    /// </summary>
    private Queue<GameObject> m_TargetQueue = new Queue<GameObject>();
    public GameObject TargetObject
    {
        get
        {
            return m_TargetObject;
        }
        set
        {
            // Assigning the target at the head of the queue consumes it, so it is not walked to a
            // second time. Only the head is checked.
            if (m_TargetQueue.Count > 0 && m_TargetQueue.Peek() == value)
                m_TargetQueue.Dequeue();
            if (m_TargetObject != value)
                m_TargetObject = value;
            if(value != null)
                LastRealTarget = value;
        }
    }
    /// <summary>
    /// Same rules as the TargetObject setter.
    /// </summary>
    public void SetTargetObject(GameObject inTarget)
    {
        if (m_TargetQueue.Count > 0 && m_TargetQueue.Peek() == inTarget)
            m_TargetQueue.Dequeue();        
        if (m_TargetObject != inTarget)
            m_TargetObject = inTarget;
        if (inTarget != null)
            LastRealTarget = inTarget;
    }
    public bool HasQueuedTarget()
    {
        return m_TargetQueue.Count > 0;
    }
    public void ClearTargetQueue()
    {
        m_TargetQueue.Clear();
    }
    /// <summary>
    /// Queue.Peek throws on an empty queue, so check HasQueuedTarget first.
    /// </summary>
    public GameObject PeekQueuedTarget()
    {
        return m_TargetQueue.Peek();
    }
    public GameObject DequeTarget()
    {
        if (m_TargetQueue.Count > 0)
            return m_TargetQueue.Dequeue();
        else
            return null;
    }
    /// <summary>
    /// The current target is ignored, and so is one already waiting unless duplicates are allowed.
    /// More than one waiting target only logs a warning; it is still queued.
    /// </summary>
    public void QueueTarget(GameObject inTarget, bool inAllowDuplicates = false)
    {
        if (TargetObject == inTarget)
            return;
        if (!inAllowDuplicates && m_TargetQueue.Contains(inTarget))
            return;
        m_TargetQueue.Enqueue(inTarget);
        if (m_TargetQueue.Count > 1)
        {
            Debug.LogWarning("---DogAIController has more than 1 target in queue, meaning something may be wrong!");
        }
    }
    public bool IsEnabled
    {
        get
        {
            return m_IsEnabled;
        }
    }
    public AnimStateMachine BodyAnimSM { get; set; }
    public AnimStateMachine FaceAnimSM { get; set; }
    /// <summary>
    /// Removing first moves an existing listener to the end and keeps a single entry for it.
    /// </summary>
    public void AddNextStopListener(NavigationListener listener, bool addDuplicates = false)
    {
        if (!addDuplicates)
            m_NextStopListeners.Remove(listener);
        m_NextStopListeners.Add(listener);
    }
    /// <summary>
    /// States are linked before the animation machines are looked up, and the controller counts as
    /// enabled from here on. As a result, a later Enable(true) does nothing.
    /// </summary>
    public void InitController()
    {
        InitStates();
        FindStateMachines();
        m_IsEnabled = true;
        enabled = true;
    }

    private void Awake()
    {
        
    }
    private void InitStates()
    {
        CheckAndInitState(m_DogStateIdle);
        CheckAndInitState(m_DogStateDisabled);
        CheckAndInitState(m_DogStateSleepStart);
        CheckAndInitState(m_DogStateSleeping);
        CheckAndInitState(m_DogStateSleepEnd);
        CheckAndInitState(m_DogStateWalkStart);
        CheckAndInitState(m_DogStateWalking);
        CheckAndInitState(m_DogStateWalkEnd);
        CheckAndInitState(m_DogStateWalkUpdateTarget);
        CheckAndInitState(m_DogStateTurnOnSpot);

        // A null state makes the next GoToTarget take the first-request path, which starts walking
        // directly.
        m_CurrentState = null;
    }

    private bool CheckAndInitState(DogAIState inState)
    {
        // Unity's bool conversion also treats destroyed components as missing.
        if (inState)
        {
            inState.InitState(this);
            m_DogStates.Add(inState);
            return true;
        }
        return false;
    }


    private bool m_IsEnabled;
    private Bounds m_VisibilityBounds;
    private void OnEnable()
    {
        
    }

    private void Start()
    {
        if (m_ListenForWorldTouches)
        {
            // Camera.main must exist at Start. Only a MobileInput on that camera is listened to.
            MobileInput mi = Camera.main.gameObject.GetComponent<MobileInput>();
            if (mi != null)
                mi.AddWorldTouchListener(this);
        }
    }

    public void OnWorldTouch(MobileInput.C_TouchExtended exTouch, Collider col)
    {
        // Climbing to the root makes a touch on any child collider count as a touch on the dog.
        Transform root = col.gameObject.transform;
        while (root.parent != null)
            root = root.parent;
        if (root.gameObject == gameObject && m_CurrentState)
        {
            m_CurrentState.OnDogClicked();
        }
    }

    private void FixedUpdate()
    {
        // Retried every fixed step until both the body and face machines are found.
        if (!m_HasFoundStateMachines)
            FindStateMachines();

        if (m_CurrentState)
        {
            // States advance on the fixed timestep, not the frame time.
            m_CurrentState.UpdateState(Time.fixedDeltaTime);
        }
    }

    private void LateUpdate()
    {
        // Runs after animation has been evaluated, so the root values pushed through
        // UpdateRootMotion belong to this frame.
        if (m_UseRootMotion && m_ActiveRootMotions.Count > 0)
        {
            ApplyRootMotion();
        }
    }

    private DogAIState m_PrevState = null;
    private DogAIState m_CurrentState = null;
    private int m_SwitchCount = 0;
    /// <summary>
    /// If the current state refuses to exit, nothing changes. If the new state refuses to enter,
    /// the old state has already run OnExitState but stays current. A null new state is allowed.
    /// </summary>
    public void SwitchState(DogAIState inNewState)
    {
        int switchCount = ++m_SwitchCount;
        if (m_CurrentState != null && !m_CurrentState.OnExitState())
        {
            Debug.LogError("Couldn't exit previous state of type:" + m_CurrentState.GetType());
            return;
        }
        else if (inNewState != null && !inNewState.OnEnterState(m_CurrentState))
        {
            Debug.LogError("Couldn't enter new state of type:" + inNewState.GetType());
            return;
        }
        // A switch made by the new state's own OnEnterState (WalkUpdateTarget going straight on)
        // stands; the new state only becomes current when it made none.
        if (switchCount == m_SwitchCount)
            m_CurrentState = inNewState;
    }

    private void FindStateMachines()
    {
        // Reset first so that a partial result is retried. A missing body machine returns before
        // the face machine is checked.
        m_HasFoundStateMachines = false;
        AnimStateMachine[] animStateMachines = GetComponentsInChildren<AnimStateMachine>();
        foreach (AnimStateMachine stateMachine in animStateMachines)
        {
            //Find body machine
            if (stateMachine.m_StateMachineType == AnimStateMachine.eStateMachineType.Body)
            {
                BodyAnimSM = stateMachine;
                stateMachine.InitStateMachine(this);
            }
            //Find face machine
            else if (stateMachine.m_StateMachineType == AnimStateMachine.eStateMachineType.Face)
            {
                FaceAnimSM = stateMachine;
                stateMachine.InitStateMachine(this);
            }
        }

        if (BodyAnimSM == null)
        {
            Debug.LogWarning("Could not find body's AnimStateMachine");
            return;
        }
        if (FaceAnimSM == null)
        {
            Debug.LogWarning("Could not find face's AnimStateMachine");
            return;
        }
        m_HasFoundStateMachines = true;
    }

    public bool IsDogInView()
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

        // Center comes from the dog's own bounds; the extents are overridden on the next line.
        m_VisibilityBounds = GetComponent<DogDefinition>().GetDogBounds();
        m_VisibilityBounds.extents = m_VisibilityBoundsExtends;

        // Check if any part of the player model is inside the view frustum.
        if (GeometryUtility.TestPlanesAABB(planes, m_VisibilityBounds))
        {           
            return true;
        }
        return false;
    }

    /// <summary>
    /// Snaps to face the target and restarts the walking clip from its first frame, skipping walk
    /// start and turning. TargetObject and BodyAnimSM must be set.
    /// </summary>
    public void ForceWalkTowardsTarget()
    {
        Quaternion rotTowardsTarget = Quaternion.LookRotation(TargetObject.transform.position - transform.position, Vector3.up);
        this.transform.rotation = rotTowardsTarget;
        SwitchState(m_DogStateWalking);
        BodyAnimSM.animation[m_DogStateWalking.WalkingAnimationName].normalizedTime = 0;

    }
    public void EnableAnimationSoundEvents( bool inEnable)
    {
        BodyAnimSM.SoundEventsEnabled = inEnable;
        FaceAnimSM.SoundEventsEnabled = inEnable;
    }
    /// <summary>
    /// Ignored while disabled. inTarget must be non-null because its transform is read.
    /// </summary>
    public void GoToTarget(GameObject inTarget)
    {
         if (m_CurrentState == m_DogStateDisabled)
              return;

        // A repeat of the current target is forced again only when the dog is off-screen and not
        // already walking, ending a walk or turning. In that case it falls through to the distance
        // check below.
        if (inTarget == TargetObject) //We are already heading towards that target, ignore
        {
            if (m_CurrentState != m_DogStateWalking && m_CurrentState != m_DogStateWalkEnd && m_CurrentState != m_DogStateTurnOnSpot && !IsDogInView())
            { //Unless the dog is not in view
                ForceWalkTowardsTarget();
            }
            else
            {
                return;
            }
        }

        float dist = Vector3.Distance(transform.position, inTarget.transform.position);
        if (dist > m_TargetReachedDistance) //When a new target is selected further away than the reached distance, walk towards it
        {
            // No state has been entered since InitStates, so this is the first request: walk at
            // once and turn animation sounds on.
            if (m_CurrentState == null)
            {
                TargetObject = inTarget;
                ForceWalkTowardsTarget();
                EnableAnimationSoundEvents(true);
            }
            else if (!IsDogInView())
            {
                TargetObject = inTarget;
                ForceWalkTowardsTarget();
            }
            else if (m_CurrentState == m_DogStateIdle)
            {
                TargetObject = inTarget;
                // Idle and Sleeping only pick up the target when their clip ends. Quick finishing
                // shortens that wait.
                if (m_QuickFinishIdles)
                {
                    //The player wishes the dog to play, so try to quick finish the idle animation
                    m_CurrentState.QuickFinish(DogAIState.eQuickFinishPose.StandPose);
                }
            }
            else if (m_CurrentState == m_DogStateSleeping)
            {
                TargetObject = inTarget;
                if (m_QuickFinishIdles)
                {
                    //The player wishes the dog to play, so try to quick finish the sleeping animation
                    m_CurrentState.QuickFinish(DogAIState.eQuickFinishPose.SleepPose);
                }
            }
            else if (m_CurrentState == m_DogStateSleepStart || m_CurrentState == m_DogStateSleepEnd)
            {
                TargetObject = inTarget;
                //These will automatically transition back to the sleep or idle animation and then the new target will be handled
            }
            else if (m_CurrentState == m_DogStateWalkStart)
            {
                //Queue the target otherwise it seems like the target gets set and reset while the dog is walking
                QueueTarget(inTarget);
            }
            else if (m_CurrentState == m_DogStateWalking)
            {
                //dog is walking already, queue the target
                QueueTarget(inTarget);
            }
            else if (m_CurrentState == m_DogStateWalkEnd)
            {
                QueueTarget(inTarget);
            }
            else
            {
                //Error default
                TargetObject = inTarget;
                SwitchState(m_DogStateWalkStart);
            }
        }
        else //Necessary for when dog has not stopped walking but new target set, Need to readjust a new target when walking for blended distance
        {
            // Within m_TargetReachedDistance (3 units) the target is set without walking. Resting
            // states report arrival at once; walking states keep going with the new target.
            TargetObject = inTarget;
            if (m_CurrentState == m_DogStateIdle || m_CurrentState == m_DogStateSleepStart ||
                m_CurrentState == m_DogStateSleeping || m_CurrentState == m_DogStateSleepEnd)
            {
                //The dog is already at the target position, so notify that it is at its target
                OnReachedTarget();
            }
        }
    }

    /// <summary>
    /// Updates the dog's root motion
    /// </summary>
    private void ApplyRootMotion()
    {
        // Each motion applies only its change since the previous frame. The Prev values are then
        // advanced, so each delta is applied once.
        for (int i = 0; i < m_ActiveRootMotions.Count; i++)
        {
            C_RootMotion rootMotion = m_ActiveRootMotions[i];

            Vector3 rotationDelta = rootMotion.RootRotation.eulerAngles - rootMotion.PrevRootRotation.eulerAngles;
            transform.Rotate(rotationDelta);
            rootMotion.PrevRootRotation = rootMotion.RootRotation;

            Vector3 positionDelta = rootMotion.RootPosition - rootMotion.PrevRootPosition;

            positionDelta.x *= -1;
            positionDelta.z *= -1;

            // The delta is turned by the dog's facing captured when the motion was added or last
            // reset, not by its current facing.
            Vector3 newPos = rootMotion.StartDogRotation * positionDelta;

            transform.Translate(newPos, Space.World);

            rootMotion.PrevRootPosition = rootMotion.RootPosition;
            m_ActiveRootMotions[i] = rootMotion;

            //NOW we need to restrict the motion to the navMesh/terrain. Because we are keeping the dog on the ground by taking away its y motion, we just need to set position Y here to 0
            transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
        }
    }

    public void AddRootMotion(string inName, Vector3 inPos, Quaternion inRot)
    {
        CustomLog.LogAnim("ROOT: Adding root motion:" + inName);
        // A name that is already active is ignored, and its start values are kept.
        if (FindRootMotion(inName) == -1)
        {
            C_RootMotion newRootMotion = new C_RootMotion();
            newRootMotion.RootName = inName;
            newRootMotion.StartRootPosition = inPos;
            newRootMotion.StartRootRotation = inRot;
            newRootMotion.StartDogRotation = transform.localRotation;
            m_ActiveRootMotions.Add(newRootMotion);
        }
    }

    public void UpdateRootMotion(string inName, Vector3 inPos, Quaternion inRot)
    {
        int rootMotionIndex = FindRootMotion(inName);
        if (rootMotionIndex != -1)
        {
            C_RootMotion tempRootMotion = m_ActiveRootMotions[rootMotionIndex];
            tempRootMotion.RootPosition = inPos;
            tempRootMotion.RootRotation = inRot;
            m_ActiveRootMotions[rootMotionIndex] = tempRootMotion;
        }
    }

    /// <summary>
    /// Seeds Prev and current values from the start values, so the next frame applies no jump. It
    /// also recaptures the dog's facing for later deltas.
    /// </summary>
    public void ResetRootMotion(string inName)
    {
        int rootMotionIndex = FindRootMotion(inName);
        if (rootMotionIndex != -1)
        {
            CustomLog.LogAnim("ROOT: Resetting root motion:" + inName);
            C_RootMotion tempRootMotion = m_ActiveRootMotions[rootMotionIndex];
            tempRootMotion.PrevRootPosition = tempRootMotion.StartRootPosition;
            tempRootMotion.PrevRootRotation = tempRootMotion.StartRootRotation;
            tempRootMotion.RootPosition = tempRootMotion.StartRootPosition;
            tempRootMotion.RootRotation = tempRootMotion.StartRootRotation;
            tempRootMotion.StartDogRotation = transform.localRotation;
            m_ActiveRootMotions[rootMotionIndex] = tempRootMotion;
        }
    }

    public void RemoveRootMotion(string inName)
    {
        int rootMotionIndex = FindRootMotion(inName);
        if (rootMotionIndex != -1)
        {
            CustomLog.LogAnim("ROOT: Removing root motion:" + inName);
            m_ActiveRootMotions.RemoveAt(rootMotionIndex);
        }
    }

    public void ClearRootMotions()
    {
        m_ActiveRootMotions.Clear();
    }

    /// <summary>
    /// Returns the first match. AddRootMotion keeps names unique.
    /// </summary>
    private int FindRootMotion(string inName)
    {
        for (int i = 0; i < m_ActiveRootMotions.Count; i++)
        {
            if (m_ActiveRootMotions[i].RootName == inName)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Called by idle and sleeping states when the dog gets to destination
    /// </summary>
    public void OnReachedTarget(bool inInformNavigationListeners = true)
    {
        GameObject go = TargetObject;
        SetTargetObject(null);
        if (inInformNavigationListeners)
        {
            foreach (NavigationListener nl in m_NextStopListeners)
            {
                nl.OnNavigationStop(go);
            }
            m_NextStopListeners.Clear();
        }
    }

    /// <summary>
    /// Idle is entered through SwitchState, so the current state's OnExitState runs first.
    /// </summary>
    public void ResetToDefaultState()
    {
        SwitchState(m_DogStateIdle);
        ClearRootMotions();
        SetTargetObject(null);
        ClearTargetQueue();
    }

    /// <summary>
    /// Leaves state, target and root motions unchanged. Active root motions keep applying deltas
    /// from the new spot.
    /// </summary>
    public void Teleport(Vector3 inPosition, Quaternion inRotation, bool inSetYToZero = true)
    {
        if (inSetYToZero)
            inPosition.y = 0;
        transform.position = inPosition;
        transform.rotation = inRotation;
    }

    public void EnableAnimations(bool inEnable, bool inUseStateBlending = true)
    {
        BodyAnimSM.EnableMachine(inEnable, inUseStateBlending);
        FaceAnimSM.EnableMachine(inEnable, inUseStateBlending);
    }

    public void OnAnimStateAtEnd(AnimState inState)
    {
        if (m_CurrentState)
        {
            m_CurrentState.OnAnimStateAtEnd(inState);
        }
    }

    public bool IsWalking()
    {
        return m_CurrentState == m_DogStateWalkStart || m_CurrentState == m_DogStateWalking ||
            m_CurrentState == m_DogStateWalkEnd || m_CurrentState == m_DogStateWalkUpdateTarget;
    }

    public void Enable(bool inEnable)
    {
        // m_IsEnabled is false until InitController, so a repeated call is a no-op.
        if (m_IsEnabled == inEnable)
            return;
		
		if (inEnable)
		{
			SwitchState(m_DogStateIdle);
		}
		else
		{
        	SwitchState(m_DogStateDisabled);
        	// Without active root motions, LateUpdate stops moving the disabled dog.
        	ClearRootMotions();
		}
		
        m_IsEnabled = inEnable;
    }

    private void OnDestroy()
    {
        // Camera.main can already be gone during teardown.
        if (m_ListenForWorldTouches && Camera.main != null)
        {
            MobileInput mi = Camera.main.gameObject.GetComponent<MobileInput>();
            if (mi != null) mi.RemoveWorldTouchListener(this);
        }
    }

    /// <summary>
    /// Same one-shot listener rule as the controller's next-stop listeners: each listener is
    /// notified once, then the list is cleared.
    /// </summary>
    public class C_NavigationTarget
    {
        public GameObject Target { get; set; }
        private List<NavigationListener> m_Listeners = new List<NavigationListener>();

        public void AddListener(NavigationListener inListener, bool addDuplicates = false)
        {
            if (!addDuplicates)
                m_Listeners.Remove(inListener);
            m_Listeners.Add(inListener);
        }

        public void TargetReached()
        {
            foreach (NavigationListener nl in m_Listeners)
            {
                nl.OnNavigationStop(Target);
            }
            m_Listeners.Clear();
        }

    }

    /// <summary>
    /// Structure of one root motion
    /// </summary>
    public class C_RootMotion
    {
        public string RootName;
        public Vector3 StartRootPosition;
        public Quaternion StartRootRotation;
        public Vector3 PrevRootPosition;
        public Quaternion PrevRootRotation;
        public Vector3 RootPosition;
        public Quaternion RootRotation;
        public Quaternion StartDogRotation;
    }
}

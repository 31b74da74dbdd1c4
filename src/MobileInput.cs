/*
 * Tracks each finger from Unity's touch input, turns touches into drag, swipe and tap messages,
 * and sends them to listener GameObjects and to registered world-touch listeners. Each frame,
 * Update creates a C_TouchExtended for every touch that began (unless paused without
 * m_UpdateWhilePaused) and refreshes all tracked touches. It then runs TouchScreen for GUI hits
 * and drag or swipe messages, and runs TouchWorld only when that reports no GUI hit and no swipe.
 * Touches that ended or were cancelled still take part in that frame's dispatch and are removed
 * afterwards. Messages go out through SendMessage by name, so receivers need methods with exactly
 * those names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MobileInput : MonoBehaviour
{
    public UIRoot m_UIRoot;
    /// <summary>
    /// When true, new touches are picked up and dispatched even while GameState.Paused is set;
    /// tracked touches are refreshed either way.
    /// </summary>
    public bool m_UpdateWhilePaused;
    private CameraTargetController m_Controller;
    /// <summary>
    /// Method names used with SendMessage; a receiver must declare a method with exactly this name.
    /// </summary>
    public static string m_kSWIPE_MSG_NAME = "MESSAGE_OnSwipe";
    public static string m_kTOUCH_MSG_NAME = "MESSAGE_OnTouch";
    public static string m_kDrag_MSG_NAME = "MESSAGE_OnDrag";

    /// <summary>
    /// Compared against the magnitude of a touch's averaged per-frame movement; SwipeThreashold
    /// reads only m_AndriodSwipeThreashold.
    /// </summary>
    public float m_EditorSwipeThreashold = 2f;
    public float m_iOSSwipeThreashold = 5f;
    public float m_AndriodSwipeThreashold = 5f;

    /// <summary>
    /// GameObjects that receive drag and swipe messages; Start adds this component's own
    /// GameObject.
    /// </summary>
    public List<GameObject> m_ExtraListeners = new List<GameObject>();

    private List<C_TouchExtended> m_Touches = new List<C_TouchExtended>();
    /// <summary>
    /// Code-side listeners told about raycast hits in the world; AddWorldTouchListener skips
    /// duplicates.
    /// </summary>
    private List<IWorldTouchListener> m_WorldTouchListeners = new List<IWorldTouchListener>();
    
    /// <summary>
    /// Follows one finger by its fingerId and reads the latest Touch for it from Input.touches. It
    /// adds a short history of movement and the world and GUI objects hit when the touch began and
    /// since then.
    /// </summary>
    public class C_TouchExtended
    {
        /// <summary>
        /// Number of recent delta positions averaged for swipe detection.
        /// </summary>
        private const int m_kMaxAvrgCount = 5;

        private int m_FingerId;

        private Touch m_Touch;
        private GameObject m_BeganWorldObj;
        private GameObject m_WorldObj;
        /// <summary>
        /// True while the world object under the finger has stayed the one hit when the touch
        /// began.
        /// </summary>
        private bool m_ConstWorldObj = false;

        private GameObject m_BeganGUIObj;

        /// <summary>
        /// Set by each Update so that the touch property looks the finger up again in
        /// Input.touches.
        /// </summary>
        private bool m_bTouchDirty = true;

        private List<Vector2> m_DeltaPositions = new List<Vector2>();
        private bool m_UpdateAvrgDeltaPos = true;
        private Vector2 m_AvrgDeltaPos = Vector2.zero;

        private Vector2 m_Origin = Vector2.zero;

        public C_TouchExtended(int fingerId)
        {
            m_FingerId = fingerId;

            Init();
        }

        /// <summary>
        /// Caches the lookup until the next Update; if the finger is not found, the previously
        /// cached Touch is returned and the lookup is tried again on the next read.
        /// </summary>
        private Touch touch
        {
            get
            {
                if (m_bTouchDirty)
                {
                    foreach (Touch touch in Input.touches)
                    {
                        if (touch.fingerId == m_FingerId)
                        {
                            m_Touch = touch;
                            m_bTouchDirty = false;
                            break;
                        }
                    }
                }

                return m_Touch;
            }
        }

        private void Init()
        {
            // Holds the screen position at creation, which is where the touch started, because
            // MobileInput creates this object in the touch's Began frame.
            m_Origin = position;
        }

        /// <summary>
        /// Called once per frame by MobileInput.Update before dispatch; returns false once the
        /// touch has ended or been cancelled, so the owner can drop it.
        /// </summary>
        public bool Update()
        {
            m_bTouchDirty = true;

            // Keeps only the last five scaled deltas; the oldest is dropped when a sixth arrives.
            m_DeltaPositions.Add(deltaPosition);
            if (m_DeltaPositions.Count > m_kMaxAvrgCount)
            {
                m_DeltaPositions.RemoveAt(0);
            }

            // Makes averageDeltaPosition recompute from the new history on its next read.
            m_UpdateAvrgDeltaPos = true;

            return !(phase == TouchPhase.Ended || phase == TouchPhase.Canceled);
        }

        public void LateUpdate()
        {
        }

        public GameObject BeganWorldObj
        {
            get { return m_BeganWorldObj; }
            // Setting the began object also sets WorldObj and marks the world object as unchanged.
            set
            {
                m_BeganWorldObj = value;
                WorldObj = m_BeganWorldObj;
                m_ConstWorldObj = true;
            }
        }

        public GameObject WorldObj
        {
            get { return m_WorldObj; }
            set
            {
                m_WorldObj = value;
                // Moving onto a different object clears ConstWorldObj for the rest of the touch;
                // moving back to the began object does not set it again.
                if( m_WorldObj != m_BeganWorldObj )
                {
                    m_ConstWorldObj = false;
                }
            }
        }

        public bool ConstWorldObj { get { return m_ConstWorldObj; } }

        public GameObject BeganGUIObj
        {
            get { return m_BeganGUIObj; }
            set { m_BeganGUIObj = value; }
        }

        /// <summary>
        /// Mean of the stored deltas, cached until the next Update, e.g. deltas (4,0), (6,0) and
        /// (8,0) give (6,0); zero when none are stored.
        /// </summary>
        public Vector2 averageDeltaPosition
        {
            get
            {
                if( m_UpdateAvrgDeltaPos )
                {
                    if( m_DeltaPositions.Count > 0 )
                    {
						Vector2 total = Vector2.zero;
                        foreach (Vector2 deltaPos in m_DeltaPositions)
                        {
                            total += deltaPos;
                        }

                        m_AvrgDeltaPos = total / m_DeltaPositions.Count;
                    }
                    else
                    {
                        m_AvrgDeltaPos = Vector2.zero;
                    }

                    m_UpdateAvrgDeltaPos = false;
                }

                return m_AvrgDeltaPos;
            }
        }

        public float deltaTime { get { return touch.deltaTime; } }

        public Vector2 deltaPosition
        {
            get
            {
                // Scales the device delta to this frame's length, e.g. a delta of (10,0) over a
                // 0.02 s touch delta time in a 0.01 s frame gives (5,0); a zero delta or a zero
                // touch time is returned unscaled, which avoids dividing by zero.
                if (touch.deltaPosition == Vector2.zero || Mathf.Approximately(deltaTime, 0f))
                {
                    return touch.deltaPosition;
                }

                return touch.deltaPosition * (Time.deltaTime / deltaTime);
            }
        }

        public Vector2 origin
        {
            get
            {
                return m_Origin;
            }
        }

        public Vector2 position { get { return touch.position; } }

        public TouchPhase phase { get { return touch.phase; } }
    }

    /// <summary>
    /// Returns m_AndriodSwipeThreashold whatever the platform.
    /// </summary>
    public float SwipeThreashold
    {
        get
        {
            return m_AndriodSwipeThreashold;
        }
    }

    /// <summary>
    /// An inch is 2.54cm
    /// An iPhone3GS is 75mm x 50mm -- 3.0" x 2.0"
    /// of 480x320 -- ~ 160 pixels per inch
    /// An iPhone4 is 75mm x 50mm -- 3.0" x 2.0"
    /// of 960x640 -- ~ 320 pixels per inch
    /// Defined to be 132 because we're trying to get the same pixel distance across all devices, and the largest (iPhone4) devices has 320 PPI.
    /// </summary>
    static float m_TargetPhysicalScreenSize = 1f;

    void Awake()
    {
        if (m_TargetPhysicalScreenSize == 1.0f)
        {
            m_TargetPhysicalScreenSize = (Mathf.Sqrt(1280.0f * 1280.0f) / 132.0f);
        }
    }

    /// <summary>
    /// Initialization
    /// </summary>
    void Start()
    {
        // Lets components on this GameObject receive drag and swipe messages too.
        m_ExtraListeners.Add(gameObject);

        // May be null; the world raycasts then use all layers.
        m_Controller = GetComponent<CameraTargetController>();
    }

    /// <summary>
    /// Per Frame Update.
    /// </summary>
    void Update()
    {
        if (m_UpdateWhilePaused || !GameState.Paused)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    m_Touches.Add(new C_TouchExtended(touch.fingerId));
                }
            }
        }

        // Ended touches are collected here and removed only after dispatch, so their Ended phase
        // still reaches TouchScreen and TouchWorld.
        List<C_TouchExtended> cleanup = new List<C_TouchExtended>();
        foreach( C_TouchExtended exTouch in m_Touches )
        {
            if( !exTouch.Update() )
            {
                cleanup.Add(exTouch);
            }
        }

        if (m_UpdateWhilePaused || !GameState.Paused)
        {
            bool worldTouch;
            bool bDidSwipe;
            // worldTouch gets the GUI raycast result of the last tracked touch, and bDidSwipe
            // whether any ended touch swiped; either one skips TouchWorld for this frame.
            TouchScreen(out worldTouch, out bDidSwipe);

            if (!worldTouch && !bDidSwipe)
            {
                TouchWorld();
            }
        }

        while (cleanup.Count > 0)
        {
            C_TouchExtended exTouch = cleanup[0];
            m_Touches.Remove(exTouch);
            cleanup.RemoveAt(0);
            GC.SuppressFinalize(exTouch);
        }
    }

    /// <summary>
    /// Per Frame LateUpdate
    /// </summary>
    void LateUpdate()
    {
        foreach( C_TouchExtended exTouch in m_Touches )
        {
            exTouch.LateUpdate();
        }
    }

    /// <summary>
    /// For each tracked touch, raycasts from the UI camera against its event mask and remembers a
    /// GUI object hit on Began. For touches that did not begin on GUI, it sends drag messages and,
    /// when a touch ends, a swipe message if its averaged movement exceeds SwipeThreashold.
    /// </summary>
    private void TouchScreen(out bool bTouchedGUI, out bool bSwiped)
    {
        bSwiped = false;
        bTouchedGUI = false;

        RaycastHit hit = new RaycastHit();
        Ray ray = new Ray();
        foreach (C_TouchExtended exTouch in m_Touches)
        {
            // Only care about raycast for gui objects
            if( UICamera.currentCamera != null )
            {
                ray = UICamera.currentCamera.ScreenPointToRay(exTouch.position);
                bTouchedGUI = Physics.Raycast(ray, out hit, float.MaxValue, UICamera.currentCamera.GetComponent<UICamera>().eventReceiverMask);
            }

            switch( exTouch.phase )
            {
                case TouchPhase.Began:
                    {
                        if (bTouchedGUI)
                        {
                            // A touch that began on GUI is left out of the drag and swipe branches
                            // below for its whole life.
                            exTouch.BeganGUIObj = hit.collider.gameObject;
                        }
                        else if (exTouch.BeganGUIObj == null)
                        {
                            foreach( GameObject go in m_ExtraListeners )
                            {
                                go.SendMessage(m_kDrag_MSG_NAME, exTouch, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                    break;

                case TouchPhase.Moved:
                    {
                        if (exTouch.BeganGUIObj == null)
                        {
                            foreach (GameObject go in m_ExtraListeners)
                            {
                                go.SendMessage(m_kDrag_MSG_NAME, exTouch, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                    break;

                case TouchPhase.Ended:
                    {
                        if (exTouch.BeganGUIObj == null)
                        {
                            // E.g. an average of (4,3) has magnitude 5, which is not above the
                            // default threshold of 5, so it is no swipe.
                            bool bFingerSwiped = exTouch.averageDeltaPosition.magnitude > SwipeThreashold;
                            if (bFingerSwiped)
                            {
                                bSwiped = true;
                            }

                            foreach (GameObject go in m_ExtraListeners)
                            {
                                if (bFingerSwiped)
                                {
                                    go.SendMessage(m_kSWIPE_MSG_NAME, exTouch.averageDeltaPosition, SendMessageOptions.DontRequireReceiver);
                                }

                                // The drag message is sent after any swipe message, so listeners
                                // also see the Ended phase.
                                go.SendMessage(m_kDrag_MSG_NAME, exTouch, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Raycasts from Camera.main into the controller's touchable layers, or into all layers without
    /// a controller. Began records the hit object, Moved tracks which object is under the finger,
    /// and Ended sends the touch message to the collider only if the finger ends on the began
    /// object without ever having left it. Returns whether such a tap happened.
    /// </summary>
    private bool TouchWorld()
    {
        bool worldTouched = false;

        RaycastHit rayInfo = new RaycastHit();
        Ray ray;
        foreach (C_TouchExtended exTouch in m_Touches)
        {
            switch (exTouch.phase)
            {
                case TouchPhase.Began:
                    {
                        ray = Camera.main.ScreenPointToRay(exTouch.position);
                        if (Physics.Raycast(ray, out rayInfo, float.MaxValue, m_Controller ? m_Controller.TouchableLayers : (LayerMask)(-1)))
                        {
                            exTouch.BeganWorldObj = rayInfo.collider.gameObject;
                            exTouch.WorldObj = rayInfo.collider.gameObject;
                            InformWorldListeners(exTouch, rayInfo.collider);
                        }
                    }
                    break;

                case TouchPhase.Moved:
                    {
                        // Only touches that began on a world object are followed while moving.
                        if (exTouch.WorldObj != null)
                        {
                            ray = Camera.main.ScreenPointToRay(exTouch.position);
                            if (Physics.Raycast(ray, out rayInfo, float.MaxValue, m_Controller ? m_Controller.TouchableLayers : (LayerMask)(-1)))
                            {
                                InformWorldListeners(exTouch, rayInfo.collider);
                            }

                            // WorldObj follows the collider under the finger; a different object
                            // clears ConstWorldObj.
                            exTouch.WorldObj = (rayInfo.collider == null) ? null : rayInfo.collider.gameObject;
                        }
                    }
                    break;

                case TouchPhase.Ended:
                    {
                        if( exTouch.BeganWorldObj != null )
                        {
                            ray = Camera.main.ScreenPointToRay(exTouch.position);
                            if( Physics.Raycast(ray, out rayInfo, float.MaxValue, m_Controller ? m_Controller.TouchableLayers : (LayerMask)(-1)) )
                            {
                                exTouch.WorldObj = ( rayInfo.collider == null ) ? null : rayInfo.collider.gameObject;
                                // A tap needs the end object to match the began object and
                                // ConstWorldObj to still be true, so dragging off and back does
                                // not count.
                                if( exTouch.WorldObj == exTouch.BeganWorldObj && exTouch.ConstWorldObj )
                                {
                                    worldTouched = true;

                                    rayInfo.collider.SendMessage(m_kTOUCH_MSG_NAME, SendMessageOptions.DontRequireReceiver);
                                }

                                // Listeners hear the end hit whether or not it counted as a tap.
                                InformWorldListeners(exTouch, rayInfo.collider);
                            }
                        }
                    }
                    break;
            }
        }

        return worldTouched;
    }

    /// <summary>
    /// Passes the touch and collider to each registered listener in registration order.
    /// </summary>
    private void InformWorldListeners(C_TouchExtended exTouch, Collider col)
    {
        foreach (IWorldTouchListener listener in m_WorldTouchListeners)
        {
            listener.OnWorldTouch(exTouch, col);
        }
    }

    public void AddWorldTouchListener(IWorldTouchListener listener)
    {
        if (!m_WorldTouchListeners.Contains(listener))
        {
            m_WorldTouchListeners.Add(listener);
        }
    }

    /// <summary>
    /// Removing a listener that was never added does nothing.
    /// </summary>
    public void RemoveWorldTouchListener(IWorldTouchListener listener)
    {
        m_WorldTouchListeners.Remove(listener);
    }
}

/*
 * Runs a tug-of-war minigame with a dog: dragging across a touch circle turns the drag's sideways
 * offset into a lean value in [-1,1], and while the toy is stretched past a threshold, PullToy
 * compares that lean with a hidden correct spot that sways with the dog's head. Distance from the
 * spot splits a per-second drain between player and dog strength, and whoever reaches zero first
 * loses the round. Update handles input, lean, pull, sliders, marker tint and camera, and
 * LateUpdate poses head and toy bones after animation. Rounds run through PrepareGame, animation
 * callbacks, GameStart, RoundWon or RoundLost and StartNextRound until lost rounds reach the
 * maximum.
 */
using UnityEngine;

[RequireComponent(typeof(TugToySettings))]
public class TugToyMain : MiniGameMain
{
    /// <summary>
    /// Receives 1 - (lean + 1) / 2 each world update, so lean -1 shows as 1, centre as 0.5 and lean
    /// 1 as 0.
    /// </summary>
    public UISlider m_LeanSlider;
    /// <summary>
    /// Shows 1 - remaining / starting strength, so it fills from 0 towards 1 as the dog's strength
    /// drains during pulls.
    /// </summary>
    public UISlider m_DogStrengthSlider;
    public UISlider m_PlayerStrengthSlider;

    public UILabel m_RoundsWonLabel;
    public UILabel m_RoundsLostLabel;
    /// <summary>
    /// Tinted each frame towards the player, warm or dog colour depending on pull and lean, and
    /// faded back to white when not pulling.
    /// </summary>
    public UISprite m_PullMarkerSprite;

    public UILabel m_BestRoundLabel;
    
    public bool m_DrawDebugLines = true;

    public bool m_KeyboardEnabled;
    
    /// <summary>
    /// Passed to GUIController.SwitchToGroup when a round is won.
    /// </summary>
    public string m_RoundWonGUIGroup = "GameRoundWonTugToy";
    public string m_RoundLostGUIGroup = "GameRoundLostTugToy";

    /// <summary>
    /// Used when the dog pull value is below 0.01, which happens when the lean sits near the
    /// correct spot.
    /// </summary>
    public Color m_PlayerWinningColor = Color.green;
    /// <summary>
    /// Used when the dog pull is at least 0.01 but the lean is still inside the warm zone, whose
    /// half-width is m_WarmAreaMultiplier times half the correct area.
    /// </summary>
    public Color m_WarmColor = Color.yellow;
    public Color m_DogWinningColor = Color.red;
    /// <summary>
    /// Widens the correct area into the warm zone for tint and audio, e.g. area 0.4 and multiplier
    /// 1.5 give a warm test of |spot - lean| &lt; 0.3.
    /// </summary>
    public float m_WarmAreaMultiplier = 1.5f;
    /// <summary>
    /// Lerp rate per second used to fade the marker back to white while not pulling.
    /// </summary>
    public float m_PullMarkerDefaultInterpSpeed = 7.0f;
    
    public bool m_CameraMovementEnabled = true;
    /// <summary>
    /// Scaled by the dog pull value and rotated by the camera rotation before being added to the
    /// rest position, so a pull of 0.5 moves the camera by half this offset and a negative pull
    /// moves it the opposite way.
    /// </summary>
    public Vector3 m_CameraPullOffset;

    public bool m_CameraShakeEnabled = true;
    /// <summary>
    /// Shake strengths set for the green, warm and dog-winning cases, each written every frame
    /// while pulling.
    /// </summary>
    public float m_CameraShakeGreenStrength = 0.020f;
    public float m_CameraShakeYellowStrength = 0.05f;
    public float m_CameraShakeRedStrength = 0.10f;

    /// <summary>
    /// When set, input rays are cast from the camera's rest pose, so shake and pull offset do not
    /// move the point under the finger.
    /// </summary>
    public bool m_IgnoreCameraPullInInput = true;

    public GameObject m_DebugHitSphere;
    /// <summary>
    /// Horizontal distance from this marker to the drag point decides whether the toy counts as
    /// pulled.
    /// </summary>
    public GameObject m_DogHeadCenterMarker;
    /// <summary>
    /// Limit markers and touch area are toggled together by Show3DUI.
    /// </summary>
    public GameObject m_LimitMarkers;
    public GameObject m_TouchArea;

    /// <summary>
    /// Target the head settles on when not dragging; when null the head looks at the world origin
    /// instead.
    /// </summary>
    public GameObject m_IdleLookAt;
    public Vector3 m_LookAtOffset;
	public float m_LookAtSpeed = 10;
	/// <summary>
	/// Sideways drag distance is divided by this to get lean, so 3.75 units gives 0.5 and anything
	/// past 7.5 clamps to 1.
	/// </summary>
	public float m_MaxDragDistanceForAnimation = 7.5f;
    /// <summary>
    /// Pulling starts only when the drag point is horizontally farther than this from the head
    /// marker.
    /// </summary>
    public float m_PullToyLengthThreshold = 7.2f;
    /// <summary>
    /// The head sway is sin(time * speed + PI * offset) * strength, which also shifts the correct
    /// spot.
    /// </summary>
    public float m_HeadSwayStrength = 0.1f;
    public float m_HeadSwaySpeed = 1.5f;
    public float m_HeadSwaySinOffset = 1.5f;
	/// <summary>
	/// Seconds spent blending the head's look target from a point ahead of the head to the idle
	/// target after each round start.
	/// </summary>
	public float m_HeadLookAtInitDuration = 2;

    /// <summary>
    /// Set in GameStart; Update and LateUpdate do nothing until it is true.
    /// </summary>
    private bool m_IsSuccessfullyInitialized = false;
    private TugToyDogNew m_Dog;
    /// <summary>
    /// Gates the lean, pull, slider, tint and camera updates; cleared by PreGameOver.
    /// </summary>
    private bool m_WorldUpdateEnabled = false;
    private TugToySettings m_TugToySettings;
    private float m_GameTimePlayed;
    /// <summary>
    /// True only after the start animation callback or StartNextRound; cleared at round end and
    /// cleanup so input and head posing wait for the dog.
    /// </summary>
    private bool m_DogIsReady;
    private float m_TiltValue = 0;
    /// <summary>
    /// Signed sideways drag position in [-1,1]; positive is towards this object's right.
    /// </summary>
    private float m_LeanValue = 0;
    private TugToyRound m_CurrentRound;
    /// <summary>
    /// Full width of the correct area in lean units; the clamp on the correct spot keeps the whole
    /// area inside [-1,1].
    /// </summary>
    private float m_CurrentCorrectAreaSize;
    /// <summary>
    /// Strength values start from the round's settings and drain by up to one unit per second of
    /// pulling, so they act as seconds of fully unfavourable pulling.
    /// </summary>
    private float m_PlayerStrength;
    private float m_DogStrength;
    /// <summary>
    /// Current correct spot, recomputed every LateUpdate as the original spot plus the sway offset.
    /// </summary>
    private float m_CorrectSpot;
    /// <summary>
    /// Random spot chosen once per round in GameStart, around which the sway moves.
    /// </summary>
    private float m_OriginalCorrectSpot;
    /// <summary>
    /// Camera rest pose, captured when the start animation finishes and used for input rays, pull
    /// offset and the between-rounds return.
    /// </summary>
    private Vector3 m_CameraNormalPosition;
    private Vector3 m_CameraNormalRotation;
    /// <summary>
    /// Remembers that the camera's Sway component was switched off here, so CloseGame turns it back
    /// on.
    /// </summary>
    private bool m_MainCameraHadSway;
    /// <summary>
    /// Value holders linked to the UI sliders in Awake; writing Value is how the sliders are
    /// driven.
    /// </summary>
    private IFRef<float> m_rLeanSlider = new IFRef<float>(0);
    private IFRef<float> m_rDogStrengthSlider = new IFRef<float>(0);
    private IFRef<float> m_rPlayerStrengthSlider = new IFRef<float>(0);

    /// <summary>
    /// Linked to the best-round label; holds the larger of the current round and the stored best.
    /// </summary>
    private IFRef<int> m_rBestRound = new IFRef<int>(0);

    private Vector3 m_DragStartPosition;
    private float m_DragStartLeanValue;
    private float m_PullStrength;
    /// <summary>
    /// Smoothed pull in about [-1,1]: negative when the lean is near the correct spot, positive
    /// when far, relaxing to 0 when not pulling.
    /// </summary>
    private float m_DogPullValue;
    /// <summary>
    /// Compared with m_MaxLostRounds in RoundLost; reaching it ends the game.
    /// </summary>
    private int m_LostRoundsCount;
    private Material m_LineMaterial;
    /// <summary>
    /// Starts when the mouse ray hits the bone layer and lasts while it keeps hitting the circle
    /// layer.
    /// </summary>
    private bool m_IsDragging;
    private int m_CircleLayerMask;
    private int m_BoneLayerMask;

    private GameObject m_ToyInstance;
    private Transform m_ToyRoot;
    private Transform m_ToyEnd;
    /// <summary>
    /// Root-to-end distance measured right after instancing; the toy is never shorter than this.
    /// </summary>
    private float m_ToyNormalLength;
    private float m_CurrentToyLength;
    /// <summary>
    /// UpdateToy clamps the stretched length to this maximum.
    /// </summary>
    public float m_ToyMaxLength = 8.0f;
    /// <summary>
    /// Last point on the circle layer under the pointer; stays at its old value once dragging
    /// stops.
    /// </summary>
    private Vector3 m_CurrentHitLocation;

    /// <summary>
    /// Smoothed look target carried between frames so the head turns gradually.
    /// </summary>
    private Vector3 m_HeadLookAtLocation;
    
    private Vector3 m_HeadLookAtInitLocation;
    /// <summary>
    /// A value of -1 means the initial look blend has not started; round end sets it back to -1 so
    /// each round replays the blend.
    /// </summary>
    private float m_HeadLookAtInitTime = -1;
	
	/// <summary>
	/// Wraps back by one cycle, 2 * PI / speed, so the sine argument stays small.
	/// </summary>
	private float m_HeadSwayTime;
	private float m_CurrentHeadSwaySpeed;
    private float m_HeadSwayCycleTime;
    
    /// <summary>
    /// True while dragging with the toy stretched past m_PullToyLengthThreshold; drives strength
    /// drain and stretch and area audio.
    /// </summary>
    private bool m_IsPulling;

    /// <summary>
    /// Each flag is set when its clip starts and cleared by an Invoke timed to the clip length, so
    /// only one clip of each kind plays at a time.
    /// </summary>
    private bool m_PlayingDogAudio;
    private bool m_PlayingStretchAudio;
    private bool m_PlayingGreenAreaAudio;
    private bool m_PlayingYellowAreaAudio;
    private bool m_PlayingRedAreaAudio;

    /// <summary>
    /// Sway part of the correct spot, kept for the debug readout.
    /// </summary>
    private float m_CorrectSpotOffset = 0;
    private CameraShake m_CameraShake;

    /// <summary>
    /// While true, Update eases the camera back to its rest position, even when the game is not
    /// running.
    /// </summary>
    private bool m_BetweenRounds;

    public override void Awake()
    {
        base.Awake();

        m_Dog = GetComponentInChildren<TugToyDogNew>();

        // Each required reference is checked in turn and Awake stops at the first missing one,
        // leaving every later link and the sway cycle unset.
        if (LucidStaticUtils.ObjectIsNull(m_Dog, "m_Dog"))
            return;

        m_TugToySettings = GetComponent<TugToySettings>();
        if (LucidStaticUtils.ObjectIsNull(m_TugToySettings, "m_TugToySettings"))
            return;

        m_CameraShake = GetComponent<CameraShake>();
        if(m_CameraShake)
        {
            // A camera that never moves with the pull is marked stationary for the shake
            // component.
            m_CameraShake.m_IsStationaryCamera = !m_CameraMovementEnabled;
        }

        // Layer 12 holds the circle that tracks the drag and layer 13 the bone that must be hit to
        // start one.
        m_CircleLayerMask = 1 << 12;
        m_BoneLayerMask = 1 << 13;
        
        if (LucidStaticUtils.ObjectIsNull(m_LeanSlider, "m_LeanSlider"))
            return;
        GUISliderLink.SetLink(m_rLeanSlider, m_LeanSlider);

        if (LucidStaticUtils.ObjectIsNull(m_DogStrengthSlider, "m_DogStrengthSlider"))
            return;
        GUISliderLink.SetLink(m_rDogStrengthSlider, m_DogStrengthSlider);

        if (LucidStaticUtils.ObjectIsNull(m_PlayerStrengthSlider, "m_PlayerStrengthSlider"))
            return;
        GUISliderLink.SetLink(m_rPlayerStrengthSlider, m_PlayerStrengthSlider);

        if (LucidStaticUtils.ObjectIsNull(m_RoundsWonLabel, "m_RoundsWonLabel"))
            return;

        if (LucidStaticUtils.ObjectIsNull(m_RoundsLostLabel, "m_RoundsLostLabel"))
            return;
        
        if (LucidStaticUtils.ObjectIsNull(m_BestRoundLabel, "m_BestRoundLabel"))
            return;
        GUILabelLink.SetLink(string.Empty,m_rBestRound, m_BestRoundLabel);

        m_CurrentHeadSwaySpeed = m_HeadSwaySpeed;
        // With the default speed 1.5 a sway cycle lasts 2 * PI / 1.5, about 4.19 seconds; a speed
        // of 0 makes the cycle infinite, so the time never wraps.
        m_HeadSwayCycleTime = 2.0f * Mathf.PI / m_CurrentHeadSwaySpeed;
    }

    /// <summary>
    /// Called from GameStart; the flag it sets is what lets Update and LateUpdate run.
    /// </summary>
    void Initialize()
    {
        m_IsSuccessfullyInitialized = true;
    }

    void SetupTugToy()
    {
        // Any toy from a previous preparation is destroyed first so only one instance exists.
        if(m_ToyInstance != null)
        {
            Destroy(m_ToyInstance);
            m_ToyInstance = null;
        }

        // The prefab is chosen by GameInfo.Level 0, 1 or 2; any other level or a missing prefab
        // leaves no toy, and UpdateToy then does nothing.
        if(GameInfo.Level == 0 && m_TugToySettings.m_TugToyOnePrefab != null)
        {
            m_ToyInstance = Instantiate(m_TugToySettings.m_TugToyOnePrefab, transform.position, transform.rotation) as GameObject;
        }
        else if(GameInfo.Level == 1 && m_TugToySettings.m_TugToyTwoPrefab != null)
        {
            m_ToyInstance = Instantiate(m_TugToySettings.m_TugToyTwoPrefab, transform.position, transform.rotation) as GameObject;
        }
        else if(GameInfo.Level == 2 && m_TugToySettings.m_TugToyThreePrefab != null)
        {
            m_ToyInstance = Instantiate(m_TugToySettings.m_TugToyThreePrefab, transform.position, transform.rotation) as GameObject;
        }
        else
        {
            Debug.LogWarning("TugToy game's upgrade level is not 0 or 1 or 2!");
        }

        if(m_ToyInstance != null)
        {
            // Transform.Find with a plain name searches direct children, so the root must sit
            // under the prefab's first child and the bone directly under the root.
            m_ToyRoot = m_ToyInstance.transform.GetChild(0).Find("TUGTOY_Root");
            m_ToyEnd = m_ToyRoot.Find("TUGTOY_Bone");
            m_ToyNormalLength = (m_ToyRoot.position - m_ToyEnd.position).magnitude;
        }

        // The toy is attached to the head prop bone, falling back to the nose bone, and zeroed
        // locally so it follows the head's animation.
        Transform _Bone = LucidStaticUtils.SearchHierarchyForBone(m_Dog.transform, "CAT_HEAD_PROP");
        if(_Bone == null)
        {
            _Bone = LucidStaticUtils.SearchHierarchyForBone(m_Dog.transform, "CAT_Nose");
        }
        if(_Bone != null && m_ToyInstance != null)
        {
            m_ToyInstance.transform.parent = _Bone;
            m_ToyInstance.transform.localRotation = Quaternion.identity;
            m_ToyInstance.transform.localPosition = Vector3.zero;
        }
    }

    void Update()
    {
        // Audio runs before the gates below because UpdateAudio checks pause and running state
        // itself.
        UpdateAudio();

	  	if(m_BetweenRounds)
		{
			// Lerp with factor deltaTime closes roughly 1.7% of the gap per frame at 60 fps, so
			// the camera eases back over a few seconds.
			Camera.main.transform.localPosition = Vector3.Lerp(Camera.main.transform.localPosition, m_CameraNormalPosition, Time.deltaTime);
		}

        if (!m_bGameRunning || m_bGamePaused || !m_IsSuccessfullyInitialized || !m_DogIsReady)
        {
            // Dragging is cleared whenever play is blocked, so a drag does not carry over once the
            // dog is ready again.
            m_IsDragging = false;
            return;
        }

        if (m_InteractionsEnabled)
        {
            UpdateInput();
        }
        else
        {
            m_IsDragging = false;
        }

        if(m_WorldUpdateEnabled)
        {
            m_GameTimePlayed += Time.deltaTime;
            if(m_IsDragging)
            {
                //get the normal of the y plane towards where the game object is facing.
                Vector3 _PullEastVector = gameObject.transform.rotation * Vector3.forward;
                _PullEastVector.y = 0;

                // Both vectors are flattened so only the horizontal offset of the drag from this
                // object counts.
                Vector3 _DragVector = m_CurrentHitLocation - gameObject.transform.position;
                _DragVector.y = 0;

                float _AngleFromCenter = Vector3.Angle(_PullEastVector, _DragVector);

                // Sine of the angle times drag length is the perpendicular distance from the
                // forward line: forward (0,0,1) and drag (3,0,4) give 36.87 degrees, sin 0.6,
                // times 5 = 3.
                float _DistanceFromCenter = Mathf.Sin(_AngleFromCenter * Mathf.Deg2Rad) * _DragVector.magnitude;

                Vector3 _VectorLeftOrRight = Vector3.Cross(_PullEastVector, _DragVector);
                // The cross product's y is positive when the drag lies to the right of forward, so
                // that example stays +3 and lean becomes 3 / 7.5 = 0.4.
                _DistanceFromCenter = _VectorLeftOrRight.y > 0 ? _DistanceFromCenter : -_DistanceFromCenter;

                m_LeanValue = Mathf.Clamp(_DistanceFromCenter / m_MaxDragDistanceForAnimation, -1, 1);

                Vector3 _LineDirection = m_DogHeadCenterMarker.transform.position - m_CurrentHitLocation;
                _LineDirection.y = 0;
                float _LineDirectionMag = _LineDirection.magnitude;

                // Only a stretch beyond the threshold counts as pulling; a shorter drag still sets
                // lean but lets the dog pull relax towards 0.
                if(_LineDirectionMag > m_PullToyLengthThreshold)
                {
                    m_IsPulling = true;
                    PullToy(Time.deltaTime);
                }
                else
                {
                    m_IsPulling = false;
                    m_DogPullValue = Mathf.Lerp(m_DogPullValue, 0.0f, m_TugToySettings.m_PullChangeSpeed * Time.deltaTime);
                }
            }
            else
            {
                m_IsPulling = false;
                m_LeanValue = Mathf.Lerp(m_LeanValue, 0, m_TugToySettings.m_ReturnToCenterSpeed * Time.deltaTime);
                m_DogPullValue = Mathf.Lerp(m_DogPullValue, 0.0f, m_TugToySettings.m_PullChangeSpeed * Time.deltaTime);
            }

            // Lean 0.4 maps to 1 - 1.4 / 2 = 0.3 on the slider.
            m_rLeanSlider.Value = 1 - ((m_LeanValue+1)/2);
            // Example: dog round strength 10 with 7.5 left shows 0.25.
            m_rDogStrengthSlider.Value = 1 - (m_DogStrength / m_CurrentRound.m_DogStrength);
            m_rPlayerStrengthSlider.Value = 1 - (m_PlayerStrength / m_CurrentRound.m_PlayerStrength);

            Color _PullMarkerColor = m_PullMarkerSprite.color;

            if(m_PullMarkerSprite != null)
            {
                if(m_IsDragging && m_IsPulling)
                {
                    // At 0.01 and above the dog side is chosen; anything lower, including small
                    // positive values, takes the player branch, where Color.Lerp clamps the
                    // negative factor to 0 and leaves the tint unchanged.
                    if(m_DogPullValue >= 0.01f)
                    {
                        // Same warm-zone test as PlayAreaAudioClips, so tint and area sound agree.
                        if(Mathf.Abs(m_CorrectSpot - m_LeanValue) < m_WarmAreaMultiplier * m_CurrentCorrectAreaSize * 0.5f)
                        {
                            // Lerping from the current colour each frame by the pull amount makes
                            // the tint converge on the target faster the harder the dog pulls.
                            _PullMarkerColor = Color.Lerp(m_PullMarkerSprite.color, m_WarmColor, m_DogPullValue);

                            if(m_CameraShakeEnabled && m_CameraShake != null)
                            {
                                m_CameraShake.m_CameraShakeStrength = m_CameraShakeYellowStrength;
                                // Strength is updated every frame, but shake is only switched on
                                // when it is not already running.
                                if(!m_CameraShake.CameraShakeEnabled)
                                {
                                    m_CameraShake.EnableCameraShake(true, true);
                                }
                            }
                        }
                        else
                        {
                            _PullMarkerColor = Color.Lerp(m_PullMarkerSprite.color, m_DogWinningColor, m_DogPullValue);

                            if(m_CameraShakeEnabled && m_CameraShake != null)
                            {
                                m_CameraShake.m_CameraShakeStrength = m_CameraShakeRedStrength;
                                if(!m_CameraShake.CameraShakeEnabled)
                                {
                                    m_CameraShake.EnableCameraShake(true, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        _PullMarkerColor = Color.Lerp(m_PullMarkerSprite.color, m_PlayerWinningColor, -m_DogPullValue);

                        if(m_CameraShakeEnabled && m_CameraShake != null)
                        {
                            m_CameraShake.m_CameraShakeStrength = m_CameraShakeGreenStrength;
                            if(!m_CameraShake.CameraShakeEnabled)
                            {
                                m_CameraShake.EnableCameraShake(true, true);
                            }
                        }
                    }
                }
                else
                {
                    _PullMarkerColor = Color.Lerp(m_PullMarkerSprite.color, Color.white, m_PullMarkerDefaultInterpSpeed * Time.deltaTime);
                    if(m_CameraShake != null)
                    {
                        // Leaving the pull state always fades the marker and stops the shake.
                        m_CameraShake.EnableCameraShake(false, false);
                    }
                }
            }

            // The colour is written only when it changed.
            if(m_PullMarkerSprite.color != _PullMarkerColor)
            {
               m_PullMarkerSprite.color = _PullMarkerColor;
            }

            if(m_CameraMovementEnabled)
                Camera.main.transform.localPosition = m_CameraNormalPosition + (Camera.main.transform.rotation * ((m_CameraPullOffset * Mathf.Min(m_DogPullValue, 0)) + (m_CameraPullOffset * Mathf.Max(m_DogPullValue, 0))));
        }

        if (m_DrawDebugLines)
        {
            DrawDebugLines();
        }
    }

    void UpdateInput()
    {
        if(Input.GetMouseButton(0))
        {
            RaycastHit _Hit;
            Ray _MousePosRay;

            // The camera is moved to its rest pose just for ScreenPointToRay and restored right
            // after, so nothing visible changes within the frame.
            if(m_IgnoreCameraPullInInput)
            {
                Vector3 _CurrentCamPos = Camera.main.transform.localPosition;
                Vector3 _CurrentCamRot = Camera.main.transform.localEulerAngles;

                Camera.main.transform.localPosition = m_CameraNormalPosition;
                Camera.main.transform.localEulerAngles = m_CameraNormalRotation;
                _MousePosRay = Camera.main.ScreenPointToRay(Input.mousePosition);

                Camera.main.transform.localPosition = _CurrentCamPos;
                Camera.main.transform.localEulerAngles = _CurrentCamRot;
            }
            else
            {
                _MousePosRay = Camera.main.ScreenPointToRay(Input.mousePosition);

            }

            if (!m_IsDragging)
            {
                // A drag can only begin on the bone layer within 200 units; pressing elsewhere
                // does nothing.
                if(Physics.Raycast(_MousePosRay, out _Hit, 200.0f, m_BoneLayerMask))
                {
                    m_IsDragging = true;
                }
            }

            if (m_IsDragging)
            {
                // The same frame that starts a drag also needs a circle hit; leaving the circle
                // ends the drag even with the button held.
                if (Physics.Raycast(_MousePosRay, out _Hit, 200.0f, m_CircleLayerMask))
                {
                    m_CurrentHitLocation = _Hit.point;
                }
                else
                {
                    m_IsDragging = false;
                }
            }

            if (m_DebugHitSphere)
            {
                m_DebugHitSphere.transform.position = m_CurrentHitLocation;
            }
        }
        else if (m_IsDragging)
        {
            // Releasing the button ends any drag.
            m_IsDragging = false;
        }
    }

    void UpdateHeadLookAt()
    {
        // Runs from LateUpdate, so the rotation set here replaces the animated head pose each
        // frame.
        Transform _Head = m_Dog.HeadBone;

        if (_Head != null)
        {
			if (m_HeadLookAtInitTime < m_HeadLookAtInitDuration)
			{
				// On the first frame of a round a point 3 units ahead of the head is captured;
				// setting the time above 0 keeps it from being captured again.
				if (m_HeadLookAtInitTime < 0)
				{
					m_HeadLookAtInitLocation = _Head.position + m_LookAtOffset + (_Head.rotation * Vector3.forward * 3);
					m_HeadLookAtInitTime = 0.001f;
				}

				// Blend factor is elapsed / duration, e.g. 1 second of a 2 second blend is halfway
				// to the idle target.
				m_HeadLookAtLocation = Vector3.Lerp(m_HeadLookAtInitLocation, m_IdleLookAt != null ? m_IdleLookAt.transform.position : Vector3.zero, (m_HeadLookAtInitTime / m_HeadLookAtInitDuration));
				m_HeadLookAtInitTime += Time.deltaTime;
			}
			else if (m_IsDragging)
            {
                // Exponential smoothing towards the drag point at m_LookAtSpeed per second.
                m_HeadLookAtLocation = Vector3.Lerp(m_HeadLookAtLocation, m_CurrentHitLocation, Time.deltaTime * m_LookAtSpeed);
            }
            else
            {
                m_HeadLookAtLocation = Vector3.Lerp(m_HeadLookAtLocation, m_IdleLookAt != null ? m_IdleLookAt.transform.position : Vector3.zero, Time.deltaTime * m_LookAtSpeed);
            }

            // The cycle is recomputed if the sway speed changes while running.
            if(m_CurrentHeadSwaySpeed != m_HeadSwaySpeed)
            {
                m_CurrentHeadSwaySpeed = m_HeadSwaySpeed;
                m_HeadSwayCycleTime = 2.0f * Mathf.PI / m_CurrentHeadSwaySpeed;
            }
            m_HeadSwayTime += Time.deltaTime;
            if(m_HeadSwayTime > m_HeadSwayCycleTime)
            {
                m_HeadSwayTime -= m_HeadSwayCycleTime;
            }

            float _PulseSin = Mathf.Sin(m_HeadSwayTime*m_CurrentHeadSwaySpeed + (Mathf.PI * m_HeadSwaySinOffset));
            float _HeadSwayModifier = _PulseSin * m_HeadSwayStrength;

            // Example: sway strength 0.1 at sine peak 1 and a round offset maximum of 2 give an
            // offset of 0.2.
            m_CorrectSpotOffset = _HeadSwayModifier * m_CurrentRound.m_CorrectSpotOffsetMax;
            // Clamped so the whole area fits in [-1,1]: an area of 0.4 limits the spot to [-0.8,
            // 0.8].
            m_CorrectSpot = Mathf.Clamp(m_OriginalCorrectSpot + m_CorrectSpotOffset, -1+m_CurrentCorrectAreaSize*0.5f, 1-m_CurrentCorrectAreaSize*0.5f);

            // Sway is a sideways shift along this object's local x, applied to the look target so
            // the head visibly sways with the correct spot.
            Vector3 _SwayMod = gameObject.transform.rotation * new Vector3(_HeadSwayModifier, 0, 0);
            Vector3 lookatMod = m_HeadLookAtLocation + _SwayMod - (_Head.position + m_LookAtOffset);
            lookatMod.Normalize();

            // Up is -Vector3.up, matching the toy's LookRotation, for the way the bone is
            // oriented in the rig.
            _Head.rotation = Quaternion.LookRotation(lookatMod, -Vector3.up);
        }
    }

    void UpdateToy(Vector3 inMousePos)
    {
        if(m_ToyInstance == null)
        {
            return;
        }

        m_CurrentToyLength = (m_ToyRoot.position - m_ToyEnd.position).magnitude;

        if(m_IsDragging)
        {
            // While dragging the toy is aimed at the drag point and its end bone placed on it,
            // then the length is measured again.
            Vector3 _ToyDirection = m_CurrentHitLocation - m_ToyRoot.transform.position;
            _ToyDirection.Normalize();

            Quaternion _ToyDirectionRotation = Quaternion.LookRotation(_ToyDirection, -Vector3.up);

            m_ToyInstance.transform.rotation = _ToyDirectionRotation;
            m_ToyEnd.position = m_CurrentHitLocation;

            m_CurrentToyLength = (m_ToyRoot.position - m_ToyEnd.position).magnitude;
        }
        else
        {
            if(m_CurrentToyLength > m_ToyNormalLength)
            {
                // After release the stretch shrinks geometrically, e.g. length 8 at dt 0.02
                // becomes 8 * 0.98 * 0.95 = 7.448 the next frame.
                SetToyEndByLength(m_CurrentToyLength * (1 - Time.deltaTime) * 0.95f);
            }
        }

        // The final clamp keeps length between the normal and maximum length, e.g. a drag 10 units
        // away is cut back to 8 along the toy's forward.
        if(m_CurrentToyLength < m_ToyNormalLength)
        {
            SetToyEndByLength(m_ToyNormalLength);
        }
        else if(m_CurrentToyLength > m_ToyMaxLength)
        {
            SetToyEndByLength(m_ToyMaxLength);
        }
    }

    void SetToyEndByLength(float inLength)
    {
        // Places the end bone along the toy's forward axis at the given distance from the root and
        // records that length.
        m_ToyEnd.position = m_ToyRoot.position + (m_ToyInstance.transform.rotation * Vector3.forward) * inLength;
        m_CurrentToyLength = inLength;
    }

    public void ResetToy()
    {
        // Restores the toy's alignment with the head bone; RoundWon schedules this 2 seconds after
        // a win.
        m_ToyInstance.transform.localRotation = Quaternion.identity;
        SetToyEndByLength(m_ToyNormalLength);
    }

    void LateUpdate()
    {
        // Unlike Update, the dog-ready flag only gates head posing; the toy still relaxes while
        // the dog animates.
        if (!m_bGameRunning || m_bGamePaused || !m_IsSuccessfullyInitialized)
        {
            return;
        }

        if (m_DogIsReady)
        {
            UpdateHeadLookAt();
        }

        UpdateToy(Input.mousePosition);
    }

    void PullToy(float inDeltaTime)
    {
        // Distance from the correct spot over half the area, clamped to [0,1]; e.g. spot 0.2, area
        // 0.4: lean 0.4 gives 1, lean 0.3 gives 0.5.
        float _PlayerPercentage = Mathf.Clamp(Mathf.Abs(m_CorrectSpot - m_LeanValue) / (m_CurrentCorrectAreaSize*0.5f), 0, 1);
        float _DogPercentage = 1.0f - _PlayerPercentage;

        // At 1 the player loses a full unit per second and the dog none; at 0.5 both lose half a
        // unit per second.
        m_PlayerStrength -= _PlayerPercentage * inDeltaTime;
        m_DogStrength -= _DogPercentage * inDeltaTime;

        // Maps the player share to [-1,1]: 0 gives -1, 0.5 gives 0 and 1 gives +1.
        float _DogPull = (2 * _PlayerPercentage) - 1;

        m_DogPullValue = Mathf.Lerp(m_DogPullValue, _DogPull, m_TugToySettings.m_PullChangeSpeed * Time.deltaTime);

        // The player is checked first, so if both strengths reach zero on the same frame the round
        // is lost; the no-death setting blocks both outcomes.
        if (m_PlayerStrength <= 0 && !m_TugToySettings.m_CheatNoDeath)
        {
            RoundLost();
        }
        else if (m_DogStrength <= 0 && !m_TugToySettings.m_CheatNoDeath)
        {
            RoundWon();
        }
    }

    void UpdateAudio()
    {
        // Dog sounds play while dragging and stretch and area sounds while pulling, each skipped
        // while its previous clip is still playing.
        if (m_bGamePaused || !m_bGameRunning)
        {
            return;
        }

        if(m_IsDragging)
        {
            PlayDogAudioClip();
        }

        if(m_IsPulling)
        {
            PlayStretchAudioClip();
            PlayAreaAudioClips();
        }
    }

    void PlayDogAudioClip()
    {
        if(m_PlayingDogAudio)
        {
            return;
        }

        // Picks a random clip from the pull list while pulling, otherwise from the idle list; an
        // empty list plays nothing and leaves the flag clear.
        int _RandomIndex = 0;
        AudioClip _ClipToPlay = null;

        if(m_IsPulling)
        {
            if(m_TugToySettings.m_PullDogAudioSounds.Count > 0)
            {
                _RandomIndex = UnityEngine.Random.Range(0, m_TugToySettings.m_PullDogAudioSounds.Count);

                _ClipToPlay = m_TugToySettings.m_PullDogAudioSounds[_RandomIndex];
            }
        }
        else
        {
            if(m_TugToySettings.m_IdleDogSounds.Count > 0)
            {
                _RandomIndex = UnityEngine.Random.Range(0, m_TugToySettings.m_IdleDogSounds.Count);

                _ClipToPlay = m_TugToySettings.m_IdleDogSounds[_RandomIndex];
            }
        }

        if(_ClipToPlay != null)
        {
            NGUITools.PlaySound(_ClipToPlay, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
            m_PlayingDogAudio = true;
            // The flag is cleared by name through Invoke after the clip's length.
            Invoke("OnDogAudioClipFinished", _ClipToPlay.length);
        }
    }

    void PlayAreaAudioClips()
    {
        // Uses the same 0.01 and warm-zone thresholds as the marker tint; each zone has its own
        // flag, so clips of different zones can overlap.
        if(m_DogPullValue >= 0.01f)
        {
            if(Mathf.Abs(m_CorrectSpot - m_LeanValue) < m_WarmAreaMultiplier * m_CurrentCorrectAreaSize * 0.5f)
            {
                if(!m_PlayingYellowAreaAudio && m_TugToySettings.m_WarmAreaAudioClip != null)
                {
                    NGUITools.PlaySound(m_TugToySettings.m_WarmAreaAudioClip, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
                    m_PlayingYellowAreaAudio = true;
                    Invoke("OnYellowAreaAudioClipFinished", m_TugToySettings.m_WarmAreaAudioClip.length);
                }
            }
            else
            {
                if(!m_PlayingRedAreaAudio && m_TugToySettings.m_DogWinningAreaAudioClip != null)
                {
                    NGUITools.PlaySound(m_TugToySettings.m_DogWinningAreaAudioClip, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
                    m_PlayingRedAreaAudio = true;
                    Invoke("OnRedAreaAudioClipFinished", m_TugToySettings.m_DogWinningAreaAudioClip.length);
                }
            }
        }
        else
        {
            if(!m_PlayingGreenAreaAudio && m_TugToySettings.m_PlayerWinningAudioClip != null)
            {
                NGUITools.PlaySound(m_TugToySettings.m_PlayerWinningAudioClip, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
                m_PlayingGreenAreaAudio = true;
                Invoke("OnGreenAreaAudioClipFinished", m_TugToySettings.m_PlayerWinningAudioClip.length);
            }
        }
    }

    void PlayStretchAudioClip()
    {
        if(m_PlayingStretchAudio)
        {
            return;
        }

        int _RandomIndex = 0;
        AudioClip _ClipToPlay = null;

        // Random.Range with ints excludes the upper bound, so every index is valid.
        if(m_TugToySettings.m_TugToyStretchSounds.Count > 0)
        {
            _RandomIndex = UnityEngine.Random.Range(0, m_TugToySettings.m_TugToyStretchSounds.Count);

            _ClipToPlay = m_TugToySettings.m_TugToyStretchSounds[_RandomIndex];
        }

        if(_ClipToPlay != null)
        {
            NGUITools.PlaySound(_ClipToPlay, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
            m_PlayingStretchAudio = true;
            Invoke("OnStretchAudioClipFinished", _ClipToPlay.length);
        }
    }

    void OnDogAudioClipFinished()
    {
        m_PlayingDogAudio = false;
    }

    void OnStretchAudioClipFinished()
    {
        m_PlayingStretchAudio = false;
    }

    void OnRedAreaAudioClipFinished()
    {
        m_PlayingRedAreaAudio = false;
    }

    void OnGreenAreaAudioClipFinished()
    {
        m_PlayingGreenAreaAudio = false;
    }

    void OnYellowAreaAudioClipFinished()
    {
        m_PlayingYellowAreaAudio = false;
    }

    public float GetLeanValue()
    {
        // Lean in [-1,1] for other components to read.
        return m_LeanValue;
    }

    public float GetPullValue()
    {
        // Pull in about [-1,1]; negative when the player is near the correct spot.
        return m_DogPullValue;
    }

    public override void ShowHighScore()
    {
        EnableHighScoreMarker(true);
    }

    public override void OnReset()
    {
        base.OnReset();

        // Cleanup cancels pending Invokes, so the start animation callback scheduled next is the
        // only one left and makes the dog ready again.
        CleanUpGame();

        Invoke("OnPlayStartGameAnimationDone", m_Dog.PlayStartGameAnimation());
        Camera.main.transform.localPosition = m_CameraNormalPosition;
        Camera.main.transform.localEulerAngles = m_CameraNormalRotation;

        // Round, score and losses go back to zero before GameStart, so round 0 settings are used.
        m_GameInfo.Round = 0;
        m_GameInfo.Score = 0;
        m_LostRoundsCount = 0;

        GameStart();
    }

    public override bool GameStart()
    {
        if (!base.GameStart())
        {
            return false;
        }

        Initialize();

        Debug.Log("Game start, round:" + m_GameInfo.Round);

        enabled = true;
        // Re-enables the component, interaction and world update, which round end, PreGameOver or
        // cleanup switched off.
        m_InteractionsEnabled = true;
        m_WorldUpdateEnabled = true;

		m_BetweenRounds = false;
		
        // Rounds past the configured list reuse a copy of the previous round, made harder each
        // time, so that the settings list entries stay as they are.
        if (m_GameInfo.Round < m_TugToySettings.m_Rounds.Count)
        {
            m_CurrentRound = m_TugToySettings.m_Rounds[m_GameInfo.Round];
        }
        else if(m_GameInfo.Round == 0)
        {
            // An empty round list falls back to the default round for round 0, and later rounds
            // grow harder copies of it.
            m_CurrentRound = m_TugToySettings.m_DefaultRound;
        }
        else
        {
            Debug.Log("Went past the last defined round! Using the increased values from previous round.");

            m_CurrentRound = m_CurrentRound.Copy();
            m_CurrentRound.m_CorrectAreaSize -= m_TugToySettings.m_PastRoundCorrectAreaSizeChange;
            m_CurrentRound.m_CorrectAreaSize = Mathf.Max(m_CurrentRound.m_CorrectAreaSize, m_TugToySettings.m_CorrectAreaMinSize);
            m_CurrentRound.m_ScoreAwarded += m_TugToySettings.m_PastRoundCorrectScoreAwardedChange;
            m_CurrentRound.m_CorrectSpotOffsetMax += m_TugToySettings.m_PastRoundCorrectSpotOffsetChange;
        }

        m_CurrentCorrectAreaSize = m_CurrentRound.m_CorrectAreaSize;
        m_PlayerStrength = m_CurrentRound.m_PlayerStrength;
        m_DogStrength = m_CurrentRound.m_DogStrength;

        m_LeanValue = 0;
        m_DogPullValue = 0;
        // The random spot is clamped so the area fits: with area 0.5 a draw of 0.9 becomes 0.75.
        m_CorrectSpot = UnityEngine.Random.Range(-1f, 1f);
        m_CorrectSpot = Mathf.Clamp(m_CorrectSpot, -1+m_CurrentCorrectAreaSize*0.5f, 1-m_CurrentCorrectAreaSize*0.5f);

        m_OriginalCorrectSpot = m_CorrectSpot;

        UpdateStaticGUI();
        Show3DUI(true);

        return true;
    }

    private void UpdateStaticGUI()
    {
        if (m_RoundsWonLabel)
        {
            // Round only rises on a win, so it also counts rounds won.
            m_RoundsWonLabel.text = Localization.Localize("TugToyWon") + "  " + m_GameInfo.Round;
        }

        if (m_RoundsLostLabel)
        {
            // Shown as lost/max, e.g. 1/3.
            m_RoundsLostLabel.text = Localization.Localize("TugToyLost") + "  " + m_LostRoundsCount + "/" + m_TugToySettings.m_MaxLostRounds;
        }

        if (m_rBestRound != null)
        {
            // The best value shown rises live once the current round passes the stored best.
            m_rBestRound.Value = Mathf.Max(m_GameInfo.Round, m_GameInfo.BestRound);
        }

        if(m_PullMarkerSprite.color != Color.white)
        {
            // Each round starts with a white marker.
            m_PullMarkerSprite.color = Color.white;
        }
    }

    void Show3DUI(bool inEnable)
    {
        if (m_LimitMarkers)
        {
            m_LimitMarkers.SetActive(inEnable);
        }

        if (m_TouchArea)
        {
            m_TouchArea.SetActive(inEnable);
        }
    }

    // After this GameOver() will be called, meant for interrupted games.
    public void PreGameOver()
    {
        // Input and world updates stop at once, so strengths no longer drain while the animation
        // plays.
        m_InteractionsEnabled = false;
        m_WorldUpdateEnabled = false;
        // The Invoke delay is the length that PlayGameOverAnimation returns.
        Invoke("GameOver", m_Dog.PlayGameOverAnimation());
        Show3DUI(false);

        GUIController.SwitchToNone();
    }

    public override bool GameOver()
    {
        if (!base.GameOver())
        {
            return false;
        }

        // Interaction is turned off again here, since GameOver can also come straight from the
        // finish button.
        m_InteractionsEnabled = false;

        CleanUpGame();

        return true;
    }

    void RoundWon()
    {
		
		// Drag, pull, sway and look-blend state are reset so the next round starts centred.
		m_IsDragging = false;
        m_IsPulling = false;
			m_HeadSwayTime=0;
        m_HeadLookAtInitTime = -1;
        m_InteractionsEnabled = false;    
        // The dog stays unready until StartNextRound, which blocks Update's input and world steps.
        m_DogIsReady = false;
        m_BetweenRounds = true;
        
        AddScore(m_CurrentRound.m_ScoreAwarded);

        // With automatic continuation the won animation leads to the start animation and then
        // StartNextRound; otherwise the next round waits for NextRoundButton.
        if(m_TugToySettings.m_AutomaticallyContinueToNextRound)
        {
            Invoke("OnPlayRoundWonAnimationDone", m_Dog.PlayRoundWonAnimation());
            Invoke("ResetToy",2);
            GUIController.SwitchToGroup(m_RoundWonGUIGroup);
            VOEventManager.PlayEventAfterDelay("MinigameTugToyWon", 0.5f);
        }
        else
        {
            GUIController.SwitchToGroup(m_RoundWonGUIGroup);
            VOEventManager.PlayEvent("MinigameTugToyWon");
        }

        if(m_TugToySettings.m_RoundWonAudioClip)
        {
            NGUITools.PlaySound(m_TugToySettings.m_RoundWonAudioClip, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
        }

        // Voice events play only when entries are configured.
        if(m_TugToySettings.m_VOEventRoundWon.VOInfos.Length > 0)
        {
            m_TugToySettings.m_VOEventRoundWon.PlayRandom();
        }

        // Round is incremented after the score is added and before the labels refresh, so the won
        // label shows the new count.
        m_GameInfo.Round++;
        UpdateStaticGUI();
        Show3DUI(false);
    }

    void RoundLost()
	{
		m_IsDragging = false;
        m_IsPulling = false;
        m_HeadLookAtInitTime = -1;
        m_BetweenRounds = true;
        
        m_InteractionsEnabled = false;
        m_DogIsReady = false;

        // A loss leaves m_GameInfo.Round unchanged, so the next round reuses the same round
        // settings with a new correct spot.
        m_LostRoundsCount++;
        
        // With a maximum of 3, the first two losses continue and the third calls PreGameOver.
        if(m_LostRoundsCount < m_TugToySettings.m_MaxLostRounds)
        {
            if(m_TugToySettings.m_RoundLostAudioClip)
            {
                NGUITools.PlaySound(m_TugToySettings.m_RoundLostAudioClip, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
            }

            if(m_TugToySettings.m_RoundLostDogAudioClip)
            {
                NGUITools.PlaySound(m_TugToySettings.m_RoundLostDogAudioClip, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
            }

            if(m_TugToySettings.m_VOEventRoundLost.VOInfos.Length > 0)
            {
                m_TugToySettings.m_VOEventRoundLost.PlayRandom();
            }

            // Both branches show the same group; only automatic continuation plays the lost
            // animation and then StartNextRound.
            if(m_TugToySettings.m_AutomaticallyContinueToNextRound)
            {
                Invoke("OnPlayRoundLostAnimationDone", m_Dog.PlayRoundLostAnimation());

                GUIController.SwitchToGroup("MiniGameRoundLost");
            }
            else
            {
                GUIController.SwitchToGroup("MiniGameRoundLost");
            }
        }
        else
        {
            if(m_TugToySettings.m_RoundLostAudioClip)
            {
                NGUITools.PlaySound(m_TugToySettings.m_RoundLostAudioClip, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
            }

            if(m_TugToySettings.m_RoundLostDogAudioClip)
            {
                NGUITools.PlaySound(m_TugToySettings.m_RoundLostDogAudioClip, m_TugToySettings.m_Volume, m_TugToySettings.m_Pitch);
            }

            if(m_TugToySettings.m_VOEventRoundLost.VOInfos.Length > 0)
            {
                m_TugToySettings.m_VOEventRoundLost.PlayRandom();
            }

            PreGameOver();
        }

        UpdateStaticGUI();
    }


    public override bool PrepareGame()
    {
        // Enabled before the base call, so the component stays on even when the base refuses to
        // prepare.
        enabled = true;

        if (!base.PrepareGame())
        {
            return false;
        }

        // The dog is set up before the toy because SetupTugToy searches the dog's hierarchy for
        // the head bone.
        m_Dog.InitDog(this);

        SetupTugToy();

        //disable sway for start anim
        Sway sway = Camera.main.GetComponent<Sway>();

        // Camera sway is turned off while the game runs and turned back on by CloseGame only if it
        // was on here.
        if (sway && sway.enabled)
        {
            m_MainCameraHadSway = true;
            sway.enabled = false;
        }

        // The start animation's length sets when the dog becomes ready and the camera rest pose is
        // captured.
        Invoke("OnPlayStartGameAnimationDone", m_Dog.PlayStartGameAnimation());

        m_rBestRound.Value = m_GameInfo.BestRound;

        // Starts the lean slider at its centre.
        m_rLeanSlider.Value = 0.5f;
        return true;
    }

    public override void CleanUpGame()
    {
        base.CleanUpGame();

        // Disabling the component stops Update and LateUpdate, and CancelInvoke drops pending
        // animation, toy and audio callbacks.
        enabled = false;
        CancelInvoke();

        m_bGameRunning = false;
        m_DogIsReady = false;
        m_GameTimePlayed = 0;
        m_TiltValue = 0;
        m_LeanValue = 0;
        m_DogPullValue = 0;

        m_rLeanSlider.Value = 0.5f;

        m_HeadSwayTime = 0;

        // Shake is switched off only if it is running.
        if (m_CameraShake != null && m_CameraShake.CameraShakeEnabled)
        {
            m_CameraShake.EnableCameraShake(false, false);
        }
    }

    public override bool CloseGame()
    {
        if (!base.CloseGame())
        {
            return false;
        }

        // Sway is restored only when PrepareGame turned it off.
        Sway sway = Camera.main.GetComponent<Sway>();

        if (sway && m_MainCameraHadSway)
        {
            sway.enabled = true;
        }

        CleanUpGame();

        // Dog and toy are destroyed here, so PrepareGame must run again before another game.
        m_Dog.DestroyDog();

        if(m_ToyInstance != null)
        {
            Destroy(m_ToyInstance);
            m_ToyInstance = null;
        }

        Show3DUI(false);

        m_GameInfo.Round = 0;
        m_GameInfo.Score = 0;
        m_LostRoundsCount = 0;

        return true;
    }

    public override void OnClick(GameObject clickedGO)
    {
        // Buttons are matched by GameObject name; any other name is ignored.
        switch (clickedGO.name)
        {
            case "FinishGameButton":
                GameOver();
                break;
            case "NextRoundButton":
                StartNextRound();
                break;
            case "PullButton":
                // Do nothing.
                break;
        }
    }

    void StartNextRound()
    {
        // Cleanup disables the component and clears the running flag; GameStart turns them back
        // on, and the dog is marked ready without another start animation.
        CleanUpGame();
        m_DogIsReady = true;
        m_HeadLookAtInitTime = -1;
        GameStart();
        // Adding zero score shows the high score marker again, which CleanUpGame hid, when the
        // score already beats the high score.
        AddScore(0);
    }

    // Callbacks

    private void OnPlayStartGameAnimationDone()
    {
        // The rest pose is taken once the animation ends and is reused until the next start
        // animation finishes.
        m_DogIsReady = true;

        m_CameraNormalPosition = Camera.main.transform.localPosition;
        m_CameraNormalRotation = Camera.main.transform.localRotation.eulerAngles;
    }

    private void OnPlayRoundWonAnimationDone()
    {
        // After a win the start animation plays again before the next round begins.
        Invoke("OnPlayStartAnimationAfterRoundWonDone", m_Dog.PlayStartGameAnimation());
    }

    private void OnPlayStartAnimationAfterRoundWonDone()
    {
        StartNextRound();
    }

    private void OnPlayRoundLostAnimationDone()
    {
        StartNextRound();
    }

    // Drawing

    void DrawDebugLines()
    {
        // Draws scene-view guides: red limits at plus and minus 10 units sideways, a yellow
        // centre, a green lean marker and a blue tilt marker.
        Vector3 _Start;
        Vector3 _End;

        float _AngleInRadians = transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
        // Right vector from yaw alone: 0 degrees gives (1,0,0) and 90 degrees gives (0,0,-1).
        Vector3 _RightNoY = new Vector3(Mathf.Cos(_AngleInRadians), 0, -Mathf.Sin(_AngleInRadians));

        _End = transform.position + LucidStaticUtils.MultV3AndFloat(_RightNoY, -10);
        _Start = _End + new Vector3(0, 15, 0);
        Debug.DrawLine(_End, _Start, Color.red);

        _End = transform.position + LucidStaticUtils.MultV3AndFloat(_RightNoY, 10);
        _Start = _End + new Vector3(0, 15, 0);
        Debug.DrawLine(_End, _Start, Color.red);

        _Start = transform.position + LucidStaticUtils.MultV3AndFloat(_RightNoY, -10);
        _Start.y += 10;
        _End = transform.position + LucidStaticUtils.MultV3AndFloat(_RightNoY, 10);
        _End.y = _Start.y;
        Debug.DrawLine(_Start, _End, Color.red);

        _End = transform.position;
        _Start = _End + new Vector3(0, 20, 0);
        Debug.DrawLine(_End, _Start, Color.yellow);

        _End = transform.position + LucidStaticUtils.MultV3AndFloat(_RightNoY, m_LeanValue * 10);
        // The green line gets shorter as |lean| grows, from 25 units at centre to 10 at either
        // limit.
        _Start = _End + new Vector3(0, (1 - Mathf.Abs(m_LeanValue)) * 15 + 10, 0);
        Debug.DrawLine(_End, _Start, Color.green);

        _End = transform.position + LucidStaticUtils.MultV3AndFloat(_RightNoY, m_TiltValue * 10) + new Vector3(0, 20, 0);
        _Start = _End + new Vector3(0, 5, 0);
        Debug.DrawLine(_End, _Start, Color.blue);
    }

    void OnGUI()
    {
        // Debug overlay only while the world updates.
        if (!m_WorldUpdateEnabled)
        {
            return;
        }

        if (m_DrawDebugLines)
        {
            GUI.Box(new Rect(10, 130, 220, 30), "m_CorrectSpot: " + m_CorrectSpot);
            GUI.Box(new Rect(10, 160, 220, 30), "m_CorrectSpotOffset: " + m_CorrectSpotOffset);
            Color _Color = Color.blue;

            // The line material is built once from inline shader source and hidden from the scene
            // and from saving.
            if (m_LineMaterial == null)
            {
                m_LineMaterial = new Material("Shader \"Lines/Colored Blended\" {" + "SubShader { Pass { " + "  BindChannels { Bind \"Color\",color } " + "  Blend SrcAlpha OneMinusSrcAlpha " + "  ZWrite Off Cull Off Fog { Mode Off }" + "} } }");
                m_LineMaterial.hideFlags = HideFlags.HideAndDontSave;
                m_LineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
            }

            m_LineMaterial.SetPass(0);

            Rect _Rect = new Rect(0, 0, Screen.width, Screen.height);
            GUI.BeginGroup(_Rect);

            GL.Begin(GL.LINES);

            GL.Color(_Color);
            GL.Color(Color.red);
            // GUI space counts y from the top, so the mouse y is flipped to draw the red cross
            // under the pointer.
            GL.Vertex3(Input.mousePosition.x - 3, Screen.height - Input.mousePosition.y, 0);
            GL.Vertex3(Input.mousePosition.x + 3, Screen.height - Input.mousePosition.y, 0);
            GL.Vertex3(Input.mousePosition.x, Screen.height - Input.mousePosition.y - 3, 0);
            GL.Vertex3(Input.mousePosition.x, Screen.height - Input.mousePosition.y + 3, 0);

            GL.End();

            GUI.EndGroup();
        }
    }
}

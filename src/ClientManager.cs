/*
 * Keeps a single main client alive across sessions and drives its arrive, return and leave
 * sequence. Start loads a saved profile and rebuilds that client, or flags that a new one must be
 * generated. Update waits until the press-start or roaming GUI is active and the camera is not
 * transitioning. It then either generates the first client or, when a lease expiry set the flag,
 * begins the leaving sequence. PrepareArriveLeaveScreen moves the camera and waits for the dog's
 * next navigation stop; OnNavigationStop shows the arrive/leave screen; OnClick advances through
 * the welcome, how-to, exit-award and roaming screens according to m_PuppySwitchState. Each switch
 * of main client saves the profile.
 */
using UnityEngine;
//Client manager. Will handle client generation for now.
public class ClientManager : SerializableObject, NavigationListener
{
    public const string kMainClientTag = "MainClient";

    /// <summary>
    /// Null while no client is assigned; the static accessors go through instance, which may create
    /// the manager.
    /// </summary>
    public static Client MainClient { get { return instance.m_MainClient; } }

    /// <summary>
    /// Tests the GameObject rather than the Client reference, because SwitchMainClient clears
    /// m_MainClient before destroying the object.
    /// </summary>
    public bool _HasMainClient { get { return m_MainClientObj != null; } }
    public static bool HasMainClient { get { return instance._HasMainClient; } }


    private static ClientManager m_Instance = null;
    /// <summary>
    /// Does nothing when there is no main client.
    /// </summary>
    public static void ZeroClientVOTimer()
    {
        if (HasMainClient)
        {
            MainClient.SetVOTimer(0);
        }
    }

    
    public CameraTarget m_ArriveLeaveCameraTarget;
    public CameraTarget m_StartCameraTarget;

    public enum eClientInfoType
    {
        Name,
        Gender,
    }

    public const string kGenerationAllowedGUIName = "PressStartScreen";
    public const string kClientWelcomeGUIName = "ClientWelcome";
    public const string kClientExitGUIName = "ClientExit";
    public const string kRoamingGUIName = "Roaming";
    public const string kArriveLeaveGUIName = "PuppyArriveLeave";
    public const string kHowToPlayFirstTimeGUIName = "HowToPlayFirstTime";

    private ClientGenerator m_Generator;
    public  ClientGenerator Generator { get { return m_Generator; } }
    
    /// <summary>
    /// Started with the profile's lease time; OnLeaseTimerFinished marks that the current client
    /// should leave.
    /// </summary>
    private LeaseTimer m_Timer;          //how long to hold onto this client, in game seconds
    public static LeaseTimer Timer { get { return instance.m_Timer; } }

    public Vector3 m_SpawnPos = Vector3.zero;
    public Quaternion m_SpawnRot = Quaternion.identity;
    public AudioClip m_DoorEnterAudioClip;
    public AudioClip m_DoorExitAudioClip;


    public bool m_DisableOutfitsOnCreation = true;


    /// <summary>
    /// Shared value holders for the current client's name and gender, handed out by GetRefOfType;
    /// AssignMainClient updates them so holders of the refs see each change of client.
    /// </summary>
    SRef m_rClientName = new SRef(string.Empty);
    IFRef<Client.EGenderType> m_rClientGender = new IFRef<Client.EGenderType>(Client.EGenderType.None);


    /// <summary>
    /// Lazily resolves the singleton: an instance already in the scene is used, otherwise one is
    /// added to the main camera's object. Awake also registers the component that wakes.
    /// </summary>
    public static ClientManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(ClientManager)) as ClientManager;

                if (m_Instance == null)
                {
                    m_Instance = Camera.main.gameObject.AddComponent<ClientManager>();
                }
            }

            return m_Instance;
        }
    }

    //---------------------------------------------------------------------------------------------
    private void Awake()
    {
        m_Instance = this;
    }

    //---------------------------------------------------------------------------------------------
    private void Start()
    {
        //warn if there is anything in the scene, to catch old un-migrated levels
        GameObject predefinedClient = GameObject.FindGameObjectWithTag(kMainClientTag);
        if (predefinedClient != null)
        {
            Debug.LogError("A client was found (" + predefinedClient.name + ") in the scene at startup (gameobject with tag " + ClientManager.kMainClientTag + ")."
                + "Clients should be generated/loaded through the ClientManager.");
        }

        // The generator and lease timer are found on this object or added, so a bare ClientManager
        // still works.
        m_Generator = GetComponent<ClientGenerator>();
        if (m_Generator == null)
        {
            m_Generator = gameObject.AddComponent<ClientGenerator>();
        }

        m_Timer = GetComponent<LeaseTimer>();
        if (m_Timer == null)
        {
            m_Timer = gameObject.AddComponent<LeaseTimer>();
        }

        // Load must run before the check below, because it fills m_LoadedProfile from the save
        // under kMainClientTag.
        Load();

        //generate a client at startup
        if (m_LoadedProfile != null)
        {
            // A saved client is rebuilt immediately and marked Returning, so the arrive/leave
            // screen later plays the revisit voice line.
            GenerateMainClient(m_LoadedProfile);
            m_PuppySwitchState = ePuppySwitchState.Returning;

            if (m_Timer != null)
            {
                // Restores the saved lease time without starting the timer; a new client in Update
                // starts it explicitly.
                m_Timer.SetTimer(m_MainClient.Profile.m_LeaseTime, false);
            }
        }
        else
        {
            // With no saved profile, generation waits for Update, when the GUI and camera allow
            // it.
            m_bGenerateClient = true;
        }
    }

    public void AwardChorePoints(ChoreObjectInfo.EChoreType type, float value)
    {
        if (m_MainClient != null)
        {
            // Ignored while there is no main client.
            m_MainClient.Profile.AwardPoints(type, value);
        }
    }

    private bool bGenerationAllowed
    {
        get
        {
            // False when there is no active GUI group or no CameraTargetController on the main
            // camera, or while that controller is transitioning.
            CameraTargetController controller = Camera.main.GetComponent<CameraTargetController>();

            return GUIController.ActiveGroup != null &&
                 (GUIController.ActiveGroup.m_Name == kGenerationAllowedGUIName || GUIController.ActiveGroup.m_Name == kRoamingGUIName) &&
                 controller != null && !controller.bIsTransitioning;
        }
    }

    //---------------------------------------------------------------------------------------------
    void Update()
    {
        if (m_bGenerateClient && bGenerationAllowed)
        {
            // Clearing the flag first makes this block run once per request.
            m_bGenerateClient = false;

            if (_HasMainClient)
            {
                // An existing client means the lease expired: the leaving sequence starts, and the
                // replacement is generated only after the exit screen's Continue.
                m_PuppySwitchState = ePuppySwitchState.Leaving;
                PrepareArriveLeaveScreen();
            }
            else
            {
                // First client of a session: it is generated and its lease started here, and the
                // arrive screen follows when PrepareArriveLeaveScreen is called from the
                // StartButton click.
                m_PuppySwitchState = ePuppySwitchState.Arriving;

                GenerateMainClient();

                if (m_Timer != null)
                {
                    m_Timer.SetTimer(m_MainClient.Profile.m_LeaseTime, true);
                    m_Timer.StartTimer();
                }
            }
        }
    }

    //Client lease has expired
    private void OnLeaseTimerFinished()
    {
        // Only sets the flag; the actual switch waits for Update and bGenerationAllowed.
        m_bGenerateClient = true;
    }

    //Camera transition to arrive/depart screen
    private void PrepareArriveLeaveScreen()
    {
        // Shows the logo-only group while the camera travels to the arrive/leave target.
        GUIController.SwitchToGroup("JustLogo");

        CameraTargetController controller = Camera.main.GetComponent<CameraTargetController>();
        if (controller != null && m_ArriveLeaveCameraTarget != null)
        {
            if (!controller.QueueTarget(m_ArriveLeaveCameraTarget, CameraTargetController.ETransitionType.ETT_Lerp))
            {
                Debug.LogError("PrepareArriveLeaveScreen failed to queue camera target");
            }
        }

        DogAIController dogAI = null;
        if ((dogAI = MainClient.GetComponent<DogAIController>()) != null)
        {
            // The dog's next navigation stop calls OnNavigationStop, which shows the arrive/leave
            // screen; without a DogAIController that screen is never reached from here.
            dogAI.AddNextStopListener(this, false);
        }
    }

    //Arrive/Leave transition screen now
    public void OnNavigationStop(GameObject target)
    {
        string voKey = string.Empty;

        // Default leaves voKey empty, and that empty key is still passed to PlayEvent.
        switch (m_PuppySwitchState)
        {
            case ePuppySwitchState.Arriving:
            voKey = "PuppyArrived";
            break;

            case ePuppySwitchState.Returning:
            voKey = "PuppyRevisited";
            break;

            case ePuppySwitchState.Leaving:
            voKey = "PuppyLeaves";
            break;
        }

        GUIController.SwitchToGroup(kArriveLeaveGUIName);
        VOEventManager.PlayEvent(voKey, true);
    }

    //---------------------------------------------------------------------------------------------
    private void SwitchToClientWelcomeScreen()
    {
        GUIController.SwitchToGroup(kClientWelcomeGUIName);
    }

    //---------------------------------------------------------------------------------------------
    void OnClick()
    {
        // All the branches below dispatch on the active GUI group first and then on the clicked
        // object's name, so the same "ContinueButton" name does different things on each screen.
        GameObject clickedObject = UICamera.lastHit.transform.gameObject;


        if (GUIController.ActiveGroup.m_Name == kClientExitGUIName)
        {
            switch (clickedObject.name)
            {
                case "ContinueButton":
                // The first Continue press while awards are still animating only skips to their
                // end; a second press performs the switch.
                if (m_ClientExitAwardPanel.Finished)
                {
                    //Cleanup client, then generate a new one
                    MainClientCleanup();
                    GenerateMainClient();
                    Resources.UnloadUnusedAssets(); //clear mem hog

                    if (m_Timer != null)
                    {
                        m_Timer.SetTimer(m_MainClient.Profile.m_LeaseTime, true);
                        m_Timer.StartTimer();
                    }

                    // Set after GenerateMainClient so that the arrive/leave screen reached through
                    // PrepareArriveLeaveScreen plays the arrival line for the new client.
                    m_PuppySwitchState = ePuppySwitchState.Arriving;

                    m_ClientExitAwardPanel.ConfirmAwards(true);
                    PrepareArriveLeaveScreen();

                    if (m_DoorEnterAudioClip) { NGUITools.PlaySound(m_DoorEnterAudioClip); }
                }
                else  //still going; skip to end
                {
                    m_ClientExitAwardPanel.Skip();
                }
                break;

                default:
                break;
            }
        }
        else if (GUIController.ActiveGroup.m_Name == kClientWelcomeGUIName)
        {
            switch (clickedObject.name)
            {
                case "ContinueButton":
                // The first-time how-to screen is shown once per PlayerPrefs store; after the key
                // exists, Continue goes straight to roaming.
                if (!PlayerPrefs.HasKey("HasShownFirstTimeHowTo"))
                {
                    GUIController.SwitchToGroup(kHowToPlayFirstTimeGUIName);
                    PlayerPrefs.SetInt("HasShownFirstTimeHowTo", 1);
                }
                else
                {
                    GUIController.SwitchToGroup(kRoamingGUIName);
                    CameraTargetController controller = Camera.main.GetComponent<CameraTargetController>();
                    if (controller != null && m_StartCameraTarget != null)
                    {
                        controller.QueueTarget(m_StartCameraTarget, CameraTargetController.ETransitionType.ETT_Lerp);
                    }
                }
                break;

                default:
                break;
            }
        }
        else if (GUIController.ActiveGroup.m_Name == kHowToPlayFirstTimeGUIName)
        {
            switch (clickedObject.name)
            {
                case "ContinueButton":
                GUIController.SwitchToGroup(kRoamingGUIName);
                CameraTargetController controller = Camera.main.GetComponent<CameraTargetController>();
                if (controller != null && m_StartCameraTarget != null)
                {
                    controller.QueueTarget(m_StartCameraTarget, CameraTargetController.ETransitionType.ETT_Lerp);
                }
                break;

                default:
                break;
            }
        }
        else if (GUIController.ActiveGroup.m_Name == kArriveLeaveGUIName)
        {
            if (clickedObject.name == "ContinueButton")
            {
                // Dispatches on the state recorded when the sequence began: Arriving goes to the
                // welcome screen, Returning to roaming, and Leaving to the exit screen with
                // awards.
                switch (m_PuppySwitchState)
                {
                    case ePuppySwitchState.Arriving:
                    SwitchToClientWelcomeScreen();
                    break;

                    case ePuppySwitchState.Returning:
                    GUIController.SwitchToGroup(kRoamingGUIName);
                    CameraTargetController controller = Camera.main.GetComponent<CameraTargetController>();
                    if (controller != null && m_StartCameraTarget != null)
                    {
                        controller.QueueTarget(m_StartCameraTarget, CameraTargetController.ETransitionType.ETT_Lerp);
                    }
                    break;

                    case ePuppySwitchState.Leaving:
                    GUIController.SwitchToGroup(kClientExitGUIName);    //Client Exit menu

                    // The award panel is looked up on each Leaving visit and kept in
                    // m_ClientExitAwardPanel for the exit screen's Continue check.
                    GameObject panelAwards = GUIController.ActiveGroup.FindObject("ClientExit/AwardPanel");
                    if (panelAwards != null)
                    {
                        m_ClientExitAwardPanel = panelAwards.GetComponent<AwardPanel>();
                        if (m_ClientExitAwardPanel != null)
                        {
                            // The parlour award is added before the client-happiness award, which
                            // sets their order on the panel.
                            m_ClientExitAwardPanel.AddAward(CalculateParlourAward());
                            m_ClientExitAwardPanel.AddAward(CalculateClientAward());

                            m_ClientExitAwardPanel.Init();
                            m_ClientExitAwardPanel.Play();
                        }
                    }

                    if (m_DoorExitAudioClip) { NGUITools.PlaySound(m_DoorExitAudioClip); }
                    break;
                }

                // Reset after Continue on this screen; other clicks leave the state for it.
                m_PuppySwitchState = ePuppySwitchState.Default;
            }
        }
        else if (clickedObject.name == "StartButton")
        {
            // Reached from any other group; used to begin the arrival sequence, whose state Start
            // or Update has already set.
            PrepareArriveLeaveScreen();

            if (m_DoorEnterAudioClip) { NGUITools.PlaySound(m_DoorEnterAudioClip); }
        }
    }

    public enum ePuppySwitchState
    {
        Default,
        Arriving,
        Returning,
        Leaving,
    }

    //cleans up the current client before it is replaced
    //---------------------------------------------------------------------------------------------
    private void MainClientCleanup()
    {
        // Lets the dog's DogDefinition release its resources before a new client replaces it.
        if (MainClient != null)
        {
            DogDefinition dogDefinition = MainClient.GetComponent<DogDefinition>();
            if (dogDefinition != null)
            {
                dogDefinition.CleanUp();
            }
        }
    }

    public AwardPanelItem.C_PanelAwardInfo CalculateClientAward()
    {
        PlayerLevel.C_LevelData currentLevelData = PlayerLevel.GetCurrentLevelData();

        int valueInCredits = currentLevelData.GetAwardCreditValue(C_AwardInfo.EAwardType.ClientHappiness);
        int valueInXP = currentLevelData.GetAwardXPValue(C_AwardInfo.EAwardType.ClientHappiness);

        float awardModifier = C_AwardInfo.GetAwardModifier(C_AwardInfo.EAwardType.ClientHappiness);

        // The int cast truncates: for example, 150 credits with a modifier of 1.25 gives 187.5,
        // stored as 187.
        valueInCredits = (int)(valueInCredits * awardModifier);
        valueInXP = (int)(valueInXP * awardModifier);

        return new AwardPanelItem.C_PanelAwardInfo(C_AwardInfo.EAwardType.ClientHappiness, null, valueInCredits, valueInXP);
    }

    public AwardPanelItem.C_PanelAwardInfo CalculateParlourAward()
    {
        PlayerLevel.C_LevelData currentLevelData = PlayerLevel.GetCurrentLevelData();

        int valueInCredits = currentLevelData.GetAwardCreditValue(C_AwardInfo.EAwardType.Parlour);
        int valueInXP = currentLevelData.GetAwardXPValue(C_AwardInfo.EAwardType.Parlour);

        float awardModifier = C_AwardInfo.GetAwardModifier(C_AwardInfo.EAwardType.Parlour);

        valueInCredits = (int)(valueInCredits * awardModifier);
        valueInXP = (int)(valueInXP * awardModifier);

        return new AwardPanelItem.C_PanelAwardInfo(C_AwardInfo.EAwardType.Parlour, null, valueInCredits, valueInXP);
    }

    //---------------------------------------------------------------------------------------------
    private void GenerateMainClient(Client.C_Profile baseOn = null)
    {
        // A null result is logged and leaves the current client in place.
        if (m_Generator != null)
        {
            Client newClient = m_Generator.GenerateClient(m_SpawnPos, m_SpawnRot , baseOn);
            if (newClient != null)
            {
                SwitchMainClient(newClient);
            }
            else
            {
                Debug.LogError("Failed to generate a client");
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    private void AssignMainClient(Client _client)
    {
        if (_client != null)
        {
            m_MainClient = _client;
            m_MainClientObj = _client.gameObject;

            // Tagging lets Start's scene check find this object with kMainClientTag.
            m_MainClientObj.tag = kMainClientTag;

            m_rClientName.Value = m_MainClient.Profile.m_Name;
            m_rClientGender.Value = m_MainClient.Profile.m_Gender;
        }
        else
        {
            m_MainClient = null;
            m_MainClientObj = null;

            m_rClientName.Value = string.Empty;
            m_rClientGender.Value = Client.EGenderType.None;
        }
    }

    //---------------------------------------------------------------------------------------------
    private void SwitchMainClient(Client newClient)
    {
        GameObject oldNavigationTarget = null;
        bool bUpdateNavigation = true;

        // The old dog's navigation target is read before its object is destroyed, so the new dog
        // can continue toward the same target.
        if (m_MainClientObj != null)
        {
            if (bUpdateNavigation)
            {
                DogAIController dogAI = null;
                if ((dogAI = MainClient.GetComponent<DogAIController>()) != null)
                {
                    oldNavigationTarget = dogAI.TargetObject;
                }
            }

            m_MainClient = null;
            // m_MainClient is cleared first, so MainClient reads null until AssignMainClient runs.
            Destroy(m_MainClientObj);
        }
        
        AssignMainClient(newClient);

        if (bUpdateNavigation && m_MainClientObj != null && oldNavigationTarget != null)
        {
            DogAIController dogAI = null;
            if ((dogAI = MainClient.GetComponent<DogAIController>()) != null)
            {
                dogAI.GoToTarget(oldNavigationTarget);
            }
        }

        // Saving after every switch keeps the stored profile in step with the live client, or
        // clears the save when no client was assigned.
        Save();
    }

    //---------------------------------------------------------------------------------------------
    public static Ref GetRefOfType(eClientInfoType type)
    {
        // Returns the shared holder for the requested info type, or null for an unknown type;
        // GetDefaultReplacementTagForType gives the matching placeholder token.
        switch (type)
        {
            case eClientInfoType.Name:
            return instance.m_rClientName;
            
            case eClientInfoType.Gender:
            return instance.m_rClientGender;

            default:
            return null;
        }
    }

    //---------------------------------------------------------------------------------------------
    public static string GetDefaultReplacementTagForType(eClientInfoType type)
    {
        switch (type)
        {
            case eClientInfoType.Name:
            return "<name>";

            case eClientInfoType.Gender:
            return "<gender>";

            default:
            return null;
        }
    }

    //---------------------------------------------------------------------------------------------
    public override void RevertSave()
    {
        // Clears the stored profile under kMainClientTag.
        Client.C_Profile.RevertSave(kMainClientTag);
    }

    //---------------------------------------------------------------------------------------------
    public override void Save()
    {
        // With no client, the stored profile is cleared instead, so the next Start generates a
        // fresh client.
        if (m_MainClient != null)
        {
            Client.C_Profile.Save(m_MainClient.Profile, kMainClientTag);
        }
        else
        {
            Client.C_Profile.RevertSave(kMainClientTag);
        }
    }

    private bool m_bGenerateClient = false;

    private Client.C_Profile m_LoadedProfile;

    //---------------------------------------------------------------------------------------------
    public override void Load()
    {
        // Fills m_LoadedProfile through the ref parameter; Start treats null as "no saved client".
        Client.C_Profile.Load(kMainClientTag, ref m_LoadedProfile);
    }


    /// <summary>
    /// Set when a sequence begins and read by OnNavigationStop and the arrive/leave Continue
    /// handler, which resets it to Default.
    /// </summary>
    private ePuppySwitchState m_PuppySwitchState = ePuppySwitchState.Default;

    private GameObject m_MainClientObj;
    private Client m_MainClient;

    /// <summary>
    /// Assigned when the Leaving screen opens; the exit screen's Continue relies on it already
    /// being set.
    /// </summary>
    private AwardPanel m_ClientExitAwardPanel;
}

using UnityEngine;
using System.Collections.Generic;

public abstract class ChoreObjectMain : MonoBehaviour, NavigationListener
{
	public enum EState : int
	{
		Deactive = 0,
		PendingPrepare,
		Preparing,
		Prepared, 
		PendingStart,
		Starting,
		Started,
		PendingEnd,
		Ending,
		Ended,
		PendingRefuse,
		Refusing,
		Refused,
		PendingClose,
		Closing,
		Closed,
	}
	
	// Public.
	public float m_FadeTime = 0.2f;
	public bool m_PrepareAfterUseButton = true;
	public List<C_AwardInfo.C_AwardDef> m_Awards = new List<C_AwardInfo.C_AwardDef>();
	public string m_PrepareGUI = "PrepareTask";
	public string m_ChoreGUI = "ChoreBrushing";
	public string m_ReturnGUI = "Roaming";
	public AudioClip m_Music;
	public float m_MinPoints;
	public string m_RefusalVoUid = string.Empty;
	public bool m_TeleportDogToCorrectPosition = true;
	public CameraTarget m_ChoreCameraTarget;
	public CameraTargetController.ETransitionType m_CameraTrasitionType;
	public CameraTarget m_RefusalCameraTarget;
	public CameraTargetController.ETransitionType m_CameraRefusalTrasitionType;
	public CameraTarget m_ReturnCameraTarget;
	public CameraTargetController.ETransitionType m_CameraReturnTrasitionType;
	
	// Protected.
	protected bool m_InteractionsEnabled;
	protected CameraTargetController m_CameraController;
	protected float m_AllowanceStartValue;
	protected float m_ChoreStartValue;
	protected float m_AddedPoints;
	protected float m_UseCap = 1.0f;
	protected bool m_bRefusingChore;
	protected CameraTarget m_MainCameraTarget;
	protected CameraTargetController.ETransitionType m_MainTrasitionType;
	protected GameObject m_NavigationTarget;
	
	// Private.
	private bool m_bNavigationStopped;
	private bool m_bRefusedVOEventFinished;
	private bool m_bNavNextStopListenerAdded;
	private GameObject m_QuitButton;
	protected ChoreObjectInfo m_ChoreInfo;
	
	public abstract ChoreObjectInfo.EChoreType ChoreType { get; }
	public EState State { get; private set; }
	/// <summary>
	/// Chore state machine driven from Update: each stage has a Pending state that retries its
	/// Attempt call every frame until the virtual begin method returns true, then waits on the
	/// matching Has check before calling the On handler.
	/// </summary>
	public bool IsActive { get { return State == EState.Started; } }
	
	// Complete when the player has awarded themselves the maximum amount of points possible, or we've hit the maximum possible.
	protected virtual bool ChoreComplete { get { return AwardedMaxPoints; } }
	
	// Have we awarded the player the max amount of points for the level?
	protected bool AwardedMaxPoints { get { return m_AddedPoints >= m_UseCap || m_ChoreStartValue + m_AddedPoints >= 1.0f || m_AllowanceStartValue - m_AddedPoints <= 0.0f; } }
	
	// Gets the maximum number of points that can be awarded for doing this chore: the level's use
	// cap and the allowance both bound it.
	protected float MaxAvaliablePoints { get { return Mathf.Min(1.0f - m_ChoreStartValue, Mathf.Min(m_UseCap, m_AllowanceStartValue)); } }

	public ChoreObjectInfo ChoreInfo
	{
		get { return m_ChoreInfo; }
		set { m_ChoreInfo = value; }
	}
	
	// Update should only happen when the state is active.
	public virtual void Start()
	{
		m_CameraController = Camera.main.GetComponent<CameraTargetController>();
		State = EState.Deactive;
		// Disabled until PrepareChore, so Update only runs while a chore is in progress.
		enabled = false;
	}
	
	public virtual void OnClick()
	{
		GameObject goHit = UICamera.lastHit.transform.gameObject;
		
		// Exact name match for the use button, but any name containing "BackButton" counts as
		// quit.
		if(goHit.name.Equals("UseButton"))
			OnUseButtonClick();
		else if(goHit.name.Contains("BackButton"))
			OnUseQuitButtonClick();
	}
	
	public void OnUseButtonClick()
	{
		// Closed is treated like Deactive so a finished chore can be started again.
		if(State == EState.Deactive || State == EState.Closed)
		{
			if(m_PrepareAfterUseButton)
				AttemptPrepare();
		}
	}
	
	public void OnUseQuitButtonClick()
	{
		if(State != EState.Deactive && State != EState.Closed)
			AttemptClose();
	}
	
	// Called by a message when navigation has stopped.
	public virtual void OnNavigationStop(GameObject target)
	{
		// If there's a target...
		if(target == null || m_NavigationTarget == null)
			return;
		
		CameraTargetMarker marker = target.GetComponent<CameraTargetMarker>();
		if(marker == null || m_NavigationTarget != marker.gameObject)
			return;
		
		m_bNavNextStopListenerAdded = false;
		m_bNavigationStopped = true;
		m_NavigationTarget = null;
	}
	
	public bool OnRefuseVOEventEnd(C_VOEventData data)
	{
		m_bRefusedVOEventFinished = true;
		return true;
	}
	
	private void Update()
	{
		switch(State)
		{
		case EState.PendingPrepare:
			AttemptPrepare();
			break;
		case EState.Preparing:
			{
				if(HasPrepared())
				{
					State = EState.Prepared;
					OnPrepared();
				}
			}
			break;
		case EState.PendingStart:
			AttemptStart();
			break;
		case EState.Starting:
			{
				if(HasStarted())
				{
					State = EState.Started;
					OnStarted();
				}
			}
			break;
		case EState.Started:
			ActiveUpdate();
			break;
		case EState.PendingEnd:
			AttemptEnd();
			break;
		case EState.Ending:
			{
				if(HasEnded())
				{
					State = EState.Ended;
					OnEnded();
				}
			}
			break;
		case EState.PendingRefuse:
			AttemptRefuse();
			break;
		case EState.Refusing:
			{
				if(HasRefused())
				{
					State = EState.Refused;
					OnRefused();
				}
			}
			break;
		case EState.PendingClose:
			AttemptClose();
			break;
		case EState.Closing:
			{
				if(HasClosed())
				{
					State = EState.Closed;
					OnClosed();
				}
			}
			break;
		}
	}
	
	private void ConfirmPoints()
	{
		if(ClientManager.HasMainClient)
		{
			// The profile receives the raw total; the m_MinPoints floor below only changes what
			// the award feed shows.
			ClientManager.MainClient.Profile.AwardPoints(ChoreType, m_AddedPoints);
		}
		
		m_AddedPoints = Mathf.Max(m_AddedPoints, m_MinPoints);
		
		// Add award feed points.
		if(AwardFeed.instance != null)
		{
			AwardFeed.instance.AddAwards(m_Awards, m_AddedPoints, ChoreInfo, true);
		}
	}
	
	protected void AwardPoints(float points)
	{
		// Checked before adding, so the last award can overshoot the cap by up to one increment.
		if(AwardedMaxPoints)
			return;
		
		m_AddedPoints += points;
	}

	protected void AttemptPrepare()
	{
		State = PrepareChore() ? EState.Preparing : EState.PendingPrepare;
	}
	
	// Begins your chore.
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'PendingPrepare'.
	// Physical checks in 'HasPrepared' should be checked for once this method completes.
	protected virtual bool PrepareChore()
	{
		// Start updating.
		enabled = true;
		
		if(!ClientManager.HasMainClient)
		{
			Debug.LogError("Preparing a chore without a 'MainClient'");
			return false;
		}
		
		Client client = ClientManager.MainClient;
		bool bRefusedByChoreValue;
		m_ChoreStartValue = client.Profile.GetChoreValue(ChoreType, out bRefusedByChoreValue);
		
		bool bRefusedByAllowance;
		m_AllowanceStartValue = client.Profile.GetAllowanceValue(ChoreType, out bRefusedByAllowance);
		
		// Refusal from either the chore value or the allowance sends the chore down the refusal
		// path with the refusal camera.
		m_bRefusingChore = bRefusedByChoreValue || bRefusedByAllowance;
		m_MainCameraTarget = m_bRefusingChore ? m_RefusalCameraTarget : m_ChoreCameraTarget;
		m_MainTrasitionType = m_bRefusingChore ? m_CameraRefusalTrasitionType : m_CameraTrasitionType;
		
		if(m_MainCameraTarget == null)
		{
			Debug.LogError("Camera target is null. (Refsing: " + m_bRefusingChore + ")");
			return false;
		}
		
		// Go to the camera target.
		if(m_MainCameraTarget != null && m_CameraController != null && !m_CameraController.QueueTarget(m_MainCameraTarget, m_MainTrasitionType, null))
			return false;
		
		// If we teleport the dog to it's marker.
		if(m_TeleportDogToCorrectPosition)
		{
			DogAIController dogAIController = null;
			if(m_MainCameraTarget.m_PlayerMarker != null)
			{
				if((dogAIController = ClientManager.MainClient.GetComponent<DogAIController>()) != null)
				{
					dogAIController.ResetToDefaultState();
					dogAIController.Teleport(m_MainCameraTarget.m_PlayerMarker.gameObject.transform.position, m_MainCameraTarget.m_PlayerMarker.gameObject.transform.rotation, true);
				}
			}
			// A teleport needs no navigation wait (nor does a target without a marker or a dog
			// without a controller, which stays where it is), so HasPrepared can pass on the next
			// check.
			m_bNavigationStopped = true;
		}
		else if(!m_bNavNextStopListenerAdded)
		{
			// Guarded so retries from PendingPrepare do not register the listener twice.
			m_bNavNextStopListenerAdded = true;
			m_bNavigationStopped = false;
			
			DogAIController dogAIController = null;
			if(m_MainCameraTarget.m_PlayerMarker != null && (dogAIController = ClientManager.MainClient.GetComponent<DogAIController>()) != null)
			{
				m_NavigationTarget = m_MainCameraTarget.m_PlayerMarker.gameObject;
				dogAIController.AddNextStopListener(this, false);
			}
			else
			{
				Debug.LogWarning("Couldn't set NavigationListener for a chore because there was no PlayerMarker for '" + m_MainCameraTarget + "'");
				// With no marker to wait for, preparation carries on as if the dog had arrived.
				m_bNavigationStopped = true;
			}
		}
		
		// Switch to the preparing GUI.
		GUIController.SwitchToGroup(m_PrepareGUI);
		return true;
	}
	
	// Checks if you've finished preparing for the chore.
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'Preparing'.
	// Please check physical signs (animations finished, transitions finished, etc.) in this. To set stuff beforehand, use 'PrepareChore'.
	protected virtual bool HasPrepared()
	{
		// Needs the dog arrived, the inspection intro finished and the camera settled; ChoreInfo
		// is set by ChoreObjectInfo.SetActive.
		return m_bNavigationStopped && ChoreInfo.InspectionActive && !m_CameraController.bIsTransitioning;
	}
	
	// Is called once you have finished preparing for the chore.
	protected virtual void OnPrepared()
	{
		State = EState.Prepared;
		
		// If we're refusing right now, forward us to there.
		if(m_bRefusingChore)
			AttemptRefuse();
		
		// Otherwise start as normal.
		else AttemptStart();
	}
	
	protected void AttemptStart()
	{
		State = StartChore() ? EState.Starting : EState.PendingStart;
	}
	
	// Begins your chore.
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'PendingStart'.
	// Physical checks in 'HasStarted' should be checked for once this method completes.
	protected virtual bool StartChore()
	{
		VolumeController.FadeTo(m_Music, m_FadeTime);
		// Points are reset here, not in PrepareChore, so a refused chore never starts a tally.
		m_AddedPoints = 0.0f;
		return true;
	}
	
	// Checks if you've begun your chore.
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'Starting'.
	// Please check physical signs (animations finished, transitions finished, etc.) in this. To set stuff beforehand, use 'StartChore'.
	protected virtual bool HasStarted()
	{
		return true;
	}
	
	// Is called once you have begun your chore.
	protected virtual void OnStarted()
	{
		GUIController.SwitchToGroup(m_ChoreGUI);
		// The level's cap replaces the default 1.0 only once the chore has started.
		m_UseCap = PlayerLevel.GetCurrentLevelData().GetUseCap(ChoreType);
		
		if((m_QuitButton = GUIController.ActiveGroup.FindObject("ChoreBackButton")) == null)
		{
			Debug.LogWarning("Failed to find the ChoreBackButton in the active GUI group");
		}
	}
	
	// Called every frame while the chore is running; ends the chore once it is complete.
	protected virtual void ActiveUpdate()
	{
		if(ChoreComplete)
			AttemptEnd();
	}
	
	// Ends the chore.
	// Physical checks in 'HasEnded' should be checked for once this method completes.
	protected void AttemptEnd()
	{
		State = EndChore() ? EState.Ending : EState.PendingEnd;
	}
	
	// Ends your chore.
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'PendingEnd'.
	// Physical checks in 'HasEnded' should be checked for once this method completes.
	protected virtual bool EndChore()
	{
		GUIController.SwitchToGroup(m_PrepareGUI);
		return true;
	}
	
	// Checks if you've finished completing your chore.
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'Ending'.
	// Please check physical signs (animations finished, transitions finished, etc.) in this. To set stuff beforehand, use 'EndChore'.
	protected virtual bool HasEnded()
	{
		return true;
	}
	
	// Is called once you have ended your chore.
	protected virtual void OnEnded()
	{
		ConfirmPoints();
		AttemptClose();
	}
	
	// Refuses the chore.
	// Physical checks in 'HasRefused' should be checked for once this method completes.
	protected void AttemptRefuse()
	{
		State = RefuseChore() ? EState.Refusing : EState.PendingRefuse;
	}
	
	// Ends your chore. (Refusal)
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'PendingRefuse'.
	// Physical checks in 'HasRefused' should be checked for once this method completes.
	protected virtual bool RefuseChore()
	{
		EVOEventError evt = VOEventController.PlayEvent(m_RefusalVoUid, false, -1);
		switch(evt)
		{
		case EVOEventError.OK:
			{
				m_bRefusedVOEventFinished = false;
				// Completion arrives through the VO finish callback; HasRefused polls the flag it
				// sets.
				VOEventController.OnFinish = OnRefuseVOEventEnd;
			}
			break;
		case EVOEventError.BLOCKED:
			{
				// A blocked event stays in PendingRefuse and is played again next frame.
				return false;
			}
		default:
			{
				// Any other error counts as finished at once, so refusal never stalls on missing
				// audio.
				OnRefuseVOEventEnd(null);
			}
			break;
		}
		
		return true;
	}
	
	// Checks if you've finished refusing your chore.
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'Refusing'.
	// Please check physical signs (animations finished, transitions finished, etc.) in this. To set stuff beforehand, use 'RefuseChore'.
	protected virtual bool HasRefused()
	{
		return m_bRefusedVOEventFinished;
	}
	
	// Is called once you have refused your chore.
	protected virtual void OnRefused()
	{
		AttemptClose();
	}
	
	// Closes the chore.
	// Physical checks in 'HasClosed' should be checked for once this method completes.
	protected void AttemptClose()
	{
		// Closing an active chore ends it first so points are confirmed; OnEnded then closes.
		if(State == EState.Started)
		{
			AttemptEnd();
			return;
		}
		
		State = CloseChore() ? EState.Closing : EState.PendingClose;
	}
	
	// Closes your chore.
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'PendingClose'.
	// Physical checks in 'HasClosed' should be checked for once this method completes.
	protected virtual bool CloseChore()
	{
		// Only go back to the roaming GUI if we're not already beggining an action.
		// I've seen the transitions clash before.
		switch(State)
		{
		case EState.Starting:
		case EState.Started:
		case EState.Refusing:
			return false;
		default:
			break;
		}

		// Return the camera.
		if(m_ReturnCameraTarget != null && m_CameraController != null && !m_CameraController.QueueTarget(m_ReturnCameraTarget, m_CameraReturnTrasitionType, null))
			return false;
	
		GUIController.SwitchToGroup(m_ReturnGUI);
		VolumeController.FadeToMain(m_FadeTime);
		// Clearing the active info must follow the GUI switch back to the return group.
		InspectableObjectManager.ActiveInfo = null;
		return true;
	}
	
	// Checks if you've finished closing your chore.
	// Should return 'true' if it's ready for the next state, or 'false' to remain in 'Closing'.
	// Please check physical signs (animations finished, transitions finished, etc.) in this. To set stuff beforehand, use 'CloseChore'.
	protected virtual bool HasClosed()
	{
		return true;
	}
	
	// Is called once you have closed your chore.
	protected virtual void OnClosed()
	{
		// Stops Update until the next use button press.
		enabled = false;
	}
	
	protected void ToggleClientNavigator(bool bEnable)
	{
		Client client = ClientManager.MainClient;
		DogAIController dogAIController = null;
		if(client != null)
		{
			if((dogAIController = client.GetComponent<DogAIController>()) != null)
			{
				dogAIController.Enable(bEnable);
			}
		}
	}

	protected void SetActiveQuitButton(bool isActive)
	{
		if(m_QuitButton != null)
			m_QuitButton.SetActive(isActive);
	}
}

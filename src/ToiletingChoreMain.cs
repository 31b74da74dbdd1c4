/*
 * Runs the toileting chore as a per-frame state machine. The player swipes right to open a door,
 * the client runs out, sound plays outside and the client returns after m_OutsideTime. A left
 * swipe then closes the door, and points are awarded. Swipes and navigation stops only record a
 * new state, and ActiveUpdate acts on that state each frame. Timed steps are scheduled with Invoke
 * by method name, so renaming OnIdleAnimFinished, DoorOpened, DoorClosed, ClientEnter or
 * OnRunOutAnimFinished silently breaks the sequence. EndChore can hold back HasEnded until an
 * unfinished-chore voice-over finishes.
 */
using UnityEngine;
using System.Timers;

public class ToiletingChoreMain : ChoreObjectMain
{
	public float m_OutsideTime = 1.0f;
	public float m_OutsideSoundVolume = 1.0f;
	public AudioClip m_OutsideSound;
	public AudioClip m_DoorSwipeSound;
	public GameObject m_Door;
	public string m_DoorOpenAnim = "DoorOpen";
	public string m_DoorCloseAnim = "DoorClose";
	public GameObject m_OutsideTargetMarker;
	public GameObject m_InsideTargetMarker;
	public AnimationClip m_OnIdleAnimation;
	public AnimationClip m_RunOutAnim;
	public string m_StartVO = "ChoreWeeStarted";
	public string m_FinishedVO = "ChoreWeeFinished";
	public string m_UnFinishedVO = "ChoreWeeUnfinished";
	Animation m_AnimationCompo;

	private enum EActiveUpdateProcessState
	{
		WaitingForDoorOpenInput,
		WaitingForDoorOpen,
		DoorOpened,
		WaitingForClientExit,
		ClientExited,
		ReEntryInvoked,
		WaitingForClientEntry,
		ClientEntered,
		WaitingForDoorCloseInput,
		WaitingForDoorClose,
		DoorClosed,
		ChoreEnded
	}
	/// <summary>
	/// Current step of the sequence, reset to WaitingForDoorOpenInput by OnStarted.
	/// </summary>
	EActiveUpdateProcessState m_ProcessState;
	GameObject m_UIOpenArrow = null;
	GameObject m_UICloseArrow = null;
	/// <summary>
	/// HasEnded also requires this flag. It is set either at once in EndChore or by the voice-over
	/// finish callback.
	/// </summary>
	bool m_bEndVOEventFinished = false;
	
	public override ChoreObjectInfo.EChoreType ChoreType
	{
		get { return ChoreObjectInfo.EChoreType.Toileting; }
	}

	void ShowOpenArrow(bool bShow)
	{
		if (m_UIOpenArrow != null)
		{
			m_UIOpenArrow.SetActive(bShow);
		}
	}

	void ShowCloseArrow(bool bShow)
	{
		if (m_UICloseArrow != null)
		{
			m_UICloseArrow.SetActive(bShow);
		}
	}
	
	protected override bool StartChore()
	{
		if (!base.StartChore())
		{
			return false;
		}

		// The client's navigator stays off while the idle clip plays; OnIdleAnimFinished turns it
		// back on once the door has closed or the chore has ended.
		ToggleClientNavigator(false);
		
		Client mainClient = ClientManager.MainClient;
		bool bInvoked = false;
		
		if (mainClient != null)
		{
			m_AnimationCompo = mainClient.GetComponentInChildren<Animation>();
			if (m_AnimationCompo != null)
			{
				if (m_OnIdleAnimation != null && m_AnimationCompo[m_OnIdleAnimation.name] != null)
				{
					m_AnimationCompo.CrossFade(m_OnIdleAnimation.name, 0.5f);
					Invoke("OnIdleAnimFinished", m_OnIdleAnimation.length);
					bInvoked = true;
				}
			}
		}

		if (!bInvoked)
		{
			OnIdleAnimFinished();
		}
		return true;
	}
	
	void OnIdleAnimFinished()
	{
		if (m_ProcessState == EActiveUpdateProcessState.WaitingForDoorOpenInput ||
			m_ProcessState == EActiveUpdateProcessState.WaitingForDoorOpen)
		{
			// Rescheduled at the idle clip's length; with no idle clip (StartChore then calls this
			// directly) it is checked again the next frame.
			Invoke("OnIdleAnimFinished", m_OnIdleAnimation != null ? m_OnIdleAnimation.length : 0.0f);
			return;
		}

		// States between door opening and door closing fall through, so the callback stops
		// rescheduling itself there.
		if (m_ProcessState == EActiveUpdateProcessState.DoorClosed || m_ProcessState == EActiveUpdateProcessState.ChoreEnded)
		{
			ToggleClientNavigator(true);
			if (m_ReturnCameraTarget.m_PlayerMarker != null)
			{
				DogAIController aiController = ClientManager.MainClient.GetComponent<DogAIController>();
				if (aiController != null)
				{
					aiController.GoToTarget(m_ReturnCameraTarget.m_PlayerMarker.gameObject);
				}
			}
		}
	}	
	
	protected override void OnStarted()
	{
		base.OnStarted();

		// Missing arrows only log a warning, since ShowOpenArrow and ShowCloseArrow skip null
		// objects.
		if ((m_UIOpenArrow = GUIController.ActiveGroup.FindObject("ToiletingChoreExtras/OpenArrow")) == null)
		{
			Debug.LogWarning("Failed to find the OpenArrow in the active GUI group");
		}
		if ((m_UICloseArrow = GUIController.ActiveGroup.FindObject("ToiletingChoreExtras/CloseArrow")) == null)
		{
			Debug.LogWarning("Failed to find the CloseArrow in the active GUI group");
		}
		
		m_ProcessState = EActiveUpdateProcessState.WaitingForDoorOpenInput;
		ShowOpenArrow(false);
		ShowCloseArrow(false);
	}
	
	protected override bool EndChore()
	{	
		SetActiveQuitButton(true);
		
		// Set before the base call, so late DoorOpened or DoorClosed callbacks find the wrong
		// state and no longer advance the sequence.
		m_ProcessState = EActiveUpdateProcessState.ChoreEnded;
		if (!base.EndChore())
		{
			return false;
		}

		if (!ChoreComplete)
		{
			EVOEventError voError = VOEventController.PlayEvent(m_UnFinishedVO);
			switch (voError)
			{
			case EVOEventError.OK:
				m_bEndVOEventFinished = false;
				// HasEnded stays false until OnEndVOEventEnd runs from this callback.
				VOEventController.OnFinish = OnEndVOEventEnd;
				break;
			case EVOEventError.BLOCKED:
				return false;
			default:
				// Any other error means no clip will play, so the end is marked finished right
				// away.
				OnEndVOEventEnd(null);
				break;
			}
		}
		else
		{
			OnEndVOEventEnd(null);
		}

		return true;
	}

	public bool OnEndVOEventEnd(C_VOEventData data)
	{
		m_bEndVOEventFinished = true;
		return true;
	}

	override protected bool HasEnded()
	{
		return base.HasEnded() && m_bEndVOEventFinished;
	}
	
	public void MESSAGE_OnSwipe(Vector2 inSwipeVec)
	{
		if (!IsActive)
			return;
		
		if (m_ProcessState == EActiveUpdateProcessState.WaitingForDoorOpenInput)
		{
			// Only a rightward swipe opens the door and only a leftward one closes it; swipes in
			// other states are ignored.
			if (inSwipeVec.x > 0.0f)
			{
				OpenDoor();
			}
		}
		else if (m_ProcessState == EActiveUpdateProcessState.WaitingForDoorCloseInput)
		{
			if (inSwipeVec.x < 0.0f)
			{
				CloseDoor();
			}
		}
	}
	
	public override void OnNavigationStop(GameObject target)
	{
		if (!IsActive)
		{
			base.OnNavigationStop(target);
			return;
		}
		
		if (target == null)
			return;
		
		if (m_ProcessState == EActiveUpdateProcessState.WaitingForClientExit)
		{
			// With no marker set, any stop target counts as arrival.
			if (m_OutsideTargetMarker != null && m_OutsideTargetMarker != target)
				return;
			
			m_ProcessState = EActiveUpdateProcessState.ClientExited;
		}
		else if (m_ProcessState == EActiveUpdateProcessState.WaitingForClientEntry)
		{
			if (m_InsideTargetMarker != null && m_InsideTargetMarker != target)
				return;
			
			m_ProcessState = EActiveUpdateProcessState.ClientEntered;
		}
	}
	
	void OpenDoor()
	{
		m_ProcessState = EActiveUpdateProcessState.WaitingForDoorOpen;
		ShowOpenArrow(false);
		SetActiveQuitButton(false);
		
		// Without a door or its clip, DoorOpened runs at once and the sequence carries on in the
		// same frame.
		if (m_Door && m_Door.animation[m_DoorOpenAnim] != null)
		{
			m_Door.animation.Play(m_DoorOpenAnim);
			Invoke("DoorOpened", m_Door.animation[m_DoorOpenAnim].length);
		}
		else
		{
			DoorOpened();
		}
		
		if (m_DoorSwipeSound != null)
		{
			NGUITools.PlaySound(m_DoorSwipeSound, 1.0f);
		}
	}
	
	void DoorOpened()
	{
		VOEventController.PlayEvent(m_StartVO);

		// Advances only if the state is still WaitingForDoorOpen, so an ended chore is not revived
		// by the delayed call.
		if (m_ProcessState == EActiveUpdateProcessState.WaitingForDoorOpen)
		{
			m_ProcessState = EActiveUpdateProcessState.DoorOpened;
		}
	}
	
	void ClientExit()
	{
		// Moving out of DoorOpened here stops ActiveUpdate from calling ClientExit again on the
		// next frame.
		m_ProcessState = EActiveUpdateProcessState.WaitingForClientExit;

		Client client = ClientManager.MainClient;
		bool bInvoked = false;

		if (client != null)
		{
			m_AnimationCompo = client.GetComponentInChildren<Animation>();
			if (m_AnimationCompo != null)
			{
				if (m_RunOutAnim != null && m_AnimationCompo[m_RunOutAnim.name] != null)
				{
					m_AnimationCompo.CrossFade(m_RunOutAnim.name, 0.5f);
					Invoke("OnRunOutAnimFinished", m_RunOutAnim.length);
					bInvoked = true;
				}
			}
		}

		if (!bInvoked)
		{
			OnRunOutAnimFinished();
		}
	}

	void OnRunOutAnimFinished()
	{
		DogAIController aiController = ClientManager.MainClient.GetComponent<DogAIController>();
		if (aiController != null && m_OutsideTargetMarker != null)
		{
			// The dog is moved straight to the outside marker (where one is set) rather than
			// walked there, so ClientExited is set here without waiting for a navigation stop.
			aiController.Teleport(m_OutsideTargetMarker.transform.position, m_OutsideTargetMarker.transform.rotation, true);
		}
		m_ProcessState = EActiveUpdateProcessState.ClientExited;
	}
	
	void ClientEnter()
	{
		m_ProcessState = EActiveUpdateProcessState.WaitingForClientEntry;
		ToggleClientNavigator(true);

		DogAIController aiController = ClientManager.MainClient.GetComponent<DogAIController>();
		if (aiController != null && m_OutsideTargetMarker != null)
		{
			aiController.GoToTarget(m_InsideTargetMarker);
			// The next navigation stop reaches OnNavigationStop, which moves the state to
			// ClientEntered once the inside marker is reached.
			aiController.AddNextStopListener(this, false);
		}
		else
		{
			// Without an AI controller no stop would ever arrive, nor without an outside marker
			// (the dog never left), so entry is completed at once.
			m_ProcessState = EActiveUpdateProcessState.ClientEntered;
		}

		VOEventController.PlayEvent(m_FinishedVO);
	}
	
	void CloseDoor()
	{
		m_ProcessState = EActiveUpdateProcessState.WaitingForDoorClose;
		ShowCloseArrow(false);
		if (m_Door && m_Door.animation[m_DoorCloseAnim] != null)
		{
			m_Door.animation.Play(m_DoorCloseAnim);
			Invoke("DoorClosed", m_Door.animation[m_DoorCloseAnim].length);
		}
		else
		{
			DoorClosed();
		}
		if (m_DoorSwipeSound != null)
		{
			NGUITools.PlaySound(m_DoorSwipeSound, 1.0f);
		}

	}
	
	void DoorClosed()
	{
		// Same guard as DoorOpened: a chore ended while the door was closing stays ended.
		if (m_ProcessState == EActiveUpdateProcessState.WaitingForDoorClose)
		{
			m_ProcessState = EActiveUpdateProcessState.DoorClosed;
		}
	}
	
	protected override void ActiveUpdate()
	{
		base.ActiveUpdate();
		
		switch (m_ProcessState)
		{
		case EActiveUpdateProcessState.WaitingForDoorOpenInput:
			ShowOpenArrow(true);
			break;
		case EActiveUpdateProcessState.DoorOpened:
			ClientExit();
			break;
		case EActiveUpdateProcessState.ClientExited:
			// This runs once, because InvokeReEntry leaves ClientExited straight away.
			NGUITools.PlaySound(m_OutsideSound, m_OutsideSoundVolume);
			InvokeReEntry();
			break;
		case EActiveUpdateProcessState.ClientEntered:
			m_ProcessState = EActiveUpdateProcessState.WaitingForDoorCloseInput;
			break;
		case EActiveUpdateProcessState.WaitingForDoorCloseInput:
			ShowCloseArrow(true);
			break;
		case EActiveUpdateProcessState.DoorClosed:
			// Runs on every frame while the state remains DoorClosed; EndChore sets ChoreEnded,
			// which stops it.
			AwardPoints(MaxAvaliablePoints);
			break;
		default:
			break;
		}
	}
	
	void InvokeReEntry()
	{
		Invoke("ClientEnter", m_OutsideTime);
		m_ProcessState = EActiveUpdateProcessState.ReEntryInvoked;
	}
}

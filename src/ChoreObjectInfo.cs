using UnityEngine;

[ExecuteInEditMode]
public class ChoreObjectInfo : InspectableObjectInfo, NavigationListener
{
	public enum EChoreType : int
	{
		Bathing = 0, 
		Brushing, 
		Toileting, 
		Feeding, 
		
		Max,
	}
	
	public enum EInspectionStates : int
	{
		Deactive = 0, 
		Intro, 
		Active,
		Outro,
	}
	
	public ChoreObjectMain m_ChoreMain;
	public AnimationClip m_IntoInspect;
	public AnimationClip m_IdleInspect;
	public AnimationClip m_OutOfInspect;
	
	private EInspectionStates m_InspectionState;
	private CameraTarget m_DstCameraTarget;
	private EChoreType m_Type;
	private bool m_bRequiresOutro;
	
	private float m_AnimationFadeTime = 0.25f;
	
	public bool InspectionActive { get { return m_InspectionState == EInspectionStates.Active; } }
	/// <summary>
	/// Keyed by the main object's name when one is set, so every info component sharing a main
	/// reports the same key.
	/// </summary>
	public override string GameKey { get { return m_ChoreMain != null ? m_ChoreMain.name : gameObject.name; } }
	
	protected override void Start()
	{
		base.Start();
		
		// Check the 'main' object.
		if(m_ChoreMain == null)
		{
			Debug.LogError("No 'main' object supplied to a ChoreObjectInfo component. Disabling component.");
			// Disabled here because SetActive and OnClick dereference m_ChoreMain without a null
			// check.
			this.enabled = false;
			return;
		}
	}
	
	// Starts this inspectable object.
	public override void SetActive()
	{
		base.SetActive();
		
		// Make sure the 'main' object knows it's this component client.
		m_ChoreMain.ChoreInfo = this;
	}
	
	// Called by a message on touch.
	public override void MESSAGE_OnTouch()
	{
		base.MESSAGE_OnTouch();
		// A back press left from before this touch (while no inspection ran, or during an outro)
		// does not end the inspection it starts.
		m_bRequiresOutro = false;
		
		// If there's no intro animation...
		if(m_IntoInspect == null)
		{
			// Go direct to inspection.
			IntoInspectFinished();
			return;
		}
		
		m_DstCameraTarget = null;
		
		// Use any 'GUIGroupAndCameraTarget' component to determine the target.
		OTS_SetGUIGroupAndCameraTarget groupComp = GetComponent<OTS_SetGUIGroupAndCameraTarget>();
		if(groupComp != null)
		{
			if(groupComp.m_TargetIsPrevious)
			{
				CameraTargetController controller = Camera.main.GetComponent<CameraTargetController>();
				if(controller != null)
					m_DstCameraTarget = controller.PreviousTarget;
			}
			else m_DstCameraTarget = groupComp.m_Target;
		}
		
		// If there's no camera target...
		if(m_DstCameraTarget == null)
			return;
		
		// If there's a marker...
		if(m_DstCameraTarget.m_PlayerMarker != null)
		{
			DogAIController dogAIController = null;
			if((dogAIController = ClientManager.MainClient.GetComponent<DogAIController>()) != null)
			{
				// PlayIntro then waits for OnNavigationStop; with no DogAIController it is called
				// at once with the marker.
				dogAIController.AddNextStopListener(this, false);
			}
			else
			{
				OnNavigationStop(m_DstCameraTarget.m_PlayerMarker != null ? m_DstCameraTarget.m_PlayerMarker.gameObject : null);
			}
		}
		// With no marker there is nothing to wait for: the intro plays at once.
		else OnNavigationStop(null);
	}
	
	// Called by a message when navigation has stopped.
	public virtual void OnNavigationStop(GameObject target)
	{
		// If there's a target...
		if(target != null && m_DstCameraTarget.m_PlayerMarker != null)
		{
			CameraTargetMarker marker = target.GetComponent<CameraTargetMarker>();
			if(marker == null || m_DstCameraTarget.m_PlayerMarker != marker)
				return;
		}
		
		// The navigator stays disabled until OutOfInspectFinished re-enables it.
		ToggleClientNavigator(false);
		PlayIntro();
	}
	
	private void PlayIntro()
	{
		// If we've already intro'ed...
		if (m_InspectionState != EInspectionStates.Deactive)
			return;

		m_InspectionState = EInspectionStates.Intro;

		// Play the intro animation.
		Client mainClient = ClientManager.MainClient;
		bool animIsPresent = false;
		
		if(mainClient != null)
		{
			Animation anim = mainClient.GetComponentInChildren<Animation>();
			if(anim != null)
			{
				if(m_IntoInspect != null && anim[m_IntoInspect.name] != null)
				{
					anim.CrossFade(m_IntoInspect.name, m_AnimationFadeTime);
					// Active is set by timer after the clip length, not by an animation event, so
					// the idle clip queued below is not waited on.
					Invoke("IntoInspectFinished", m_IntoInspect.length);
					animIsPresent = true;
				}
				
				if(m_IdleInspect != null && anim[m_IdleInspect.name] != null)
				{
					anim.CrossFadeQueued(m_IdleInspect.name, m_AnimationFadeTime);
				}
			}
		}
		
		if(!animIsPresent)
			IntoInspectFinished();
	}
	
	private void IntoInspectFinished()
	{
		m_InspectionState = EInspectionStates.Active;
		// A back press during the intro is held in m_bRequiresOutro and replayed here once Active.
		if (m_bRequiresOutro)
			PlayOutro();
	}

	protected override void OnBackButtonClick()
	{
		base.OnBackButtonClick();

		PlayOutro();
	}

	private void PlayOutro()
	{
		if (m_InspectionState != EInspectionStates.Active)
		{
			// Outro is deferred until the intro finishes instead of being dropped.
			m_bRequiresOutro = true;
			return;
		}
		
		m_InspectionState = EInspectionStates.Outro;
		m_bRequiresOutro = false;

		bool animIsPresent = false;
		if(m_OutOfInspect != null)
		{
			Client client = ClientManager.MainClient;
			if(client != null)
			{
				Animation anim = client.GetComponentInChildren<Animation>();
				if (anim != null && anim[m_OutOfInspect.name] != null)
				{
					anim.CrossFade(m_OutOfInspect.name, m_AnimationFadeTime);
					Invoke("OutOfInspectFinished", m_OutOfInspect.length);
					animIsPresent = true;
				}
			}
		}
		
		if(!animIsPresent)
			OutOfInspectFinished();
	}
	
	private void OutOfInspectFinished()
	{
		ToggleClientNavigator(true);
		m_InspectionState = EInspectionStates.Deactive;
	}
	
	public override void OnClick()
	{
		base.OnClick();
		
		if(m_ChoreMain == null)
			return;
		
		m_ChoreMain.OnClick();
	}
	
	private void ToggleClientNavigator(bool bEnable)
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
}

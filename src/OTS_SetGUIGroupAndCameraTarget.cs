/*
 * Touch handlers: OTS_PlaySound plays a clip at a set volume and pitch.
 * OTS_SetGUIGroupAndCameraTarget queues a camera target on the main camera's
 * CameraTargetController; only when that queueing succeeds does it activate any attached
 * inspectable and switch the GUI group. Both act when something else calls MESSAGE_OnTouch.
 */
using UnityEngine;

public class OTS_PlaySound : MonoBehaviour 
{
	public AudioClip m_AudioClip;
	
	public float m_Volume = 1.0f;
	public float m_Pitch = 1.0f;
	
	public void MESSAGE_OnTouch()
	{
		NGUITools.PlaySound(m_AudioClip, m_Volume, m_Pitch);
	}

}


public class OTS_SetGUIGroupAndCameraTarget : MonoBehaviour {

	public bool		                                        m_GroupIsPrevious = false;
	public string                                           m_GroupName;
	public bool		                                        m_TargetIsPrevious = false;
	public CameraTarget                                     m_Target;
    public CameraTargetController.ETransitionType			m_TrasitionType = CameraTargetController.ETransitionType.ETT_Lerp;
	public bool		                                        m_CheckInspectableInfo = false;
    
	private CameraTargetController                          m_Controller;
	
	// Used to ignore clicking, when showing popups on the client
	[HideInInspector]
	public bool m_bIgnoreCamSetOnce = false;
	[HideInInspector]
	public bool m_bIgnoreGUISetOnce = false;

	void Start()
	{
		m_Controller = Camera.main.GetComponent<CameraTargetController>();
		// Disabling the component does not stop MESSAGE_OnTouch being called, so that method
		// checks m_Controller itself.
		if (m_Controller == null)
			enabled = false;
	}

    public void MESSAGE_OnTouch()
    {
		if (m_Controller == null) return;

		if (m_CheckInspectableInfo && !InspectableInfoCheck()) return;

		bool bTransitionSucceeded = true;
		// With m_TargetIsPrevious set, m_Target is ignored and the controller returns to its
		// previous target.
		if (m_TargetIsPrevious)
			bTransitionSucceeded = m_Controller.QueuePreviousTarget(m_TrasitionType);
		else
			bTransitionSucceeded = m_Controller.QueueTarget(m_Target, m_TrasitionType);

		// A refused transition leaves the GUI group and the inspectable untouched, keeping camera
		// and GUI in step.
		if (bTransitionSucceeded)
		{
			InspectableObjectInfo info = gameObject.GetComponent<InspectableObjectInfo>();
			if(info != null)
			{
				if (info.m_SetActiveOnTouch)
					info.SetActive();
				
				// MiniGameInfo is a kind of InspectableObjectInfo, and only those objects get the
				// touch voice event.
				if(info is MiniGameInfo)
					VOEventManager.PlayEvent("MinigameObjectTouched");
			}
            if (m_GroupIsPrevious)
                GUIController.SwitchToPreviousGroup();
            else
				GUIController.SwitchToGroup(m_GroupName);
		}

    }
	
	public bool InspectableInfoCheck()
	{
		InspectableObjectInfo info = GetComponent<InspectableObjectInfo>();
		// Objects without an InspectableObjectInfo count as activatable, so the check passes.
		return (info != null ? info.IsActivatable() : true);
	}
}

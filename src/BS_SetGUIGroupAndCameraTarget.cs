/*
 * On click, queues a camera transition and, if the controller accepts it, switches the GUI group
 * as well. The transition goes to the previous target when m_TargetIsPrevious is set, otherwise to
 * m_Target. The group is either the previous one or m_GroupName. The camera controller is looked
 * up on the main camera at Start, and the component disables itself when there is none.
 */
using UnityEngine;

public class BS_SetGUIGroupAndCameraTarget : MonoBehaviour
{
    public bool m_GroupIsPrevious = false;
    public string m_GroupName = null;

    public bool m_TargetIsPrevious = false;
    public CameraTarget m_Target = null;
    public CameraTargetController.ETransitionType m_TrasitionType = CameraTargetController.ETransitionType.ETT_Lerp;

    private CameraTargetController m_Controller = null;

    [HideInInspector]
    public bool m_bIgnoreCamSetOnce = false;
    [HideInInspector]
    public bool m_bIgnoreGUISetOnce = false;

    void Start()
    {
        m_Controller = Camera.main.GetComponent<CameraTargetController>();

        if (m_Controller == null)
        {
            enabled = false;
        }
    }

    public void OnClick()
    {
        // Stays true when neither the previous-target flag nor a target is set, so only the GUI
        // group changes.
        bool bSwitchGroup = true;
        if(m_TargetIsPrevious)
        {
            bSwitchGroup = m_Controller.QueuePreviousTarget(m_TrasitionType);
        }
        else if(m_Target != null)
        {
            bSwitchGroup = m_Controller.QueueTarget(m_Target, m_TrasitionType, null);
        }

        // A false result from the controller means the camera move was not queued, so the GUI
        // stays on its current group.
        if (bSwitchGroup)
        {
            if (m_GroupIsPrevious)
            {
                GUIController.SwitchToPreviousGroup();
            }
            else
            {
                GUIController.SwitchToGroup(m_GroupName);
            }
        }
    }
}

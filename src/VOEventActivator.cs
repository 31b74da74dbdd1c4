/*
 * Component that gives its list of voice-over priority entries to VOEventController while it is
 * enabled and removes them when it is disabled. It can also zero the client voice-over timer on
 * enable or on drag, swipe or touch input. Each of these has its own flag and works only while
 * VOEventManager reports nothing playing.
 */
using UnityEngine;

public class VOEventActivator : MonoBehaviour
{
    public bool m_StartEnabled = false;
    public bool m_ZeroTimeOnEnable = false;
    public bool m_ZeroTimeOnDrag = false;
    public bool m_ZeroTimeOnSwipe = false;
    public bool m_ZeroTimeOnTouch = false;
    public C_VOEventPriority_Editor[] m_Events;

    ////////////////////////////////

    private void Awake()
    {
        enabled = m_StartEnabled;

        int count = m_Events.Length;
        for(int i = 0; i < count; i++)
        {
            // Owners are set here because Awake runs before OnEnable, so each entry already names
            // this component when it is registered.
            m_Events[i].SetOwner(this);
        }
    }

    ////////////////////////////////

    private void MESSAGE_OnDrag(MobileInput.C_TouchExtended exTouch)
    {
        if(m_ZeroTimeOnDrag && !VOEventManager.Playing)
        {
            ClientManager.ZeroClientVOTimer();
        }
    }

    ////////////////////////////////

    private void MESSAGE_OnSwipe(Vector2 inSwipeVec)
    {
        if(m_ZeroTimeOnSwipe && !VOEventManager.Playing)
        {
            ClientManager.ZeroClientVOTimer();
        }
    }

    ////////////////////////////////

    private void MESSAGE_OnTouch()
    {
        if(m_ZeroTimeOnTouch && !VOEventManager.Playing)
        {
            ClientManager.ZeroClientVOTimer();
        }
    }

    ////////////////////////////////

    private void OnEnable()
    {
        if(m_ZeroTimeOnEnable && !VOEventManager.Playing)
        {
            ClientManager.ZeroClientVOTimer();
        }

        int count = m_Events.Length;
        for(int i = 0; i < count; i++)
        {
            // Entries are registered again every time the component is enabled, and OnDisable
            // removes the same array entries.
            VOEventController.AddPriority(m_Events[i]);
        }
    }

    //------------------------------

    private void OnDisable()
    {
        int count = m_Events.Length;
        for(int i = 0; i < count; i++)
        {
            VOEventController.RemovePriority(m_Events[i]);
        }
    }
}

/*
 * On click, advances the assigned LeaseTimer by the configured days, hours, minutes and seconds.
 */
using UnityEngine;

public class BS_AdvanceLeaseTimer : MonoBehaviour
{
    public LeaseTimer       m_Timer             = null;

    public int              m_Days              = 0;

    public int              m_Hours             = 0;

    public int              m_Minutes           = 0;

    public int              m_Seconds           = 0;

    private void OnClick()
    {
        if( m_Timer != null )
        {
            // The parts are summed, so 1 day and 30 hours advance the timer by 54 hours.
            System.TimeSpan     time    = new System.TimeSpan( m_Days ,
                                                               m_Hours,
                                                               m_Minutes,
                                                               m_Seconds );
            m_Timer.Advance( time );
        }
    }
}

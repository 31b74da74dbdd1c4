/*
 * Records a transition between two dog AI states; DogAIState.FireLink switches state, then calls
 * OnFired, starting a countdown that UpdateActiveTimer reports as a fraction falling from 1 to 0.
 */
using UnityEngine;

/// <summary>
/// A link from one dog AI state to another
/// </summary>
[System.Serializable]
public class DogAIStateLink
{
    [HideInInspector]
    public DogAIState	m_FromState;
    public DogAIState	m_ToState;
    [HideInInspector]
    public int			m_FromStateIndex = -1;
    [HideInInspector]
    public int			m_ToStateIndex = -1;
    [HideInInspector]
    public int			m_LinkIndex = -1;
    private float		m_ActiveTimer = 5.0f;
    private float		m_CurrentTimer = 0.0f;
    private bool		m_IsActive = false;

    /// <summary>
    /// Returns the remaining share of the active window, e.g. 2.5 of 5 seconds left gives 0.5;
    /// returns 0 once it runs out or before any firing.
    /// </summary>
    public float UpdateActiveTimer(float inTime)
    {
        if (m_IsActive)
        {
            m_CurrentTimer -= inTime;
            if (m_CurrentTimer <= 0f)
            {
                m_CurrentTimer = 0f;
                m_IsActive = false;
            }
            return Mathf.Clamp(m_CurrentTimer / m_ActiveTimer, 0f, 1f);
        }
        return 0f;
    }

    public void OnFired()
    {
        m_IsActive = true;
        m_CurrentTimer = m_ActiveTimer;
    }
}

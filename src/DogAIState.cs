using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is the base state class for basic checking etc in the update and base version of the 3 most vital functions updateState, onEnterState and onExitState
/// </summary>
public class DogAIState : MonoBehaviour
{

    //One instance of this in each dog
    protected DogAIController	m_DC;
    protected float				m_TimeSpentInState;
    protected string			m_StateName;
    protected bool				m_IsActive;
    protected bool				m_IsQuickFinishing;
    public float				m_QuickFinishBlendDuration = 0.8f;
    public string StateName
    {
        get
        {
            return m_StateName;
        }
    }
    public bool IsActive
    {
        get
        {
            return m_IsActive;
        }
    }
    [HideInInspector]
    public List<DogAIStateLink> m_Links = new List<DogAIStateLink>();

    public enum eQuickFinishPose
    {
        StandPose,
        WalkPose,
        SleepPose
    };

    /// <summary>
    /// States are driven only through controller calls, and disabling the component does not stop
    /// those calls.
    /// </summary>
    private void Start()
    {
        enabled = false;
    }

    public virtual void InitState(DogAIController inDogAI)
    {
        m_DC = inDogAI;
        // Full type name, including any namespace.
        m_StateName = GetType().ToString();
        CreateLinks();
    }

    public virtual void CreateLinks()
    {
        
    }

    protected void AddLink(DogAIState inToState)
    {
        DogAIStateLink link = new DogAIStateLink();
        link.m_FromState = this;
        link.m_ToState = inToState;
        // The link index equals the link's position in m_Links, which is the index FireLink takes.
        link.m_LinkIndex = m_Links.Count;

        m_Links.Add(link);
    }

    public virtual bool FireLink(int inIndex)
    {
        // An out-of-range index, or a link with no target state, returns false without switching.
        if (inIndex < m_Links.Count && m_Links[inIndex].m_ToState != null)
        {
            m_DC.SwitchState(m_Links[inIndex].m_ToState);
            m_Links[inIndex].OnFired();            
            return true;
        }
        return false;
    }

    public virtual bool OnEnterState(DogAIState inPrevState = null)
    {
        m_IsActive = true;
        m_TimeSpentInState = 0f;
        m_IsQuickFinishing = false;
        return true; //Was able to entered
    }

    public virtual bool OnExitState()
    {
        m_IsActive = false;
        return true; //Was able to exit
    }

    public virtual void UpdateState(float inDeltaTime)
    {
        m_TimeSpentInState += inDeltaTime;
    }

    public virtual void OnAnimStateAtEnd(AnimState inState)
    {
        
    }

    /// <summary>
    /// Default reaction to a tap is a bark. Sleep states add a wake-up on top.
    /// </summary>
    public virtual void OnDogClicked()
    {
        VOEventManager.PlayEvent("Barking", false);
    }

    //Finishes the current animation over the quick finish blend duration. If the dog is sleeping, this is not instant. The inEndPose can match the state being quick finished into, so that the transition is smooth
    public void QuickFinish(eQuickFinishPose inEndPose)
    {
        if (m_DC.BodyAnimSM.CurrentState != null)
        {
            AnimationState currAnim = m_DC.BodyAnimSM.CurrentState.GetActiveAnimation();
            // Remaining seconds = length × (1 − normalizedTime). For example, a 3 s clip at 0.5
            // has 1.5 s left, more than 0.8, so it is blended out. With 0.8 s or less left, the
            // clip just finishes.
            if (currAnim && currAnim.length - currAnim.normalizedTime * currAnim.length > m_QuickFinishBlendDuration)
            {
                m_DC.BodyAnimSM.CurrentState.BlendOutCurrentAnim(m_QuickFinishBlendDuration, inEndPose);
                m_IsQuickFinishing = true;
            }
        }
    }

    /// <summary>
    /// The queue must be non-empty. A queued target closer than m_WalkTransitionDistance (8.555)
    /// ends the walk; a farther one updates the walk target.
    /// </summary>
    public void UpdateTarget()
    {
        if (Vector3.Distance(m_DC.PeekQueuedTarget().transform.position, m_DC.transform.position) < m_DC.m_WalkTransitionDistance)
        {
            m_DC.TargetObject = m_DC.DequeTarget();
            m_DC.SwitchState(m_DC.m_DogStateWalkEnd);
        }
        else
        {
            m_DC.TargetObject = m_DC.DequeTarget();
            m_DC.SwitchState(m_DC.m_DogStateWalkUpdateTarget);
        }
    }
}

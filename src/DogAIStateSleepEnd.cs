using UnityEngine;

/// <summary>
/// This is the first version of the dog's pathfinding state machine. There will be many like this added and then one singular file created incorporating them in the future
/// The idea of the states is first to set up a standard where a state function controls animation, setting root motion values.
/// 
/// </summary>
public class DogAIStateSleepEnd : DogAIState
{
    //This is a very simple state

    public override void CreateLinks()
    {
        AddLink(m_DC.m_DogStateWalkStart);	//Sleep end can go to walk start
    }

    public override bool OnEnterState(DogAIState inPrevState = null)
    {
        if (!base.OnEnterState(inPrevState))
            return false;
        
        // A blend can already have put the body into SleepEnd, so the switch is only forced when
        // it has not.
        if (!m_DC.BodyAnimSM.IsInState("SleepEnd"))
        {	//If the previous state was not into the SleepEnd animation e.g. blended from one state into another, force it here
            m_DC.BodyAnimSM.SwitchToState("SleepEnd", false);
        }
        m_DC.BodyAnimSM.CurrentState.SetActiveAnimData(0, true);
        return true;
    }

    public override void UpdateState(float inDeltaTime)
    {
        base.UpdateState(inDeltaTime);
    }

    /// <summary>
    /// A target set during sleep continues into walk start. Otherwise idle restarts its timer, so
    /// the dog falls asleep again after m_FallAsleepTime.
    /// </summary>
    public override void OnAnimStateAtEnd(AnimState inState)
    {
        if (m_DC.TargetObject != null)
        {	//Go to walk start if there is a target object assigned
            m_DC.SwitchState(m_DC.m_DogStateWalkStart);
        }
        else
        {	//Just go to idle and fall alseep after a wait
            m_DC.SwitchState(m_DC.m_DogStateIdle);
        }
    }

}

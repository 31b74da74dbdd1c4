using UnityEngine;

/// <summary>
/// This is the first version of the dog's pathfinding state machine. There will be many like this added and then one singular file created incorporating them in the future
/// The idea of the states is first to set up a standard where a state function controls animation, setting root motion values.
/// 
/// </summary>
public class DogAIStateSleepStart : DogAIState
{
    //This is a very simple state

	private bool m_DogClicked = false;
    /// <summary>
    /// Stays false here, so a tap only sets m_DogClicked.
    /// </summary>
    private bool m_OnDogClickedQuickFinish = false;

    public override void CreateLinks()
    {
        AddLink(m_DC.m_DogStateSleeping);
		AddLink(m_DC.m_DogStateSleepEnd);
    }

    public override bool OnEnterState(DogAIState inPrevState = null)
    {
        if (!base.OnEnterState(inPrevState))
            return false;
		
		
        // A blend may already be playing SleepStart, so the switch is only forced when it is not.
        if (!m_DC.BodyAnimSM.IsInState("SleepStart"))	//If going from idle to sleep, just go to dog sleep start sleepy anim
		{	//If the previous state was not into the SleepStart animation e.g. blended from one state into another, force it here
        	m_DC.BodyAnimSM.SwitchToState("SleepStart", false);
		}
        m_DC.BodyAnimSM.CurrentState.SetActiveAnimData(0);	//We only need to set the state data here, SwitchToState will start the anim playing with the crossFade blend
        return true;
    }

	public override bool OnExitState()
	{
	    if (!base.OnExitState())
	        return false;
		
		// Cleared on exit so a tap does not carry over to the next time this state is entered.
		m_DogClicked = false;
	
	    return true;
	}

    public override void UpdateState(float inDeltaTime)
    {
        base.UpdateState(inDeltaTime);
    }

    /// <summary>
    /// A target outranks a tap. Both lead to SleepEnd, which then goes to walk start if a target is
    /// set.
    /// </summary>
    public override void OnAnimStateAtEnd(AnimState inState)
    {
        //Finished so sleep
		if(m_DC.TargetObject != null)
		{	//Leave this immediately and go to walk start
			m_DC.SwitchState(m_DC.m_DogStateSleepEnd);
		}
		else if (m_DogClicked)
		{	//Dog was clicked, so wake it up
			m_DC.SwitchState(m_DC.m_DogStateSleepEnd);
		}
		else
		{
			m_DC.SwitchState(m_DC.m_DogStateSleeping);
		}
    }

	/// <summary>
	/// Always barks. Without quick finish, the wake-up happens only when the current clip ends.
	/// </summary>
	public override void OnDogClicked()
	{
        base.OnDogClicked();
        if (m_OnDogClickedQuickFinish)
        {
            QuickFinish(eQuickFinishPose.SleepPose);
        }
        else
        {
            m_DogClicked = true;
        }
	}
}

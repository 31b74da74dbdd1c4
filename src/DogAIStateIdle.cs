using UnityEngine;

/// <summary>
/// This is the first version of the dog's pathfinding state machine. There will be many like this added and then one singular file created incorporating them in the future
/// The idea of the states is first to set up a standard where a state function controls animation, setting root motion values.
/// 
/// </summary>
public class DogAIStateIdle : DogAIState
{
	//This is a very simple state

    public float m_FallAsleepTime = 15.0f;		//The time in seconds after which the dog will transition from falling asleep to sleeping start.
	/// <summary>
	/// Recomputed on every entry from the active GUI group, so the dog never falls asleep while the
	/// "Closet" group is active.
	/// </summary>
	private bool m_FallAsleepEnabled = true;	//Disbales falling asleep for specific games where the dog is active. Currently just for closet/dress-ups				

    public override void CreateLinks()
    {
        AddLink(m_DC.m_DogStateSleepStart);		//Idle can go to sleeping
        AddLink(m_DC.m_DogStateWalkStart);		//Idle can go to walk start
    }

    public override bool OnEnterState(DogAIState inPrevState = null)
    {
        if (!base.OnEnterState(inPrevState))
            return false;

		// GUIController.ActiveGroup must be non-null when idle is entered.
		if( GUIController.ActiveGroup.m_Name == "Closet")
		{
			m_DC.BodyAnimSM.SwitchToState("DressingUpIdle", false);
			m_FallAsleepEnabled = false;
		}
		else
		{
	    	m_DC.BodyAnimSM.SwitchToState("Idle", false);
	        m_DC.BodyAnimSM.CurrentState.SetActiveAnimData(0, false);
			m_FallAsleepEnabled = true;
		}

        return true;
    }

    public override void UpdateState(float inDeltaTime)
    {
        base.UpdateState(inDeltaTime);
    }

    /// <summary>
    /// Decisions wait for the current clip to end. Sleep therefore starts at the first clip end
    /// after 15 s of idling, and a new target also waits for the clip unless idle was quick
    /// finished.
    /// </summary>
    public override void OnAnimStateAtEnd(AnimState inState)
    {
        if (m_DC.TargetObject != null)
        {
            m_DC.SwitchState(m_DC.m_DogStateWalkStart);
        }
        else if (m_FallAsleepEnabled && m_TimeSpentInState > m_FallAsleepTime)
        {
            m_DC.SwitchState(m_DC.m_DogStateSleepStart);
        }
    }
}

using UnityEngine;

/// <summary>
/// This is the first version of the dog's pathfinding state machine. There will be many like this added and then one singular file created incorporating them in the future
/// The idea of the states is first to set up a standard where a state function controls animation, setting root motion values.
/// 
/// </summary>
public class DogAIStateSleeping : DogAIState
{
    //This is a very simple state
    private bool m_DogClicked = false;
    public float m_SleepTimeMin = 2f;
    public float m_SleepTimeMax = 20f;
    /// <summary>
    /// Chosen again on every entry.
    /// </summary>
    private float m_RandomizedSleepTime = 10f;
    private bool m_OnDogClickedQuickFinish = false;

    public override void CreateLinks()
    {
        AddLink(m_DC.m_DogStateSleepEnd);
    }

    public override bool OnEnterState(DogAIState inPrevState = null)
    {
        if (!base.OnEnterState(inPrevState))
            return false;

        if (!m_DC.BodyAnimSM.IsInState("Sleeping"))
        {	//If the previous state was not into the Sleeping animation e.g. blended from one state into another, force it here
            m_DC.BodyAnimSM.SwitchToState("Sleeping", false);
        }
        m_DC.BodyAnimSM.CurrentState.SetActiveAnimData(0);	//We only need to set the state data here, SwitchToState will start the anim playing with the crossFade blend
        // A new duration between 2 and 20 s is drawn on each entry.
        m_RandomizedSleepTime = Random.Range(m_SleepTimeMin, m_SleepTimeMax);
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

    public override void OnAnimStateAtEnd(AnimState inState)
    {
        if (m_DC.TargetObject != null)
        {
            m_DC.SwitchState(m_DC.m_DogStateSleepEnd);
        }
		else if (m_DogClicked)
		{	//Dog was clicked, so wake it up
			m_DC.SwitchState(m_DC.m_DogStateSleepEnd);
		}
        else
        {
            // Checked only at clip ends, so the dog sleeps until the first clip end after the
            // drawn time.
            if (m_TimeSpentInState > m_RandomizedSleepTime)
            {
                m_DC.SwitchState(m_DC.m_DogStateSleepEnd);
            }
        }
    }

    public override void OnDogClicked()
    {
        base.OnDogClicked();
        // The flag is set before any quick finish, so the clip end that follows the blend wakes
        // the dog.
        m_DogClicked = true;
        if (m_OnDogClickedQuickFinish)
        {
            QuickFinish(eQuickFinishPose.SleepPose);
        }
    }
}

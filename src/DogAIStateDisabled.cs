using UnityEngine;

/// <summary>
/// This is the first version of the dog's pathfinding state machine. There will be many like this added and then one singular file created incorporating them in the future
/// The idea of the states is first to set up a standard where a state function controls animation, setting root motion values.
/// 
/// </summary>
public class DogAIStateDisabled : DogAIState
{
    //This is a very simple state

    public override bool OnEnterState(DogAIState inPrevState = null)
    {
        if (!base.OnEnterState(inPrevState))
            return false;

        // Animations stay off for as long as this state is current.
        m_DC.EnableAnimations(false);
        // Only the current target is cleared. Queued targets remain.
        m_DC.SetTargetObject(null);		//Lastly set the target to null, idle doesn't need a target, it won't update it since its null

        return true;
    }

    public override bool OnExitState()
    {
        if (!base.OnExitState())
            return false;
        
        // Animations are turned back on whichever state follows.
        m_DC.EnableAnimations(true);

        return true;
    }

    public override void UpdateState(float inDeltaTime)
    {
        base.UpdateState(inDeltaTime);	
    }
}

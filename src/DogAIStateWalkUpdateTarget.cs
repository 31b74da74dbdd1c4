/*
 * Redirects a walk that is in progress toward a new target. If the new heading is within 22.5
 * degrees, no redirect clip plays: the state switches at once to WalkEnd when the target is inside
 * the transition distance, and to Walking otherwise. Larger headings play the WalkUpdateTarget
 * clip chosen by the same signed 45-degree index as the other walk states. When that clip ends, it
 * runs the same distance checks as WalkStart.
 */
using UnityEngine;

public class DogAIStateWalkUpdateTarget : DogAIState
{	
	#region Main Methods

	public override void CreateLinks()
	{
		AddLink(m_DC.m_DogStateWalking);
		AddLink(m_DC.m_DogStateWalkEnd);
	}

	public override bool OnEnterState(DogAIState inPrevState = null)
	{
		if (!base.OnEnterState(inPrevState))
		{
			return false;
		}
		
		Vector3 dirToTarget = m_DC.TargetObject.transform.position - m_DC.transform.position;
		float angleToTargetWorld = Mathf.Atan2(dirToTarget.x, dirToTarget.z) * Mathf.Rad2Deg;
		float angle = Mathf.DeltaAngle(m_DC.transform.rotation.eulerAngles.y, angleToTargetWorld);
		int angleIndex = Mathf.RoundToInt(Mathf.Abs(angle) / 45f);
		
		// Index 0 means the heading is under 22.5 degrees either way, so the current direction is
		// kept.
		if (angleIndex == 0)
		{
			if (Vector3.Distance(m_DC.TargetObject.transform.position, m_DC.transform.position) < m_DC.m_WalkTransitionDistance)
			{
				// SwitchState is called from inside OnEnterState; the method still returns true
				// afterward.
				m_DC.SwitchState(m_DC.m_DogStateWalkEnd);
			}
			else
			{
				m_DC.SwitchState(m_DC.m_DogStateWalking);
			}
		}
		else
		{
			int animationIndex = angleIndex;
			
			if (animationIndex > 0 && angle < 0)
			{
				// Negative headings map buckets 1 to 4 onto animations 5 to 8, as in WalkStart and
				// WalkEnd.
				animationIndex = animationIndex + 4;
			}
			
			// Change the current walk animation.
			m_DC.BodyAnimSM.SwitchToState("WalkUpdateTarget", false);
			m_DC.BodyAnimSM.CurrentState.SetActiveAnimData(animationIndex, true);
			m_DC.BodyAnimSM.SetCurrentStateSpeed(m_DC.m_WalkSpeedModifier);
		}
		
		return true;
	}

	public override void UpdateState(float inDeltaTime)
    {
        base.UpdateState(inDeltaTime);
	}

	public override void OnAnimStateAtEnd(AnimState inState)
	{
		float distance = Vector3.Distance(m_DC.TargetObject.transform.position, m_DC.transform.position);
		
		// Distance that remains beyond what the end clip needs. It is compared against a walk
		// cycle's length scaled by the long-end limits.
		float distanceFront = distance - m_DC.m_WalkTransitionDistance;
		
		if (m_DC.HasQueuedTarget())
        {
			UpdateTarget();
        }
		// Check if we're going to end on the middle of the next long animation cycle, if we are, play the long end.
		else if (distanceFront < m_DC.m_WalkCycleDistance * m_DC.m_LongEndLimitMin)
		{
			m_DC.SwitchState(m_DC.m_DogStateWalkEnd);
		}
		// Check if we're getting close to the following long interval.
		else if (distanceFront < m_DC.m_WalkCycleDistance * m_DC.m_LongEndLimitMax)
		{
			m_DC.m_DogStateWalkEnd.UseLongAnimation = true;
			// Set before switching so that WalkEnd's OnEnterState picks the long clip.
			m_DC.SwitchState(m_DC.m_DogStateWalkEnd);
		}
		else
		{
        	m_DC.SwitchState(m_DC.m_DogStateWalking);
		}
	}

	#endregion
}

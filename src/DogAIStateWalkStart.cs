/*
 * Starts a walk toward the target. OnEnterState picks a start clip by the signed 45-degree heading
 * bucket, using the same 0 to 8 indexing as WalkEnd. It then spreads the leftover heading, clamped
 * to ±m_RotationFixAngleMax, over the clip's length. When the clip ends, the distance beyond the
 * walk transition distance, compared against fractions of a walk cycle, decides between a short
 * end, a long end, or continued walking.
 */
using UnityEngine;

public class DogAIStateWalkStart : DogAIState
{
	#region Variables
	
	public bool m_DrawDebug = true;
	
	public float m_RotationFixAngleMax = 5.625f;
	
	private float m_RotationFixAngleToFix;
	private float m_RotationFixTimeCurrent;
	private float m_RotationFixLength;
	private float m_PrevAppliedRotationFix;
	
	#endregion
	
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
		
		int animationIndex = angleIndex;
		
		if (animationIndex > 0 && angle < 0)
		{
			animationIndex = animationIndex + 4;
		}
		
		// Play the turn animation
		m_DC.BodyAnimSM.SwitchToState("WalkStart", false);
		m_DC.BodyAnimSM.CurrentState.SetActiveAnimData(animationIndex, true);
		m_DC.BodyAnimSM.SetCurrentStateSpeed(m_DC.m_WalkSpeedModifier);
		
		// Prepare the turn fix.
		m_RotationFixAngleToFix = Mathf.Abs(angle) - (angleIndex * 45f);
		// Example: a target at -50 degrees falls in bucket 1 and uses animation 5, leaving 5
		// degrees that become -5. At -65 degrees the leftover of 20 becomes -20 and is clamped to
		// -5.625.
		m_RotationFixAngleToFix = angle < 0 ? -1 * m_RotationFixAngleToFix : m_RotationFixAngleToFix;
		m_RotationFixAngleToFix = Mathf.Clamp(m_RotationFixAngleToFix, -m_RotationFixAngleMax, m_RotationFixAngleMax);
		
        m_RotationFixLength = m_DC.BodyAnimSM.CurrentState.GetActiveAnimation().length;
		m_RotationFixTimeCurrent = 0;
		m_PrevAppliedRotationFix = 0;
		
		return true;
	}
	
	public override void UpdateState(float inDeltaTime)
    {
        base.UpdateState(inDeltaTime);
		
		// Apply runtime rotation fix calculations.
        m_RotationFixTimeCurrent += inDeltaTime;
        // Lerp clamps its t at 1, so the correction completes at the end of the start clip.
        float rotationFix = Mathf.Lerp(0, m_RotationFixAngleToFix, m_RotationFixTimeCurrent / m_RotationFixLength);
        float rotationToApply = rotationFix - m_PrevAppliedRotationFix;
        m_DC.transform.Rotate(new Vector3(0,rotationToApply,0), Space.Self);
        m_PrevAppliedRotationFix = rotationFix;
		
		if (m_DrawDebug)
		{
			DrawDebug();
		}
	}
	
	public override void OnAnimStateAtEnd(AnimState inState)
	{
		float distance = Vector3.Distance(m_DC.TargetObject.transform.position, m_DC.transform.position);
		
		// Distance that remains once the span kept for the end clip is taken off.
		float distanceFront = distance - m_DC.m_WalkTransitionDistance;

        // A queued target takes priority and is handed to the base class's UpdateTarget.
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
			// Must be set before the switch, because WalkEnd reads this flag in OnEnterState to
			// choose its clip and its desired distance.
			m_DC.m_DogStateWalkEnd.UseLongAnimation = true;
			m_DC.SwitchState(m_DC.m_DogStateWalkEnd);
		}
		else
		{
        	m_DC.SwitchState(m_DC.m_DogStateWalking);
		}
	}
	
	/// <summary>
	/// Draws a blue line from the dog to the target in the Scene view, but only while a target is
	/// set.
	/// </summary>
	void DrawDebug()
	{
		if (m_DC.TargetObject != null)
        {
			Vector3 dogPos = m_DC.transform.position;
			Vector3 targetPos = m_DC.TargetObject.transform.position;

            Debug.DrawLine(dogPos, targetPos, Color.blue);
        }
	}
	
	#endregion
}

/*
 * Turns the dog in place toward a goal heading. OnEnterState measures the signed yaw difference
 * and plays turn animation 0 for a left-or-zero difference or 1 for a negative one. It then
 * spreads a correction of the angle minus 22.5 degrees (or plus, for negative angles) over the
 * clip's length. When the clip ends, the dog reports the target as reached and goes idle.
 */
using UnityEngine;

public class DogAIStateTurnOnSpot : DogAIState
{
	#region Variables

	public enum eTurnTo
	{
		TargetDirection,
		TowardsTarget,
		TowardsCamera
	}

	public eTurnTo m_TurnTo = eTurnTo.TargetDirection;

	private float m_RotationFixAngleToFix;
	private float m_RotationFixTimeCurrent;
	private float m_RotationFixLength;
	private float m_PrevAppliedRotationFix;

	#endregion

	#region Main Methods

	public override void CreateLinks()
	{
		AddLink(m_DC.m_DogStateIdle);
	}

	public override bool OnEnterState(DogAIState inPrevState = null)
	{
		if (!base.OnEnterState(inPrevState))
		{
			return false;
		}
		float angle = 0;
			
		switch (m_TurnTo)
		{
			case eTurnTo.TargetDirection:
				// DeltaAngle gives the shortest signed difference, in -180..180, so a 350 to 10
				// degree turn counts as +20 rather than -340.
				angle = Mathf.DeltaAngle(m_DC.transform.rotation.eulerAngles.y, m_DC.TargetObject.transform.rotation.eulerAngles.y);
				break;
		    
			case eTurnTo.TowardsTarget:
				Vector3 dirToTarget = m_DC.TargetObject.transform.position - m_DC.transform.position;
				// Atan2(x, z) measures the heading from +Z toward +X, the same convention as the
				// transform's Y Euler angle.
				float angleToTargetWorld = Mathf.Atan2(dirToTarget.x, dirToTarget.z) * Mathf.Rad2Deg;
				angle = Mathf.DeltaAngle(m_DC.transform.rotation.eulerAngles.y, angleToTargetWorld);
				break;
		    
			case eTurnTo.TowardsCamera:
				
				break;
		}
		
		int angleIndex = 0;
		
		if (angle >= 0)
		{
			angleIndex = 0;
			// Example: an angle of 60 picks animation 0 and leaves 37.5 degrees to correct; an
			// angle of -10 picks animation 1 and leaves 12.5.
			m_RotationFixAngleToFix = angle - 22.50f;
		}
		else
		{
			angleIndex = 1;
			m_RotationFixAngleToFix = angle + 22.50f;
		}
		
		// Play the turn animation
		m_DC.BodyAnimSM.SwitchToState("TurnOnSpot", false);
		m_DC.BodyAnimSM.CurrentState.SetActiveAnimData(angleIndex, true);

        // Prepare the runtime rotation fix.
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
        // Lerp clamps its t to 0..1, so the correction reaches its full amount at the clip length
        // and then stays there.
        float rotationFix = Mathf.Lerp(0, m_RotationFixAngleToFix, m_RotationFixTimeCurrent / m_RotationFixLength);
        // Only the change since the last frame is applied, so the total rotation added over the
        // turn equals m_RotationFixAngleToFix.
        float rotationToApply = rotationFix - m_PrevAppliedRotationFix;

        m_DC.transform.Rotate(new Vector3(0, rotationToApply, 0), Space.Self);

        m_PrevAppliedRotationFix = rotationFix;
	}

	public override void OnAnimStateAtEnd(AnimState inState)
	{
		m_DC.OnReachedTarget(true);
		m_DC.SwitchState(m_DC.m_DogStateIdle);
	}

	#endregion
}

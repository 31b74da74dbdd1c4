/*
 * Brings a walk to a stop near the target. It picks an end clip by sorting the remaining heading
 * into 45-degree buckets, and can use a longer variant. Over the clip's length it then eases out
 * the heading left over after the bucket and any distance error beyond 1 unit, capped at 5.
 * UseLongAnimation is set by other states before entry and is cleared on exit. When the clip ends,
 * the state moves on to the next queued target, to idle, or to a turn on the spot.
 */
using UnityEngine;

public class DogAIStateWalkEnd : DogAIState
{
	#region Variables
	
	public enum eTurnTo
	{
		TargetDirection,
		TowardsTarget,
		TowardsCamera
	}
	
	public eTurnTo m_TurnTo = eTurnTo.TargetDirection;
	
	private bool m_UseLongAnimation = false;
	
	private float m_FixDuration;
	private float m_FixTimeCurrent;
	private bool m_FixActive = false;
	
	private bool m_WillFixRotationError = false;
	public float m_RotationFixAngleMax = 11.25f;
	private float m_RotationFixError = 0f;
	private float m_PrevAppliedRotationFix = 0f;
	
	private bool m_WillFixPositionError = false;
	/// <summary>
	/// Largest distance correction, in either direction, applied during the end clip.
	/// </summary>
	private float m_PositionFixDistanceMax = 5f;
	/// <summary>
	/// Distance errors of this size or smaller are left uncorrected.
	/// </summary>
	private float m_PositionFixErrorThreshold = 1f;
	private float m_PositionFixError = 0f;
	private Vector3 m_PrevAppliedPositionFix = Vector3.zero;
	private Vector3 m_PositionFixVector = Vector3.zero;
	
	public bool m_PreTurnTowardsTarget = true;
	
	#endregion
	
	#region Accessors
	
	public bool UseLongAnimation
	{
		set
		{
			m_UseLongAnimation = value;
		}
		
		get
		{
			return m_UseLongAnimation;
		}
	}
	
	#endregion
	
	#region Main Methods
	
	public override void CreateLinks()
	{
		AddLink(m_DC.m_DogStateTurnOnSpot);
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
				angle = Mathf.DeltaAngle(m_DC.transform.rotation.eulerAngles.y, m_DC.TargetObject.transform.rotation.eulerAngles.y);
				break;
			
			case eTurnTo.TowardsTarget:
				Vector3 dirToTarget = m_DC.TargetObject.transform.position - m_DC.transform.position;
				float angleToTargetWorld = Mathf.Atan2(dirToTarget.x, dirToTarget.z) * Mathf.Rad2Deg;
				angle = Mathf.DeltaAngle(m_DC.transform.rotation.eulerAngles.y, angleToTargetWorld);
				break;
			
			case eTurnTo.TowardsCamera:
				
				break;
		}
		
		// Coming from Walking, the dog first snaps to face the target's position. The heading that
		// is measured then becomes the gap to the target's own facing, whatever m_TurnTo is set
		// to.
		if (m_PreTurnTowardsTarget && inPrevState == m_DC.m_DogStateWalking)
		{
			Vector3 dirToTarget = m_DC.TargetObject.transform.position - m_DC.transform.position;
			dirToTarget.y = 0f;
			m_DC.transform.rotation = Quaternion.LookRotation(dirToTarget, Vector3.up);
				
			angle = Mathf.DeltaAngle(m_DC.transform.rotation.eulerAngles.y, m_DC.TargetObject.transform.rotation.eulerAngles.y);
		}
		
		// Buckets of 45 degrees: 100 gives 2.22, which rounds to 2. Any magnitude under 22.5 gives
		// 0.
		int angleIndex = Mathf.RoundToInt(Mathf.Abs(angle) / 45f);
		
		int animationIndex = angleIndex;
		
		if (animationIndex > 0 && angle < 0)
		{
			// Negative angles use indices 5 to 8 and positive ones 1 to 4, so -100 selects
			// animation 6; index 0 is shared by both signs.
			animationIndex = animationIndex + 4;
		}
		
		// Play the walk anim
		if (!m_UseLongAnimation)
		{
			m_DC.BodyAnimSM.SwitchToState("WalkEnd", false);
		}
		else
		{
			m_DC.BodyAnimSM.SwitchToState("WalkEndLong", false);
		}
		
		m_DC.BodyAnimSM.CurrentState.SetActiveAnimData(animationIndex, true);
		m_DC.BodyAnimSM.SetCurrentStateSpeed(m_DC.m_WalkSpeedModifier);
		
		// Rotation Error.
		m_RotationFixError = Mathf.Abs(angle) - (angleIndex * 45f);
		//Now check if it's within the correctable range.
		if (Mathf.Abs(m_RotationFixError) < m_RotationFixAngleMax)
		{
			m_WillFixRotationError = true;
			m_RotationFixError = angle < 0 ? -m_RotationFixError : m_RotationFixError;
			m_PrevAppliedRotationFix = 0;
		}
		else
		{
			m_WillFixRotationError = false;
		}
		
		// Position Error
		Vector3 dirToTargetRaw = m_DC.TargetObject.transform.position - m_DC.transform.position;
		
		float distToTargetFull = dirToTargetRaw.magnitude;
		
		float desiredDist = m_UseLongAnimation ? m_DC.m_WalkEndLongDistance : m_DC.m_WalkTransitionDistance;
		
		// Positive when the dog is farther from the target than the end clip expects to cover,
		// negative when it is closer.
		float distError = (distToTargetFull - desiredDist);
		
		//Now check if it's within the correctable range.
		if (Mathf.Abs(distError) > m_PositionFixErrorThreshold)
		{
			// Example: a distance of 8 with 2 desired gives an error of 6, capped to 5. The fix
			// vector is then 5/8 of the offset to the target, which is 5 units toward it.
			m_PositionFixError = Mathf.Min(Mathf.Abs(distError), m_PositionFixDistanceMax);
			
			if (distError < 0)
			{
				m_PositionFixError *= -1;
			}
			
			if (Mathf.Abs(m_PositionFixError) > m_PositionFixErrorThreshold)
			{
				m_WillFixPositionError = true;
				m_PrevAppliedPositionFix = Vector3.zero;
				m_PositionFixVector = (m_DC.TargetObject.transform.position - m_DC.transform.position) * (m_PositionFixError / distToTargetFull);
			}
		}
		else
		{
			m_WillFixPositionError = false;
		}
		
		// If one of the above will happen, prepare the fix.
		if (m_WillFixRotationError || m_WillFixPositionError)
		{
			m_FixTimeCurrent = 0;
			// Both corrections use the active clip's length as their duration, so they finish as
			// the clip ends.
			m_FixDuration = m_DC.BodyAnimSM.CurrentState.GetActiveAnimation().length;
			m_FixActive = true;
		}
		else
		{
			m_FixActive = false;
		}
		
		return true;
	}
	
	public override bool OnExitState()
	{
		if (!base.OnExitState())
		{
			return false;
		}
		
		// Cleared so that a long end chosen for one stop does not carry over to the next entry.
		UseLongAnimation = false;
		
		return true;
	}
	
	public override void UpdateState(float inDeltaTime)
    {
        base.UpdateState(inDeltaTime);
		
		if (m_FixActive)
		{
			m_FixTimeCurrent += inDeltaTime;
			
			// Lerp clamps this ratio at 1, so once the duration has passed no further correction
			// is added.
			float lerp = m_FixTimeCurrent / m_FixDuration;
			
			// Change the rotation to match the locomotion.
			if (m_WillFixRotationError)
			{
				float rotationFix = Mathf.Lerp(0, m_RotationFixError, lerp);
				// Only the change since the previous frame is applied, so the total rotation
				// equals m_RotationFixError.
				float rotationToApply = rotationFix - m_PrevAppliedRotationFix;
				
				m_DC.transform.Rotate(new Vector3(0,rotationToApply,0), Space.Self);
				
				m_PrevAppliedRotationFix = rotationFix;
			}
			
			// Change the position to match the input.
			if (m_WillFixPositionError)
			{
				Vector3 newPositionFix = Vector3.Lerp(Vector3.zero, m_PositionFixVector, lerp);
				// Same delta approach as for rotation: the sum of all applied steps equals
				// m_PositionFixVector.
				Vector3 positionToApply = newPositionFix - m_PrevAppliedPositionFix;
				
				m_DC.transform.position += positionToApply;
				
				m_PrevAppliedPositionFix = newPositionFix;
			}
		}
    }
	
	public override void OnAnimStateAtEnd(AnimState inState)
	{
		if (m_DC.HasQueuedTarget())
		{
			m_DC.TargetObject = m_DC.DequeTarget();
			m_DC.SwitchState(m_DC.m_DogStateWalkStart);
		}
		else if (m_WillFixRotationError)
		{
			m_DC.OnReachedTarget(true);
			m_DC.SwitchState(m_DC.m_DogStateIdle);
		}
		else
		{
			// The leftover heading was too large to ease out, so a turn on the spot finishes the
			// job.
			m_DC.SwitchState(m_DC.m_DogStateTurnOnSpot);
		}
	}
	
	#endregion
}

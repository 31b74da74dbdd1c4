/*
 * Moves the dog along a cubic Bézier curve in the XZ plane. The curve starts along the current
 * facing and ends short of the target by the end clip's distance. The walk time is set to a whole
 * number of walk cycles, and the speed is derived from it so that steps match distance. After the
 * curve time runs out, the dog keeps moving straight at that speed. It flags arrival near the
 * curve's end, and the walk clip's loop end hands over to WalkEnd once arrival is flagged.
 */
using UnityEngine;

public class DogAIStateWalking : DogAIState
{
	#region Variables
	
	public bool m_DrawDebug = true;
	
    /// <summary>
    /// Distance from the curve's end point at which arrival is flagged.
    /// </summary>
    public float m_TargetReachedDistance = 4.5f;
	
    private bool m_HasReachedTarget = false;
	
    private float m_DistanceToTarget;
	
    private float m_CurrentWalkSpeed;
    
    private Vector3 m_TargetDirection;
    
    private float m_CurveTime;

    private Vector3 m_ForwardPosition;
    private Vector3 m_StartPosition;
    
    private float m_RemainingArrivalDeltaAngle;
    
    private int m_CurrentWalkAnimCycle;
    private int m_WalkAnimCyclesCount;
    private string m_WalkingAnimationName = "walk_FAST";
    
    private Vector3 m_NewTargetPosition;
    
    private float m_WalkDuration;
    
    private float m_AnimationSpeedAdjuster;
    
    private Bezier2D m_Bezier;
    
    /// <summary>
    /// Fraction of the last leg placed at p2; small values keep the approach to the end nearly
    /// straight from p1.
    /// </summary>
    public float m_BezierStraightenLevel = 0.1f;
    /// <summary>
    /// Fraction of the usable distance that p1 is pushed along the current facing; larger values
    /// give a wider turn out.
    /// </summary>
    public float m_BezierRoundnessLevel = 0.33f;
    
    private Transform m_DogTransform;
	
	#endregion
	
	#region Accessors

    public bool HasReachedTarget
    {
        get
        {
            return m_HasReachedTarget;
        }
        set
        {
            m_HasReachedTarget = value;
        }
    }
    public string WalkingAnimationName
    {
        get
        {
            return m_WalkingAnimationName;
        }
    }

	#endregion
	
	#region Main Methods

	public override void CreateLinks()
	{
		AddLink(m_DC.m_DogStateWalkEnd);
	}

	public override bool OnEnterState(DogAIState inPrevState = null)
	{
		if (!base.OnEnterState(inPrevState))
		{
			return false;
		}
		
        m_DogTransform = m_DC.transform;

        m_HasReachedTarget = false;
		
		m_DC.BodyAnimSM.SwitchToState("Walking", false);

        CreateCurveToTarget();
		
		m_CurrentWalkAnimCycle = 0;
		
		return true;
	}
    
    /// <summary>
    /// Example: starting at the origin facing +Z, with the target at (0,0,10), a radius of 2 and a
    /// roundness of 0.33, p1 is at z 2.64. The 7.36 remaining is shortened by 2 to 5.36, which puts
    /// p3 at z 8 and p2 at z 3.176.
    /// </summary>
    public void CreateBezier(Vector3 inStartPos, Vector3 inTargetPos, float inTargetRadius)
    {
        if (m_Bezier == null)
        {
            m_Bezier = new Bezier2D();
            m_Bezier.BezierPlane = Bezier2D.eBezierPlane.xz;
        }

        // Compute the P0 and P1 points of the curve.
        Vector3 startToTarget = inTargetPos - inStartPos;
        m_Bezier.p0 = inStartPos;
        // Placing p1 along the current facing makes the curve leave tangent to the direction the
        // dog already faces.
        m_Bezier.p1 = m_Bezier.p0 + (m_DogTransform.rotation * Vector3.forward) * (startToTarget.magnitude - inTargetRadius) * m_BezierRoundnessLevel;

        // Compute P2 and P3.
        Vector3 p1ToTarget = inTargetPos - m_Bezier.p1;
        float p1ToTarget_Dist = p1ToTarget.magnitude;
        // Shortens the p1 to target vector by the radius, so p3 ends that far short of the target
        // along the line from p1.
        Vector3 p1dToTarget_NoTarget = p1ToTarget * (p1ToTarget_Dist - inTargetRadius) / p1ToTarget_Dist;
        m_Bezier.p2 = m_Bezier.p1 + (p1dToTarget_NoTarget * m_BezierStraightenLevel);
        m_Bezier.p3 = m_Bezier.p1 + p1dToTarget_NoTarget;

        m_CurveTime = 0;
        m_NewTargetPosition = m_Bezier.p3;
        // Height is zeroed so that the arrival check is measured against a ground-level point.
        m_NewTargetPosition.y = 0;
    }

    public void CreateCurveToTarget()
    {
        CreateBezier(m_DogTransform.position, m_DC.TargetObject.transform.position, m_DC.m_WalkTransitionDistance);

        float curveLength = m_Bezier.CurveLength();

        float cycles = curveLength / m_DC.m_WalkCycleDistance;

        // For a curve of at least one cycle this is the fractional part: 13 units at 4 per cycle
        // gives 3.25 and a mod of 0.25.
        float mod = cycles % ((int)(cycles));

        // Ending partway through a cycle inside the long-end window rebuilds the curve with the
        // long end distance and truncates the cycle count instead of rounding it.
        if (mod > m_DC.m_LongEndLimitMin && mod < m_DC.m_LongEndLimitMax)
        {
            // Compute again with more space between the end of the bezier and the targetpoint.
            CreateBezier(m_DogTransform.position, m_DC.TargetObject.transform.position, m_DC.m_WalkEndLongDistance);

            curveLength = m_Bezier.CurveLength();

            m_DC.m_DogStateWalkEnd.UseLongAnimation = true;

            cycles = curveLength / m_DC.m_WalkCycleDistance;

            m_WalkAnimCyclesCount = (int)(cycles);
        }
        else
        {
            m_DC.m_DogStateWalkEnd.UseLongAnimation = false;

            m_WalkAnimCyclesCount = Mathf.RoundToInt(cycles);
        }

        // Compute Walk Duration
        m_WalkDuration = (Mathf.Max(m_WalkAnimCyclesCount, 1) * m_DC.BodyAnimSM.animation[m_WalkingAnimationName].length) / m_DC.m_WalkSpeedModifier;

        // Compute the walk speed.
        m_CurrentWalkSpeed = curveLength / m_WalkDuration;
        
        // Set Walk Animation Speed.
		m_DC.BodyAnimSM.CurrentState.SetActiveAnimData(0, true);
		m_DC.BodyAnimSM.SetCurrentStateSpeed(m_DC.m_WalkSpeedModifier);
    }
    
	public override bool OnExitState()
	{
		if (!base.OnExitState())
		{
			return false;
		}
		
		return true;
	}
	
	public override void UpdateState(float inDeltaTime)
    {
        base.UpdateState(inDeltaTime);
        
        m_CurveTime += inDeltaTime;
		if (m_CurveTime <= m_WalkDuration)
		{
	        // The curve parameter is elapsed time over the total duration, so progress runs from 0
	        // to 1.
	        m_DogTransform.position = m_Bezier.Evaluate((m_CurveTime / m_WalkDuration));
	        
	        Vector3 lookAtAhead;
	        
	        // Faces a point 0.01 s ahead on the curve; in the last 0.01 s the target itself is
	        // used instead.
	        if (m_CurveTime + 0.01f < m_WalkDuration)
	        {
	        	lookAtAhead = m_Bezier.Evaluate((m_CurveTime + 0.01f) / m_WalkDuration);
	        }
	        else
	        {
	        	lookAtAhead = m_DC.TargetObject.transform.position;
	        }
	        
	        lookAtAhead.y = 0;
	        
	        Vector3 dir = lookAtAhead - m_DogTransform.position;
        	dir.y = 0;
	        dir.Normalize();
	        // Both points lie at zero height, so this is a rotation about the Y axis only.
	        m_DogTransform.rotation = Quaternion.FromToRotation(Vector3.forward, dir);

		}
		else
		{
			Vector3 dir = m_DogTransform.rotation * Vector3.forward;
			dir.Normalize();
			
			// Once past the curve's duration, the dog walks straight ahead at the same speed, with
			// no vertical movement.
			Vector3 step = dir * m_CurrentWalkSpeed * inDeltaTime;
			step.y = 0;
			m_DogTransform.position += step;
		}
        
        // Compute the distance to the target.
        m_DistanceToTarget = Vector3.Distance(m_DogTransform.position, m_NewTargetPosition);

        // Check to see if we've reached our destination.
        if (m_DistanceToTarget <= m_TargetReachedDistance)
        {
            // Stays true until the next OnEnterState or the setter clears it, even if the dog
            // later moves away.
            m_HasReachedTarget = true;
        }
        
		if (m_DrawDebug)
		{
			DrawDebug();
		}
	}
	
	public override void OnAnimStateAtEnd(AnimState inState)
	{
		// Called each time the looping walk clip completes. Without a queued target or a flagged
		// arrival, the state stays in Walking and the clip keeps looping.
		m_CurrentWalkAnimCycle++;
		
        if (m_DC.HasQueuedTarget())
        {
			UpdateTarget();
        }
        else if (m_HasReachedTarget)
        {
            m_DC.SwitchState(m_DC.m_DogStateWalkEnd);
        }
	}
    
	void DrawDebug()
	{
        // Warns and returns early when no target is set; otherwise it draws a black line to the
        // target and the current curve.
        if (m_DC.TargetObject == null)
        {
            Debug.LogWarning("Trying to draw debug line to TargetObject but it's null!");
            return;
        }
        
        Vector3 dogPos = m_DogTransform.position;
        Vector3 targetPos = m_DC.TargetObject.transform.position;
        Debug.DrawLine(dogPos, targetPos, Color.black);

        if (m_Bezier != null)
        {
            m_Bezier.DrawCurve();
        }
	}

	#endregion
}

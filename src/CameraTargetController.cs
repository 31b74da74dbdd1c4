/*
 * Moves a Camera between CameraTarget objects through a queue of CameraTargetInfo entries; a
 * non-empty queue means a transition is in progress. SetTarget starts a transition only when idle,
 * and QueueTarget appends up to m_MaxQueueSize. Swipe messages pick the left or right neighbour of
 * the last queued target, or else of the current target. Each Update either snaps to the head or
 * blends to it over m_Duration seconds through CameraTarget.LerpConfigureCamera. On completion the
 * head is dequeued, becomes current, is applied with ConfigureCamera, and its state becomes
 * Assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraTargetController : MonoBehaviour
{
	/// <summary>
	/// Pairs a target with its transition type and an optional callback that is told of each state
	/// change.
	/// </summary>
	public class CameraTargetInfo
	{
		private ECameraTargetState m_State;
		public CameraTarget Target;
		public ETransitionType Type;
		public delegate void StateChangeFoo(ECameraTargetState src, ECameraTargetState dst);
		public StateChangeFoo m_StateChangeCallback;
		
		public CameraTargetInfo(CameraTarget target, ETransitionType type, StateChangeFoo callback = null)
		{
			// m_State already defaults to UnAssigned, so this call changes nothing and fires no
			// callback.
			this.State = ECameraTargetState.UnAssigned;
			Target = target;
			Type = type;
			m_StateChangeCallback = callback;
		}
		
		public ECameraTargetState State
		{
			get{ return m_State; }
			set
			{
				// Setting the same state again does not call the callback; the callback sees the
				// old state before m_State is updated.
				if(m_State != value)
				{
					OnStateChange(value);
				}
			}
		}
		
		private void OnStateChange(ECameraTargetState toState)
		{
			if(m_StateChangeCallback != null)
			{
				m_StateChangeCallback.Invoke(m_State, toState);
			}
			m_State = toState;
		}
				
		/// <summary>
		/// A bare CameraTarget converts to a Lerp entry with no callback.
		/// </summary>
		public static implicit operator CameraTargetInfo( CameraTarget target )
		{
			return new CameraTargetInfo( target, ETransitionType.ETT_Lerp );
		}
		
		public static implicit operator CameraTarget( CameraTargetInfo targetAndType )
		{
			return targetAndType.Target;	
		}
	}
	
	public enum ETransitionType
	{
		ETT_Snap = 0,
		ETT_Lerp = 1,
	}
	
	public enum ECameraTargetState
	{
		UnAssigned	 = 0,
		Queued	 	 = 1,
		LerpingIn_Under = 2,
		LerpingIn_Over = 3,
		Assigned 	 = 4,
	}
	
	public const ETransitionType m_kDefaultTransitionType = ETransitionType.ETT_Lerp;
	
	/// <summary>
	/// QueueTarget refuses once the queue holds this many entries; SetTarget does not check it.
	/// </summary>
	public int m_MaxQueueSize = 1;
	
	public CameraTarget m_StartTarget;
	public bool m_InverseSwipe = true;
	public float m_MinSwipeAngle = 45;
	
	public AudioClip m_SwipeAudioClip;
	
	// Transition between targets
	public float m_Duration = 1.0f;
    public float m_AccelerationExpo = 2.0f;
    public float m_DecelerationExpo = 2.0f;
	
	// Volume and pitch of the swipe sound and any other client sounds.
	public float m_Volume = 1.0f;
	public float m_Pitch = 1.0f;
	
	// Important events that need to happen in the middle of a lerp
	public float m_LerpTipAmt = 0.5f;
	public float m_LerpTellDogToMoveAmt = 0.5f;
	
	private Camera m_CameraComponent;
	
	private CameraTarget m_CurrentTarget = null;
	private CameraTarget m_PreviousTarget = null;
	
	/// <summary>
	/// Last target enqueued, reset to null when the queue empties, so successive swipes chain from
	/// it.
	/// </summary>
	private CameraTarget m_TargetQueueEnd = null;
	private Queue<CameraTargetInfo> m_TargetQueue = new Queue<CameraTargetInfo>();
	/// <summary>
	/// Linear progress, from 0 to 1, of the head transition; it is eased before use.
	/// </summary>
	private float m_LerpAmt = 0;
	
	private LayerMask m_TouchableLayers = -1;

	public CameraTarget PreviousTarget
	{
		// During a transition, the target being left is still m_CurrentTarget, so that is returned
		// as "previous".
		get { return ( bIsTransitioning ) ? m_CurrentTarget : m_PreviousTarget; }
	}
	
	public CameraTarget CurrentTarget
	{
		get { return m_CurrentTarget; }
	}
	
	public CameraTargetInfo NextTargetInfo
	{
		// Queue.Peek throws on an empty queue, so call this only while bIsTransitioning.
		get { return m_TargetQueue.Peek(); }
	}
	
	public CameraTarget NextTarget
	{
		get { return m_TargetQueue.Peek().Target; }
	}
	
	public bool bIsTransitioning
	{
		get { return m_TargetQueue.Count > 0; }
	}
	
	public LayerMask TouchableLayers 
	{
		get{ return m_TouchableLayers; }
		
		set{ m_TouchableLayers = value; }
	}
	
	public bool SetTarget( CameraTarget target, ETransitionType trasitionType = m_kDefaultTransitionType, CameraTargetInfo.StateChangeFoo callback = null )
	{
		if ( target == null || bIsTransitioning )
		{
			return false;
		}
		
		m_TargetQueue.Clear();
		
		CameraTargetInfo info = new CameraTargetInfo(target, trasitionType, callback);
		m_TargetQueue.Enqueue( info );
		
		m_TargetQueueEnd = target;
		
		// Set after enqueueing so the callback reports UnAssigned → Queued.
		info.State = ECameraTargetState.Queued;
		
		return true;
	}
	
	public bool QueueTarget( CameraTarget target, ETransitionType trasitionType = m_kDefaultTransitionType, CameraTargetInfo.StateChangeFoo callback = null )
	{
		if ( target == null || m_TargetQueue.Count >= m_MaxQueueSize )
		{
			return false;
		}
		
		CameraTargetInfo info = new CameraTargetInfo(target, trasitionType, callback);
		m_TargetQueue.Enqueue( info );
		
		m_TargetQueueEnd = target;
		
		info.State = ECameraTargetState.Queued;
		
		return true;
	}
	
	public bool SetPreviousTarget( ETransitionType trasitionType = m_kDefaultTransitionType )
	{
		return SetTarget( PreviousTarget, trasitionType, null );
	}
	
	public bool QueuePreviousTarget( ETransitionType trasitionType = m_kDefaultTransitionType )
	{
		return QueueTarget( PreviousTarget, trasitionType, null );
	}
	
	/// <summary>
	/// Jumps straight to the head target and discards any later queued entries. ConfigureCamera
	/// then sets all values, and the lerp progress is reset.
	/// </summary>
	public bool ForceFinishTransition()
	{
		CameraTarget target = bIsTransitioning ? NextTarget : null;
		if ( target )
		{
			CameraTargetInfo info = NextTargetInfo;
			m_TargetQueue.Clear();
			m_TargetQueueEnd = null;
		
			m_CurrentTarget.OnCameraLeaveTarget( m_CameraComponent );
			m_PreviousTarget = m_CurrentTarget;
			m_CurrentTarget = target;
			m_CurrentTarget.ConfigureCamera( m_CameraComponent );
			m_LerpAmt = 0.0f;
			
			info.State = ECameraTargetState.Assigned;
			
			return true;
		}
		
		return false;
	}
	
	// Use this for initialization
	private void Start()
	{
		if ( ( m_CameraComponent = GetComponent<Camera>() ) == null )
		{
			Debug.LogError("Cannot use a CameraTargetController on a GameObject that has no Camera component.");
			this.enabled = false;
			return;
		}
		
		// m_CurrentTarget is still null, so the first Update applies this target at once without
		// blending.
		SetTarget( m_StartTarget );
	}
	
	// Update is called once per frame
	private void Update()
	{
		// Update Camera transition if needed
		if ( m_TargetQueue.Count > 0 )
		{
			TrasitionToTargetHead();
		}
	}
	
	private void TrasitionToTargetHead()
	{
		// With no current target there is nothing to blend from, so the head is applied directly
		// whatever its type.
		if ( m_CurrentTarget == null  )
		{
			CameraTargetInfo info = m_TargetQueue.Dequeue();
			
			m_CurrentTarget = info.Target;
			
			m_CurrentTarget.ConfigureCamera( m_CameraComponent );
			m_CurrentTarget.TellDogToMove();
			
			info.State = ECameraTargetState.Assigned;

			return;
		}
		
		if ( NextTarget != null )
		{
			bool bTransitionComplete = false;
			float lerpAmt = m_LerpAmt;
			
			switch( NextTargetInfo.Type )
			{
			case ETransitionType.ETT_Lerp:
				
				// Determine new lerp amount, and ease it.
				m_LerpAmt += (1.0f / m_Duration) * Time.deltaTime;
                lerpAmt = EaseInOut01(m_LerpAmt, m_AccelerationExpo, m_DecelerationExpo);
				
				// Did the transition move us past the amount needed to configure our destination camera?
				if ( m_LerpAmt < 1.0f )
				{
					// No: Keep transitioning
					NextTargetInfo.State = ( lerpAmt < m_LerpTipAmt ) ? ECameraTargetState.LerpingIn_Under : ECameraTargetState.LerpingIn_Over;
					
					CameraTarget.LerpConfigureCamera( m_CameraComponent, m_CurrentTarget, NextTarget, lerpAmt, m_LerpTipAmt, m_LerpTellDogToMoveAmt );
				}
				else
					// Yes: CameraTarget on top of queue becomes our current CameraTarget.
				{
					bTransitionComplete = true;
					
					m_LerpAmt = 0;
				}
				break;
				
				
			case ETransitionType.ETT_Snap:
				bTransitionComplete = true;
				NextTarget.TellDogToMove();
				break;
			}
			
			// Begin linked list change operations
			if ( bTransitionComplete )
			{
				CameraTargetInfo info = m_TargetQueue.Dequeue();
				m_PreviousTarget = m_CurrentTarget;
				m_CurrentTarget = info.Target;

				
				// With the queue empty, the next swipe chains from m_CurrentTarget instead.
				if ( m_TargetQueue.Count == 0 )
				{
					m_TargetQueueEnd = null;
				}
				
				m_CurrentTarget.TellDogToMove();
				
				m_CurrentTarget.ConfigureCamera( m_CameraComponent );
				
				info.State = ECameraTargetState.Assigned;
			}
		}
	}
	
	private float EaseInOut01(float t, float a, float d)
	{
		// Uses two power curves that meet at t = 0.5. With a = d = 2: t 0.25 → 0.125, t 0.5 → 0.5,
		// t 0.75 → 0.875.
		return (t < 0.5f) ? Mathf.Pow(t*2.0f, a) * 0.5f : 1.0f - Mathf.Pow((1.0f-t)*2.0f, d) * 0.5f; 
	}
	
	
	//
	// Client messages
	//
	
	/// <remarks>Alert message sent from the current client</remarks>
	private void MESSAGE_OnSwipe(Vector2 swipeVec)
	{
		// Get the angle from this vector to the X axis
		Vector2 swipeNormalized = swipeVec.normalized; 
		// Taking the absolute x folds leftward swipes onto rightward ones, giving the angle from
		// horizontal in 0–90°. Example: (1,1) gives 45°, which is accepted at the default 45;
		// (0,1) gives 90° and is ignored.
		float theta = Mathf.Abs( Mathf.Acos( Vector2.Dot(new Vector2( Mathf.Abs(swipeNormalized.x), swipeNormalized.y), Vector2.right) ) * Mathf.Rad2Deg );
		
		if ( theta > m_MinSwipeAngle )
		{
			return;
		}

		// Process input
		if ( m_InverseSwipe )
		{
			// With inversion on, a swipe with positive x goes to OnSwipeRight; without it, a swipe
			// with negative x does.
			swipeVec.x = -swipeVec.x;
		}
		
		if ( swipeVec.x < 0 )
		{
			OnSwipeRight();
		}
		else
		{
			OnSwipeLeft();
		}
	}
	
	private void OnSwipeRight()
	{
		CameraTarget possibleTarget;
		
		// Check and see if we need to link to another list
		if ( m_TargetQueueEnd )
		{
			possibleTarget = m_TargetQueueEnd.m_RightNeighbour;
		}
		else if ( m_CurrentTarget )
		{
			possibleTarget = m_CurrentTarget.m_RightNeighbour;
		}
		else
		{
			return;
		}
		
		// Add the new target to the queue
		bool bQueue = QueueTarget( possibleTarget );
		// QueueTarget fails when there is no neighbour or the queue is full, so the sound plays
		// only when a target was actually queued.
		if ( bQueue && m_SwipeAudioClip )
		{
			NGUITools.PlaySound( m_SwipeAudioClip, m_Volume, m_Pitch );
		}
	}
	
	private void OnSwipeLeft()
	{	
		CameraTarget possibleTarget;
		
		// Check and see if we need to link to another list
		if ( m_TargetQueueEnd )
		{
			possibleTarget = m_TargetQueueEnd.m_LeftNeighbour;
		}
		else if ( m_CurrentTarget )
		{
			possibleTarget = m_CurrentTarget.m_LeftNeighbour;
		}
		else
		{
			return;
		}
		
		// Add the new target to the queue
		bool bQueue = QueueTarget( possibleTarget );
		if ( bQueue && m_SwipeAudioClip )
		{
			NGUITools.PlaySound( m_SwipeAudioClip, m_Volume, m_Pitch );
		}
	}
}

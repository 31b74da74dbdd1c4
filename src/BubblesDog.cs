/*
 * Moves the dog sideways between lanes and plays its dodge and face-hit animations. MoveTowards
 * records a target x, picks a direction from its sign, starts the matching dodge clip and sets
 * SwitchingLanes. Update then slides localPosition.x each frame, clamps at the target and calls
 * BubblesMain.OnDogReachedTarget, which either chains another MoveTowards or calls
 * ResumeDefaultState to return to Default. The m_DogState field gates the rest: Move is ignored
 * mid-slide, and ResumeDefaultState does nothing once GameOver is set. InitDog must run before any
 * move, because m_BubblesMain is only assigned there.
 */
using UnityEngine;

public class BubblesDog : MinigameDog
{
    public AnimationClip m_DodgeLeftAnim;
    public AnimationClip m_DodgeRightAnim;
    public AnimationClip m_FaceHitBubbleAnim;

    [Range(1.0f, 100.0f)]public float m_MoveSpeed = 40.0f;
	public float m_MoveAnimBlendTime = 0.1f;
    public float m_MoveSpeedMultiplier = 1.0f;

    public float m_FaceHitBlendDuration = 0.15f;

    /// <summary>
    /// Units per second derived from the dodge clip's length in MoveTowards; while it stays 0,
    /// Update falls back to m_MoveSpeed.
    /// </summary>
    private float m_AnimBasedMoveSpeed = 0.0f;

    private Vector3 m_TargetPosition;
    private DodgeAndCollectMain.eMoveDirection m_MovingDirection = DodgeAndCollectMain.eMoveDirection.Left;

    //------------------------------
    public enum eDogState
    {
        Default,
        SwitchingLanes,
        Jumping,
        GameOver
    };
    
    private eDogState               m_DogState = eDogState.Default;
    private BubblesMain             m_BubblesMain = null;

    public override void InitDog( MiniGameMain inMiniGame )
    {
        base.InitDog( inMiniGame );

        m_BubblesMain = inMiniGame as BubblesMain;

        if( m_FaceHitBubbleAnim )
        {
            // Layer 2 puts the face-hit clip above clips on lower layers, so the CrossFade in
            // OnHitCollectable overlays the dodge or idle pose instead of stopping it.
            m_DogAnimation[ m_FaceHitBubbleAnim.name ].layer = 2;
        }
    }
    
    private void Update()
    {
        if( m_DogInstance == null )
        {
            return;
        }

        if( m_DogState == eDogState.SwitchingLanes )
        {
            Vector3 position = transform.localPosition;

            // Example: a line width of 10 and a 0.5 s dodge clip at speed 1 give 20 units/s, so
            // the slide takes exactly one play of the clip.
            float moveSpeed = m_AnimBasedMoveSpeed > 0.0f ? m_AnimBasedMoveSpeed : m_MoveSpeed;

            if( m_MovingDirection == DodgeAndCollectMain.eMoveDirection.Right )
            {
                position.x += moveSpeed * Time.deltaTime;

                // Clamping stops overshoot on long frames; at 20 units/s a 0.1 s frame moves 2
                // units, past a target 1 unit away.
                if( position.x >= m_TargetPosition.x )
                {
                    position.x = m_TargetPosition.x;

                    // State is still SwitchingLanes here, so a chained MoveTowards from the
                    // callback uses a hard restart rather than a crossfade.
                    m_BubblesMain.OnDogReachedTarget();
                }
            }
            else if( m_MovingDirection == DodgeAndCollectMain.eMoveDirection.Left )
            {
                position.x -= moveSpeed * Time.deltaTime;

                if( position.x <= m_TargetPosition.x )
                {
                    position.x = m_TargetPosition.x;

                    m_BubblesMain.OnDogReachedTarget();
                }
            }

            transform.localPosition = position;
        }
    }

    public override void ResumeDefaultState()
    {
        if( m_DogState != eDogState.GameOver )
        {
            if( ( m_DogAnimation != null ) && ( m_IdleAnim != null ) )
            {
                m_DogAnimation.Play( m_IdleAnim.name );
            }

            m_DogState = eDogState.Default;
        }
    }

    /// <summary>
    /// Instant nudge that changes neither the target nor the state; it is refused mid-slide so it
    /// cannot fight Update's movement.
    /// </summary>
    public void Move( DodgeAndCollectMain.eMoveDirection inDir, float inAmount )
    {
        if( m_DogState == eDogState.SwitchingLanes )
        {
            return;
        }

        Vector3 position = transform.localPosition;

        if( inDir == DodgeAndCollectMain.eMoveDirection.Left )
        {
            position.x -= inAmount;
        }
        else if( inDir == DodgeAndCollectMain.eMoveDirection.Right )
        {
            position.x += inAmount;
        }

        transform.localPosition = position;
    }

    public override void MoveTowards( Vector3 inTargetPosition )
    {
        base.MoveTowards( inTargetPosition );

        m_TargetPosition = inTargetPosition;

        // A zero distance matches neither branch, leaving direction, animation and state
        // unchanged.
        float distance = m_TargetPosition.x - transform.localPosition.x;

        if( distance > 0.0f )
        {
            m_MovingDirection = DodgeAndCollectMain.eMoveDirection.Right;

            if( m_DodgeRightAnim )
            {
                m_DogAnimation[ m_DodgeRightAnim.name ].speed = m_MoveSpeedMultiplier;

                // Mid-slide the clip restarts at once; from rest it crossfades over
                // m_MoveAnimBlendTime, or cuts hard when that time is zero.
                if ( m_DogState == eDogState.SwitchingLanes )
                {
                    m_DogAnimation.Stop();
                    m_DogAnimation.Play( m_DodgeRightAnim.name );
                }
                else
                {
                    if( m_MoveAnimBlendTime > 0.0f )
                    {
                        m_DogAnimation.CrossFade( m_DodgeRightAnim.name, m_MoveAnimBlendTime );
                    }
                    else
                    {
                        m_DogAnimation.Stop();
                        m_DogAnimation.Play( m_DodgeRightAnim.name );
                    }
                }

                // Clip length divided by playback speed is its real duration, so the dog covers
                // one line width per play of the clip.
                m_AnimBasedMoveSpeed = m_BubblesMain.GetLineWidth() / ( m_DogAnimation[ m_DodgeRightAnim.name ].length / m_DogAnimation[ m_DodgeRightAnim.name ].speed );
            }

            m_DogState = eDogState.SwitchingLanes;
        }
        else if( distance < 0.0f )
        {
            m_MovingDirection = DodgeAndCollectMain.eMoveDirection.Left;

            if( m_DodgeLeftAnim )
            {
                m_DogAnimation[ m_DodgeLeftAnim.name ].speed = m_MoveSpeedMultiplier;

                if ( m_DogState == eDogState.SwitchingLanes )
                {
                    m_DogAnimation.Stop();
                    m_DogAnimation.Play( m_DodgeLeftAnim.name );
                }
                else
                {
                    if( m_MoveAnimBlendTime > 0.0f )
                    {
                        m_DogAnimation.CrossFade( m_DodgeLeftAnim.name, m_MoveAnimBlendTime );
                    }
                    else
                    {
                        m_DogAnimation.Stop();
                        m_DogAnimation.Play( m_DodgeLeftAnim.name );
                    }
                }

                m_AnimBasedMoveSpeed = m_BubblesMain.GetLineWidth() / ( m_DogAnimation[ m_DodgeLeftAnim.name ].length / m_DogAnimation[ m_DodgeLeftAnim.name ].speed );
            }

            m_DogState = eDogState.SwitchingLanes;
        }
    }

    public override bool IsInDefaultState()
    {
        return m_DogState == eDogState.Default;
    }

    public override void CleanUp()
    {
        base.CleanUp();

        // Resetting here is the only shown way out of GameOver.
        m_DogState = eDogState.Default;
    }
    
    public override float PlayGameOverAnimation()
    {
        // Set before the base call so any later ResumeDefaultState, such as one from
        // OnDogReachedTarget, cannot bring back the idle clip.
        m_DogState = eDogState.GameOver;
        return base.PlayGameOverAnimation();
    }

    public void OnHitCollectable()
    {
        // Only animates; the dog's state and position are left unchanged.
        if( m_FaceHitBubbleAnim != null )
        {
            m_DogAnimation.CrossFade( m_FaceHitBubbleAnim.name, m_FaceHitBlendDuration );
        }
    }
}

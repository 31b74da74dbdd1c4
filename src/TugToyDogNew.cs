/*
 * Animates the dog in a tug-of-war minigame. Update runs a small state machine: the Play*Animation
 * methods set a state and start a one-shot clip, and Update moves on once that clip's state is
 * disabled. While Playing, UpdateRollingAnimations freezes the idle, pull-forward and pull-back
 * clips and scrubs them to a point taken from the game's lean value plus a sine sway. It then
 * weights one pull clip against idle by the game's pull value. LateUpdate can pin both ankle bones
 * to positions captured when play began. InitDog must run first, since it caches the game, the
 * bones and the sway period that the rest uses.
 */
using UnityEngine;

public class TugToyDogNew : MinigameDog
{
    public enum eDogState
    {
        Default,
        Starting,
        Playing,
        GameOver,
        RoundWon,
        RoundLost
    }

    /// <summary>
    /// Rolling Animation Clips
    /// </summary>
    public AnimationClip m_PullForwardAnim;
    public AnimationClip m_PullBackAnim;
    
    /// <summary>
    /// Round Win/Lost Animation Clips
    /// </summary>
    public AnimationClip m_RoundWonAnim;
    public AnimationClip m_RoundLostAnim;
    
    /// <summary>
    /// Face Animations
    /// </summary>
    public AnimationClip m_IdleFaceAnim;
    public AnimationClip m_PullForwardFaceAnim;
    public AnimationClip m_PullBackFaceAnim;

    /// <summary>
    /// Tail idle animation
    /// </summary>
    public AnimationClip m_TailIdleAnim;

    /// <summary>
    /// Body sway Settings
    /// </summary>
    public float m_BodySwayStrength = 0.1f;
    public float m_BodySwaySpeed = 1.5f;

    /// <summary>
    /// Plant feet Settings
    /// </summary>
    public string m_LeftFootBoneName = "CAT_LAnkle";
    public string m_RightFootBoneName = "CAT_RAnkle";
    public bool m_ShouldPlantFeet = false;


    /// <summary>
    /// Starts at Default and is changed only by the Play*Animation methods and by Update's
    /// transitions.
    /// </summary>
    private eDogState m_DogState = eDogState.Default;
    /// <summary>
    /// Holds the result of an 'as' cast, so it is null unless InitDog is given a TugToyMain;
    /// UpdateRollingAnimations and the RoundWon branch call into it.
    /// </summary>
    private TugToyMain m_TugToyGame = null;
    private Transform m_HeadBone;

    /// <summary>
    /// Seconds into the current sway cycle; UpdateRollingAnimations wraps it and
    /// ResetRollingAnimations zeroes it.
    /// </summary>
    private float m_BodySwayTime = 0f;
    /// <summary>
    /// Sway period in seconds, 2π / speed; the default speed of 1.5 gives about 4.19 s.
    /// </summary>
    private float m_BodySwayCycleTime = 0f;
    /// <summary>
    /// Last speed used to compute the period, so UpdateRollingAnimations can spot a changed
    /// m_BodySwaySpeed and recompute it.
    /// </summary>
    private float m_CurrentBodySwaySpeed = 0f;
    private Transform m_LeftFootBone;
    private Transform m_RightFootBone;
    /// <summary>
    /// World positions captured on the frame the dog enters Playing; LateUpdate writes them back
    /// every frame while planting is active.
    /// </summary>
    private Vector3 m_LeftFootBonePlantedPosition;
    private Vector3 m_RightFootBonePlantedPosition;
    /// <summary>
    /// Set true only when entering Playing with m_ShouldPlantFeet on; every other state clears it.
    /// </summary>
    private bool m_IsPlantFeetActive = false;

    public Transform HeadBone
    {
        get { return m_HeadBone; }
    }

    override public void InitDog( MiniGameMain inMiniGame )
    {
        base.InitDog( inMiniGame );

        m_TugToyGame = inMiniGame as TugToyMain;
        m_HeadBone = LucidStaticUtils.SearchHierarchyForBone(m_DogInstance.transform, "CAT_Head");
        m_CurrentBodySwaySpeed = m_BodySwaySpeed;
        // With a speed of 0 this division gives infinity, so the sway time never wraps.
        m_BodySwayCycleTime = 2.0f * Mathf.PI / m_CurrentBodySwaySpeed;

        // The foot bones are looked up only when planting is enabled, and Update and LateUpdate
        // touch them only under the same flag.
        if( m_ShouldPlantFeet )
        {
            m_LeftFootBone = LucidStaticUtils.SearchHierarchyForBone(m_DogInstance.transform, m_LeftFootBoneName);
            m_RightFootBone = LucidStaticUtils.SearchHierarchyForBone(m_DogInstance.transform, m_RightFootBoneName);
        }
    }



    void Update()
    {
        if( m_DogInstance == null ) return;

        if( m_DogState == eDogState.Default )
        {
            m_IsPlantFeetActive = false;
        }
        else if( m_DogState == eDogState.Starting )
        {
            m_IsPlantFeetActive = false;

            //Once the start game anim has finished trigger
            //the dogs default rolling animation
            if( m_GameStartAnim == null || !m_DogAnimation[m_GameStartAnim.name].enabled )
            {
                if( m_ShouldPlantFeet )
                {
                    // Captures the feet where the start clip left them, so the dog stays planted
                    // there while it leans.
                    m_LeftFootBonePlantedPosition = m_LeftFootBone.position;
                    m_RightFootBonePlantedPosition = m_RightFootBone.position;

                    m_IsPlantFeetActive = true;
                }

                //Start Body Animations
                m_DogAnimation[m_IdleAnim.name].enabled = true;
                m_DogAnimation[m_PullForwardAnim.name].enabled = true;
                m_DogAnimation[m_PullBackAnim.name].enabled = true;

                // Speed 0 freezes these clips, so the normalizedTime written every frame works as
                // a scrub position rather than as playback.
                m_DogAnimation[m_IdleAnim.name].speed = 0f;
                m_DogAnimation[m_PullForwardAnim.name].speed = 0f;
                m_DogAnimation[m_PullBackAnim.name].speed = 0f;
                
                //Start Face Animations
                m_DogAnimation[m_IdleFaceAnim.name].enabled = true;
                m_DogAnimation[m_PullForwardFaceAnim.name].enabled = true;
                m_DogAnimation[m_PullBackFaceAnim.name].enabled = true;
                
                //Set Animation Layers
                m_DogAnimation[m_IdleAnim.name].layer = 0;
                m_DogAnimation[m_PullForwardAnim.name].layer = 0;
                m_DogAnimation[m_PullBackAnim.name].layer = 0;
                
                // Face clips sit on layer 1, above the body clips on layer 0, so their weights are
                // mixed separately from the body's.
                m_DogAnimation[m_IdleFaceAnim.name].layer = 1;
                m_DogAnimation[m_PullForwardFaceAnim.name].layer = 1;
                m_DogAnimation[m_PullBackFaceAnim.name].layer = 1;

                //Set Start Frame for dog lean animation
                m_DogAnimation[m_IdleAnim.name].normalizedTime = 0.5f;
                m_DogAnimation[m_PullForwardAnim.name].normalizedTime = 0.5f;
                m_DogAnimation[m_PullBackAnim.name].normalizedTime = 0.5f;

                //Start Tail Idle Anim
                m_DogAnimation[m_TailIdleAnim.name].layer = 2;

                Transform tailBone = LucidStaticUtils.SearchHierarchyForBone(m_DogInstance.transform, "CAT_Tail1");
                m_DogAnimation[m_TailIdleAnim.name].AddMixingTransform(tailBone, true);

                m_DogAnimation.Play(m_TailIdleAnim.name);
                
                // A blend time of 1 fades the weights in over one second instead of snapping them.
                UpdateRollingAnimations(1f);

                // The Playing check below is a separate if, so UpdateRollingAnimations runs again
                // in this same frame, this time with no blend time.
                m_DogState = eDogState.Playing;
            }
        }

        if( m_DogState == eDogState.Playing )
        {
            UpdateRollingAnimations();
        }

        if( m_DogState == eDogState.RoundWon )
        {
            m_IsPlantFeetActive = false;

            //Once the round won anim has finished trigger
            //the dogs default rolling animation again
            if( !m_DogAnimation[m_RoundWonAnim.name].enabled )
            {
                //Reset the game and trigger start game anim etc
                m_TugToyGame.ResetToy();
                PlayStartGameAnimation();
            }
        }

        if( m_DogState == eDogState.RoundLost )
        {
            m_IsPlantFeetActive = false;

            //Once the round lost anim has finished trigger
            //the dogs default rolling animation again
            if( !m_DogAnimation[m_RoundLostAnim.name].enabled )
            {
                // Unlike a won round, the toy is not reset and the start clip is not replayed.
                // Starting finds the start clip's state already disabled and enters Playing on the
                // next frame.
                m_DogState = eDogState.Starting;
            }
        }

        if( m_DogState == eDogState.GameOver )
        {
            m_IsPlantFeetActive = false;
        }
    }

    /// <summary>
    /// A positive inBlendTime fades the weights in over that many seconds with Animation.Blend. The
    /// default of -1 writes the weights directly, which is the per-frame path.
    /// </summary>
    private void UpdateRollingAnimations( float inBlendTime = -1f )
    {
        //Ensure idle and head animations are active
        float leanValue = m_TugToyGame.GetLeanValue();

        m_DogAnimation[m_IdleAnim.name].weight = 1f;
        m_DogAnimation[m_IdleFaceAnim.name].weight = 1f;
       
        //Check if we a changing speed
        if( m_CurrentBodySwaySpeed != m_BodySwaySpeed )
        {
            m_CurrentBodySwaySpeed = m_BodySwaySpeed;
            m_BodySwayCycleTime = 2.0f * Mathf.PI / m_CurrentBodySwaySpeed;
        }

        //Calculate slight body sway
        m_BodySwayTime += Time.deltaTime;

        // Subtracting one period, rather than zeroing, keeps the sine phase continuous across the
        // wrap.
        if( m_BodySwayTime > m_BodySwayCycleTime )
        {
            m_BodySwayTime -= m_BodySwayCycleTime;
        }

        // Uses the same speed as the period above, so one cycle covers 0 to 2π; the default
        // strength of 0.1 shifts the scrub point by up to ±0.1.
        float swayLean = Mathf.Sin( m_BodySwayTime * m_BodySwaySpeed ) * m_BodySwayStrength;

        //Get a value between 0-1 of where the toy is
        float normalisedLean = ( leanValue + 1f ) * 0.5f;

        //Clamp to 0-1 range to avoid popping
        normalisedLean = Mathf.Clamp( normalisedLean + swayLean, 0.01f, 0.99f );

        m_DogAnimation[m_IdleAnim.name].normalizedTime = normalisedLean;
        m_DogAnimation[m_PullForwardAnim.name].normalizedTime = normalisedLean;
        m_DogAnimation[m_PullBackAnim.name].normalizedTime = normalisedLean;

        //Progressevly blend idle with pull animations depending on how much
        //the dog is pulling the toy
        float pullValue = m_TugToyGame.GetPullValue();
        // The sign picks which pull clip plays and the magnitude is its weight; a pull of -0.3
        // gives forward 0.3 and idle 0.7.
        float pullAmount = Mathf.Abs(pullValue);

        //If pullValue is less then 0 the dog is winning / forward
        if (pullValue < 0f)
        {
            // The opposite pull clip is disabled so that only one pull clip mixes with idle, in
            // both the body and the face.
            m_DogAnimation[m_PullBackAnim.name].enabled = false;
            m_DogAnimation[m_PullForwardAnim.name].enabled = true;
            
            m_DogAnimation[m_PullBackFaceAnim.name].enabled = false;
            m_DogAnimation[m_PullForwardFaceAnim.name].enabled = true;

            if (inBlendTime > 0f)
            {
                m_DogAnimation.Blend(m_PullForwardAnim.name, pullAmount, inBlendTime);
                m_DogAnimation.Blend(m_IdleAnim.name, 1f - pullAmount, inBlendTime);

                m_DogAnimation.Blend(m_PullForwardFaceAnim.name, pullAmount, inBlendTime);
                m_DogAnimation.Blend(m_IdleFaceAnim.name, 1f - pullAmount, inBlendTime);
            }
            else
            {
                m_DogAnimation[m_PullForwardAnim.name].weight = pullAmount;
                m_DogAnimation[m_IdleAnim.name].weight = 1f - pullAmount;

                m_DogAnimation[m_PullForwardFaceAnim.name].weight = pullAmount;
                m_DogAnimation[m_IdleFaceAnim.name].weight = 1f - pullAmount;
            }
            
        }
            //if pullValue is greater then 0 the dog is losing / backward
        else if (pullValue > 0f)
        {
            m_DogAnimation[m_PullForwardAnim.name].enabled = false;
            m_DogAnimation[m_PullBackAnim.name].enabled = true;

            m_DogAnimation[m_PullForwardFaceAnim.name].enabled = false;
            m_DogAnimation[m_PullBackFaceAnim.name].enabled = true;

            if (inBlendTime > 0f)
            {
                m_DogAnimation.Blend(m_PullBackAnim.name, pullAmount, inBlendTime);
                m_DogAnimation.Blend(m_IdleAnim.name, 1f - pullAmount, inBlendTime);

                m_DogAnimation.Blend(m_PullBackFaceAnim.name, pullAmount, inBlendTime);
                m_DogAnimation.Blend(m_IdleFaceAnim.name, 1f - pullAmount, inBlendTime);
            }
            else
            {
                m_DogAnimation[m_PullBackAnim.name].weight = pullAmount;
                m_DogAnimation[m_IdleAnim.name].weight = 1f - pullAmount;

                m_DogAnimation[m_PullBackFaceAnim.name].weight = pullAmount;
                m_DogAnimation[m_IdleFaceAnim.name].weight = 1f - pullAmount;
            }
        }
    }

    /// <summary>
    /// Disables and rewinds all six rolling clips and restarts the sway phase. Each Play*Animation
    /// method calls it before its one-shot clip so the leaning pose does not mix in. The tail clip
    /// is left running.
    /// </summary>
    public void ResetRollingAnimations()
    {
        //Disable other Rolling animations
        m_DogAnimation[m_PullBackAnim.name].enabled = false;
        m_DogAnimation[m_PullBackAnim.name].time = 0f;

        m_DogAnimation[m_IdleAnim.name].enabled = false;
        m_DogAnimation[m_IdleAnim.name].time = 0f;

        m_DogAnimation[m_PullForwardAnim.name].enabled = false;
        m_DogAnimation[m_PullForwardAnim.name].time = 0f;

        m_DogAnimation[m_PullBackFaceAnim.name].enabled = false;
        m_DogAnimation[m_PullBackFaceAnim.name].time = 0f;

        m_DogAnimation[m_IdleFaceAnim.name].enabled = false;
        m_DogAnimation[m_IdleFaceAnim.name].time = 0f;

        m_DogAnimation[m_PullForwardFaceAnim.name].enabled = false;
        m_DogAnimation[m_PullForwardFaceAnim.name].time = 0f;

        m_BodySwayTime = 0f;
    }

    /// <summary>
    /// LateUpdate runs after animation has been applied, so these writes override the animated
    /// ankle positions each frame.
    /// </summary>
    void LateUpdate()
    {
        if( m_ShouldPlantFeet && m_IsPlantFeetActive )
        {
            m_LeftFootBone.position = m_LeftFootBonePlantedPosition;
            m_RightFootBone.position = m_RightFootBonePlantedPosition;
        }
    }



    /// <summary>
    /// Returns the clip length, or 0 when no clip is set, for callers that wait on it; Update moves
    /// on to Playing once the clip's state is disabled.
    /// </summary>
    override public float PlayStartGameAnimation()
    {
        m_DogState = eDogState.Starting;

        ResetRollingAnimations();

        if( m_GameStartAnim )
        {
            m_DogAnimation.Play( m_GameStartAnim.name );

            return m_GameStartAnim.length;
        }

        return 0f;
    }

    override public float PlayGameOverAnimation()
    {
        m_DogState = eDogState.GameOver;

        ResetRollingAnimations();

        if( m_GameOverAnim )
        {
            // Cross-fades over 0.5 s rather than cutting, and no Update branch leaves GameOver
            // afterwards.
            m_DogAnimation.CrossFade( m_GameOverAnim.name, 0.5f );

            return m_GameOverAnim.length;
        }

        return 0f;
    }

    /// <summary>
    /// Once this clip's state is disabled, Update resets the toy and restarts through
    /// PlayStartGameAnimation.
    /// </summary>
    public float PlayRoundWonAnimation()
    {
        m_DogState = eDogState.RoundWon;

        ResetRollingAnimations();
         
        if( m_RoundWonAnim )
        {
            m_DogAnimation.Play( m_RoundWonAnim.name );

            return m_RoundWonAnim.length;
        }

        return 0f;
    }

    /// <summary>
    /// Once this clip's state is disabled, Update returns to Starting without resetting the toy.
    /// </summary>
    public float PlayRoundLostAnimation()
    {
        m_DogState = eDogState.RoundLost;

        ResetRollingAnimations();

        if( m_RoundLostAnim )
        {
            m_DogAnimation.Play( m_RoundLostAnim.name );

            return m_RoundLostAnim.length;
        }

        return 0f;
    }
}

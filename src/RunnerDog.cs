/*
 * Drives the player dog with a per-frame state machine in Update that moves it sideways between
 * lanes, lifts it along a parabolic jump and lowers it after a crash. It also blends the legacy
 * Animation states for each of these. Callers use MoveTowards, JumpUp, PlayGameOverAnimation and
 * CleanUp, and the dog reports back through RunnerMain.OnReturnedToRunning whenever a lane switch
 * or jump ends. InitDog must run first, because it caches RunnerMain, sets up the synced run and
 * lean layer and enters Running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RunnerDog : MinigameDog
{
    /// <summary>
    /// Intro has no branch in Update, so during the intro only the final y clamp runs; Default is
    /// what ResumeDefaultState leaves and what IsInDefaultState reports.
    /// </summary>
    public enum eDogState
    {
        Default,
        Running,
        SwitchingLanes,
        Jumping,
        GameOver,
        Intro
    }

    /// <summary>
    /// Sub-state of a jump: None until the first jumping frame, BlendingIn shifts weight from run
    /// to jump, Looping waits for the landing cue, and BlendingOut waits for the landing clip to
    /// finish.
    /// </summary>
    public enum eDogJumpAnimState
    {
        None,
        BlendingIn,
        Looping,
        BlendingOut
    }

    [Range(1f, 100f)]
    public float m_MoveSpeed = 40f;

    [Range(0.1f, 5f)]
    public float m_RunAnimationSpeedMultiplier = 1.0f;

    [Range(1f, 200f)]
    public float m_JumpMaxHeight = 8f;

    [Range(0.5f, 5f)]
    public float m_JumpDurationInSeconds = 0.75f;

    public float m_JumpAnimBlendInTime = 0.5f;

    /// <summary>
    /// Fraction of the landing clip, at its playback duration, that plays before ground contact;
    /// the landing crossfade starts this long before the jump ends.
    /// </summary>
    public float m_JumpLandingAnimContactTimePct = 0.4f;

    public float m_FallSpeedWhenCrashingDuringJump = 30f;

    public List<AnimationClip> m_CrashAnims = new List<AnimationClip>();

    public GameObject m_AnimationGroupOverride = null;

    public float m_JumpTiltMax = 45f;
    public Vector3 m_DogPositionOffset = new Vector3(0f, 0f, 0f);

    public AnimationClip m_CanterRunAnim = null;
    public AnimationClip m_CanterJumpAnim = null;
    public AnimationClip m_CanterJumpLandAnim = null;
    public AnimationClip m_CanterLeanLeftAnim = null;
    public AnimationClip m_CanterLeanRightAnim = null;
    public AnimationCurve m_LeanCurve = null;
    public AnimationCurve m_JumpTiltCurve = null;

    public AudioClip m_FootStepSound = null;
    public AudioClip m_LandJumpSound = null;

    public bool m_ShowParticlesOnCrash = true;
    public string m_DogParticlesBoneName = "CAT_Head";
    public Vector3 m_DogParticlesOffset = Vector3.zero;

    public bool m_UseFootStepSounds = true;
    /// <summary>
    /// Points in normalized clip time, from 0 to 1, where the footstep sound fires in each run loop
    /// and where the landing sound fires in the landing clip.
    /// </summary>
    public float m_FootStepSoundTimePct = 0.65f;
    public float m_LandJumpSoundTimePct = 0.65f;

    private float m_CurrentJumpTime = 0f;
    private Vector3 m_TargetPosition = Vector3.zero;
    /// <summary>
    /// Absolute x distance at the start of a lane switch, used to turn the distance still to cover
    /// into lean progress.
    /// </summary>
    private float m_DistanceToTargetX = 0f;
    private DodgeAndCollectMain.eMoveDirection m_MovingDirection;
    private eDogState m_DogState = eDogState.Default;
    private float m_LeanValue = 0f;
    private float m_CurrentAnimSpeed = 0f;
    private eDogJumpAnimState m_JumpAnimState = eDogJumpAnimState.None;
    private float m_JumpTiltCurveDuration = 0f;

    private RunnerMain m_RunnerMainGame = null;

    private ParticleSystem m_DogParticles= null;
    private Transform m_DogParticlesBone = null;

    private bool m_IsFootStepSoundReady = false;
    private bool m_IsLandJumpSoundReady = false;
    private float m_LastFootStepSoundRemainder = 0f;

    public override void InitDog (MiniGameMain inMiniGame)
    {
        base.InitDog(inMiniGame);

        m_RunnerMainGame =  inMiniGame as RunnerMain;

        // Reposition from the origin! (If you setup the GameObject in the wrong place)
        m_DogInstance.transform.localPosition += m_DogPositionOffset;

        // Run and both lean clips share layer 1, and SyncLayer keeps them in step, so reweighting
        // them during a lane switch blends poses at the same gait phase.
        m_DogAnimation[m_CanterRunAnim.name].layer = 1;
        m_DogAnimation[m_CanterLeanLeftAnim.name].layer = 1;
        m_DogAnimation[m_CanterLeanRightAnim.name].layer = 1;
        m_DogAnimation.SyncLayer(1);

        if (m_JumpTiltCurve!=null)
        {
            // Time of the curve's last key. Tilt is applied only while the normalized jump time is
            // at or below it, so a curve ending at 0.5 tilts only in the first half of the jump.
            m_JumpTiltCurveDuration = m_JumpTiltCurve.keys[(m_JumpTiltCurve.length-1)].time;
        }

        if (m_CanterRunAnim)
        {
            m_DogAnimation.Play(m_CanterRunAnim.name);
        }

        m_DogAnimation[m_CanterLeanLeftAnim.name].enabled = true;
        m_DogAnimation[m_CanterLeanRightAnim.name].enabled = true;

        SetAnimationSpeed(1.0f);

        m_DogState = eDogState.Running;

        m_IsFootStepSoundReady = true;

        m_LastFootStepSoundRemainder = 0f;
    }

    // Update is called once per frame
    void Update ()
    {
        if (m_DogInstance==null)
        {
            return;
        }

        // Every branch edits this copy, which is clamped to y ≥ 0 and written back at the end.
        Vector3 dogPosition = transform.localPosition;
        if (m_DogState == eDogState.Running)
        {
            UpdateFootStepSounds();
        }
        else if (m_DogState == eDogState.SwitchingLanes)
        {
            UpdateFootStepSounds();

            if (m_MovingDirection ==  DodgeAndCollectMain.eMoveDirection.Right)
            {
                // Lean progress example: with 10 units to cross and 4 covered, 6/10 leaves 0.6, so
                // m_LeanValue is 0.4 before the lean curve shapes it into the lean weight; the run
                // clip takes the rest.
                dogPosition.x += m_MoveSpeed * Time.deltaTime;

                // Normalise in between 0 and 1
                float leanPct = Mathf.Abs(m_TargetPosition.x - dogPosition.x) / m_DistanceToTargetX;
                m_LeanValue = 1f - leanPct;

                float leanValue = m_LeanCurve.Evaluate(m_LeanValue);

                m_DogAnimation[m_CanterLeanRightAnim.name].weight = leanValue;
                m_DogAnimation[m_CanterRunAnim.name].weight = 1f - leanValue;

                if (dogPosition.x >= m_TargetPosition.x)
                {
                    dogPosition.x = m_TargetPosition.x;
                    OnReachedTarget();
                }
            }
            else if (m_MovingDirection ==  DodgeAndCollectMain.eMoveDirection.Left)
            {
                dogPosition.x -= m_MoveSpeed * Time.deltaTime;

                // Normalise in between 0 and 1
                float leanPct = Mathf.Abs(m_TargetPosition.x - dogPosition.x) / m_DistanceToTargetX;
                m_LeanValue = 1f - leanPct;

                float leanValue = m_LeanCurve.Evaluate(m_LeanValue);

                m_DogAnimation[m_CanterLeanLeftAnim.name].weight = leanValue;
                m_DogAnimation[m_CanterRunAnim.name].weight = 1f - leanValue;

                if (dogPosition.x <= m_TargetPosition.x)
                {
                    dogPosition.x = m_TargetPosition.x;
                    OnReachedTarget();
                }
            }
        }
        else if (m_DogState == eDogState.Jumping)
        {
            // Height is 4h·(p − p²), where p is elapsed time over the jump duration. It is 0 at p
            // = 0 and p = 1 and reaches the full m_JumpMaxHeight at p = 0.5, which is 8 units by
            // default. Past p = 1 it turns negative, and the final clamp holds it at 0 until the
            // landing clip ends the jump.
            m_CurrentJumpTime+= Time.deltaTime;
            // Translate Dog Up
            // First Normalise Time
            float jumpPlayPct = m_CurrentJumpTime / m_JumpDurationInSeconds;
            // Parabola http://gamedev.stackexchange.com/questions/13829/how-do-i-make-a-body-jump-with-parabola-in-a-specific-amount-of-time
            dogPosition.y= (-jumpPlayPct*jumpPlayPct + jumpPlayPct) * (4f*m_JumpMaxHeight);

            if (m_JumpTiltCurve!=null && jumpPlayPct <=m_JumpTiltCurveDuration)
            {
                float yAxis = m_JumpTiltCurve.Evaluate(jumpPlayPct) * m_JumpTiltMax;
                
                // Rebuilt from identity each frame so the tilt is absolute rather than
                // accumulated.
                transform.localRotation = Quaternion.identity;
                transform.Rotate(yAxis, 0, 0);
            }

            // Blend to Jumping
            if (m_JumpAnimState == eDogJumpAnimState.None)
            {
                m_DogAnimation[m_CanterJumpAnim.name].enabled= true;
                // Speed is clip length over jump duration, so the clip spans the whole jump: a 1.5
                // s clip with a 0.75 s jump plays at speed 2.
                m_DogAnimation[m_CanterJumpAnim.name].speed = 1f/(m_JumpDurationInSeconds/m_DogAnimation[m_CanterJumpAnim.name].length);
                m_JumpAnimState = eDogJumpAnimState.BlendingIn;
            }

            if (m_JumpAnimState == eDogJumpAnimState.BlendingIn)
            {
                // Weights follow elapsed time linearly: with a 0.5 s blend, at 0.25 s the jump and
                // run clips weigh 0.5 each.
                float blendPct = m_CurrentJumpTime / m_JumpAnimBlendInTime;

                m_DogAnimation[m_CanterJumpAnim.name].weight =  blendPct;
                m_DogAnimation[m_CanterRunAnim.name].weight =  1f - blendPct;

                if (m_CurrentJumpTime > m_JumpAnimBlendInTime)
                {
                    m_DogAnimation[m_CanterJumpAnim.name].weight =  1f;
                    m_DogAnimation[m_CanterRunAnim.name].weight =  0f;
                    m_JumpAnimState = eDogJumpAnimState.Looping;
                }
            }

            if (m_JumpAnimState == eDogJumpAnimState.Looping)
            {

                // Landing clip's real duration times the contact fraction: a 1 s clip at speed 1
                // with 0.4 gives 0.4 s, so a 0.75 s jump starts the crossfade after 0.35 s.
                float jumpLandAnimTimeOffset = (m_DogAnimation[m_CanterJumpLandAnim.name].length/m_CurrentAnimSpeed)*m_JumpLandingAnimContactTimePct;
                if (m_CurrentJumpTime > (m_JumpDurationInSeconds - jumpLandAnimTimeOffset))
                {
                    // BLEND FROM JUMPING TO LANDING
                    m_DogAnimation[m_CanterJumpLandAnim.name].speed = m_CurrentAnimSpeed;

                    m_DogAnimation.CrossFade(m_CanterJumpLandAnim.name, 0.1f);

                    m_IsLandJumpSoundReady = true;
                    m_JumpAnimState = eDogJumpAnimState.BlendingOut;
                }

            }

            if (m_JumpAnimState == eDogJumpAnimState.BlendingOut)
            {
                if (m_IsLandJumpSoundReady &&
                    m_DogAnimation[m_CanterJumpLandAnim.name].normalizedTime > m_LandJumpSoundTimePct)
                {
                    if (m_LandJumpSound != null)
                    {
                        NGUITools.PlaySound(m_LandJumpSound, m_RunnerMainGame.m_MinigameSettings.m_Volume, m_RunnerMainGame.m_MinigameSettings.m_Pitch);
                    }

                    m_IsLandJumpSoundReady = false;
                }

                // The jump ends once the landing state is no longer enabled; the run and lean
                // clips restart from time 0 before running resumes.
                if(!m_DogAnimation[m_CanterJumpLandAnim.name].enabled)
                {
                    m_DogAnimation[m_CanterRunAnim.name].time = 0f;
                    m_DogAnimation[m_CanterLeanLeftAnim.name].time = 0f;
                    m_DogAnimation[m_CanterLeanRightAnim.name].time = 0f;

                    ResumeRunning();
                }
            }
        }
        else if (m_DogState == eDogState.GameOver)
        {
            // After a mid-air crash the dog drops at m_FallSpeedWhenCrashingDuringJump units per
            // second until the clamp below stops it at 0.
            if (dogPosition.y > 0f)
            {
                dogPosition.y -= m_FallSpeedWhenCrashingDuringJump * Time.deltaTime;
            }
            
            transform.localRotation = Quaternion.identity;
            
            if (m_ShowParticlesOnCrash)
            {
                // Moved to the bone each frame so the particles follow the crash animation.
                m_DogParticles.transform.position = m_DogParticlesBone.transform.position + m_DogParticlesOffset;
            }

        }
        

        if (dogPosition.y <= 0f)
        {
            dogPosition.y = 0f;
        }

        transform.localPosition = dogPosition;
    }

    void UpdateFootStepSounds()
    {
        if (m_UseFootStepSounds && m_FootStepSound!=null && !m_RunnerMainGame.IsPaused)
        {
            float normalizedTimeWithinLoop = m_DogAnimation[m_CanterRunAnim.name].normalizedTime;
            if (normalizedTimeWithinLoop > 1f)
            {
                // A looping clip's normalized time counts whole loops, so the integer part is
                // removed: 2.3 % 2 leaves 0.3, while exactly 1.0 is left unchanged.
                normalizedTimeWithinLoop = normalizedTimeWithinLoop % (int) normalizedTimeWithinLoop;
            }

            // Fires once when the loop passes the footstep point, then rearms only when the
            // fraction falls below last frame's value, meaning the loop wrapped. With 0.65 it
            // plays at 0.65 and rearms on a wrap such as 0.95 to 0.05.
            if (normalizedTimeWithinLoop >= m_FootStepSoundTimePct && m_IsFootStepSoundReady)
            {
                NGUITools.PlaySound(m_FootStepSound, m_RunnerMainGame.m_MinigameSettings.m_Volume, m_RunnerMainGame.m_MinigameSettings.m_Pitch);
                m_IsFootStepSoundReady = false;
            }
            else if (normalizedTimeWithinLoop < m_LastFootStepSoundRemainder)
            {
                m_IsFootStepSoundReady = true;
            }

            m_LastFootStepSoundRemainder = normalizedTimeWithinLoop;
        }
    }

    /// <summary>
    /// One speed for the run and both lean clips, scaled by m_RunAnimationSpeedMultiplier; the
    /// result is also used for the landing clip and its contact timing.
    /// </summary>
    public void SetAnimationSpeed (float inSpeed)
    {
        m_CurrentAnimSpeed = inSpeed * m_RunAnimationSpeedMultiplier;
        m_DogAnimation[m_CanterRunAnim.name].speed = m_CurrentAnimSpeed;
        m_DogAnimation[m_CanterLeanLeftAnim.name].speed = m_CurrentAnimSpeed;
        m_DogAnimation[m_CanterLeanRightAnim.name].speed = m_CurrentAnimSpeed;
    }

    /// <summary>
    /// Ends a lane switch or jump by resetting animation and rotation, entering Running and then
    /// notifying RunnerMain.
    /// </summary>
    public void ResumeRunning ()
    {
        ResumeDefaultState();
        m_DogState = eDogState.Running;

        m_RunnerMainGame.OnReturnedToRunning();
    }

    /// <summary>
    /// m_LeanValue is cleared before the weights below read it, so run weighs 1 and both leans
    /// weigh 0. Jump, landing and crash states are disabled, and the run and lean states are
    /// enabled again.
    /// </summary>
    public override void ResumeDefaultState ()
    {
        // Clear any Lean Values
        m_LeanValue = 0f;
        m_CurrentJumpTime = 0f;

        transform.localRotation = Quaternion.identity;

        // Reset Local Transform Values
        m_DogAnimation[m_CanterJumpAnim.name].enabled = false;

        m_DogAnimation[m_CanterJumpLandAnim.name].enabled = false;

        if (m_CrashAnims.Count>0)
        {
            foreach(AnimationClip crashAnimClip in m_CrashAnims)
            {
                m_DogAnimation[crashAnimClip.name].enabled = false;
            }
        }

        m_DogAnimation[m_CanterRunAnim.name].enabled = true;
        m_DogAnimation[m_CanterLeanLeftAnim.name].enabled = true;
        m_DogAnimation[m_CanterLeanRightAnim.name].enabled = true;

        m_DogAnimation[m_CanterRunAnim.name].weight = 1f - m_LeanValue;
        m_DogAnimation[m_CanterLeanLeftAnim.name].weight = m_LeanValue;
        m_DogAnimation[m_CanterLeanRightAnim.name].weight = m_LeanValue;

        m_DogState = eDogState.Default;
        m_JumpAnimState = eDogJumpAnimState.None;
    }

    void OnReachedTarget ()
    {
        ResumeRunning();
    }

    /// <summary>
    /// Direction comes from the sign of the x offset: the opposite lean clip is stopped and the
    /// chosen one starts at weight 0. A target at the same x leaves state and direction unchanged.
    /// </summary>
    public override void MoveTowards (Vector3 inTargetPosition)
    {
        base.MoveTowards(inTargetPosition);

        m_TargetPosition = inTargetPosition;

        float distanceToTarget = m_TargetPosition.x - transform.localPosition.x;
        m_DistanceToTargetX = Mathf.Abs(distanceToTarget);

        // To Right
        if (distanceToTarget>0f) 
        {
            m_MovingDirection = DodgeAndCollectMain.eMoveDirection.Right;

            m_DogAnimation.Stop(m_CanterLeanLeftAnim.name);

            m_DogAnimation[m_CanterLeanRightAnim.name].weight = 0f;
            m_DogAnimation[m_CanterLeanRightAnim.name].enabled = true;

            m_LeanValue = 0f;

            m_DogState = eDogState.SwitchingLanes;
        }
        // To Left
        else if (distanceToTarget<0f)
        {
            m_MovingDirection = DodgeAndCollectMain.eMoveDirection.Left;

            m_DogAnimation.Stop(m_CanterLeanRightAnim.name);

            m_DogAnimation[m_CanterLeanLeftAnim.name].weight = 0f;
            m_DogAnimation[m_CanterLeanLeftAnim.name].enabled = true;

            m_LeanValue = 0f;

            m_DogState = eDogState.SwitchingLanes;
        }
        else
        {
            // well im here already
        }
    }

    public void JumpUp ()
    {
        // Calls during a jump are ignored; the jump timer starts from the value ResumeDefaultState
        // last cleared.
        if (m_DogState != eDogState.Jumping)
        {
            m_DogState = eDogState.Jumping;
            m_JumpAnimState = eDogJumpAnimState.None;
        }
    }

    public override bool IsInDefaultState ()
    {
        return m_DogState == eDogState.Default;
    }

    public bool IsJumping ()
    {
        return m_DogState == eDogState.Jumping;
    }

    public bool IsSwitchingLanes ()
    {
        return m_DogState == eDogState.SwitchingLanes;
    }

    /// <summary>
    /// Stops every clip, after which ResumeDefaultState re-enables the run and lean states and
    /// leaves the dog in Default.
    /// </summary>
    public override void CleanUp ()
    {
        // Reset Local Transform Values
        m_DogAnimation.Stop();
        ResumeDefaultState();

        // Stop Particles
        if (m_ShowParticlesOnCrash)
        {
            if(m_DogParticles != null)
                m_DogParticles.Stop();
        }
    }

    /// <summary>
    /// Particles and bone are looked up at crash time, before Update's GameOver branch moves them.
    /// Run and lean clips are silenced, and a random crash clip is rewound and crossfaded over 0.2
    /// s. Random.Range with an int upper bound excludes Count. Returns the clip's length, or 0 when
    /// the list is empty.
    /// </summary>
    public override float PlayGameOverAnimation ()
    {
        if (m_ShowParticlesOnCrash)
        {
            // Init Particles
            m_DogParticles = GetComponentInChildren<ParticleSystem>();

            m_DogParticlesBone = LucidStaticUtils.SearchHierarchyForBone(m_DogInstance.transform, m_DogParticlesBoneName);

            m_DogParticles.Play();
        }

        m_DogState = eDogState.GameOver;

        if (m_CrashAnims.Count>0)
        {
            m_DogAnimation[m_CanterRunAnim.name].weight = 0f;
            m_DogAnimation[m_CanterLeanLeftAnim.name].weight = 0f;
            m_DogAnimation[m_CanterLeanRightAnim.name].weight = 0f;

            m_DogAnimation[m_CanterLeanLeftAnim.name].enabled = false;
            m_DogAnimation[m_CanterLeanRightAnim.name].enabled = false;

        
           AnimationClip crashAnim = m_CrashAnims[ UnityEngine.Random.Range(0, m_CrashAnims.Count)];
            m_DogAnimation[crashAnim.name].time = 0f;
            m_DogAnimation.CrossFade(crashAnim.name, 0.2f);
        
            return crashAnim.length;
        }

        return 0f;
    }

    /// <summary>
    /// Enters Intro, in which Update only applies the y clamp, and returns the base class's intro
    /// duration.
    /// </summary>
    public override float PlayIntroAnimation ()
    {
        m_DogState = eDogState.Intro;
        return base.PlayIntroAnimation();
    }
}

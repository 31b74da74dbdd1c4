using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays left/right step animations in a queue fed by TakeStep, turns the stage a little each step,
/// and may fall asleep after idling.
/// </summary>
public class WalkiesDog : MinigameDog
{
    #region varaibles

    public enum eDogState
    {
        LeftIdle,
        LeftStep,
        RightIdle,
        RightStep,
        GoSleep,
        Sleep,
        WakingUp
    }

    public float m_CrossFadeIdleToWalkTime = 0.15f;
    public float m_CrossFadeWalkToIdleTime = 0.15f;
    
    // Dog's accross parts
    public List<AnimationClip> m_IdleLeftAnims = new List<AnimationClip>();
    public List<AnimationClip> m_IdleRightAnims = new List<AnimationClip>();
    public List<AnimationClip> m_IdleTailAnims = new List<AnimationClip>();

    public AnimationClip m_StepLeftAnim;
    public AnimationClip m_StepRightAnim;
    public AnimationClip m_GoSleepFromLeftAnim;
    public AnimationClip m_GoSleepFromRightAnim;
    public AnimationClip m_SleepAnim;
    public AnimationClip m_WakeUpAnim;

    public GameObject m_Stage;
    public bool m_StageRotateClockWise = true;
    public float m_StageRotationPerStep = 0.7f;
    public bool m_CanFallAsleep = false;
    public float m_GoSleepTimerLimit = 40f;

    private eDogState m_DogState = eDogState.LeftIdle;
    private List<float> m_StepsList = new List<float>();    // Steps time alreay taken
    private float m_CurrentStepTime = 0;
    private float m_CurrentStepPlayedTime = 0;
    private bool m_PlayingStep = false;
    private float m_StepStageRotationStart = 0;

    private bool m_IsGoSleepTimerActive = false;
    private float m_GoSleepTimerValue = 0;

    #endregion

    #region Interface
    public override void InitDog(MiniGameMain inMiniGame)
    {
        base.InitDog(inMiniGame);
        PlayRandomIdle(0);
        PlayStartGameAnimation();
        if (m_IdleTailAnims.Count > 0)
        {
            AnimationClip tailAnim = m_IdleTailAnims[Random.Range(0, m_IdleTailAnims.Count)];
            // Layer 3 keeps the tail animation above the body clips.
            m_DogAnimation[tailAnim.name].layer = 3; // make sure the layer is on top of everything else.
            m_DogAnimation.CrossFade(tailAnim.name, 0.2f);
        }
    }

    // play ranodm idle based on the current state. First time will call no blend passing 0
    private void PlayRandomIdle(float inBlendDuration)
    {
        // lets check what we are doing faster first...
        AnimationClip idleAnimClip = null;
        if (m_DogState == eDogState.LeftIdle && m_IdleLeftAnims.Count > 0)
        {
            idleAnimClip = m_IdleLeftAnims[Random.Range(0, m_IdleLeftAnims.Count)];
            if (idleAnimClip == null)
            {
                Debug.Log("lll");
            }
        }
        else if (m_DogState == eDogState.RightIdle && m_IdleRightAnims.Count > 0)
        {
            idleAnimClip = m_IdleRightAnims[Random.Range(0, m_IdleRightAnims.Count)];
            if (idleAnimClip == null)
            {
                Debug.Log("rrr");
            }
        }

        if (idleAnimClip != null)
        {
            if (inBlendDuration > 0)
            {
                m_DogAnimation.CrossFade(idleAnimClip.name, inBlendDuration);
            }
            else
            {
                m_DogAnimation.Play(idleAnimClip.name);
            }
           
            //Invoke it
            Invoke("OnRandomIdleFinished", idleAnimClip.length);
        }
        else
        {
            Debug.Log("no clip");
        }
    }

    // call back protocol for finished idle, play another random one :)
    private void OnRandomIdleFinished()
    {
        // A negative blend makes PlayRandomIdle play without a crossfade.
        PlayRandomIdle(-1);
    }

    // implement this function to receive step event
    public void TakeStep(float stepTime)
    {
        // First lets see if she is sleeping, we need to wake her up!
        if (m_DogState == eDogState.GoSleep || m_DogState == eDogState.Sleep)
        {
            // CancelInvoke stops any pending OnGoneSleep or idle chain before waking.
            CancelInvoke();
            WakeUp();
        }
        //if the dog is in idle, step direction is current idle direction + playthrought for it
        else if (m_DogState == eDogState.LeftIdle || m_DogState == eDogState.RightIdle)
        {
            CancelInvoke(); //break the idle animation random chain.
        }

        // The step time is queued even while waking up; ProcessSteps plays it once the state
        // allows.
        m_StepsList.Add(stepTime);

        // Control the sleep timer
        m_IsGoSleepTimerActive = false;
    }

    // implement this function to receive coming out of idle event
    public void GoIdle()
    {
        if (m_DogState == eDogState.LeftStep)
        {
            m_DogState = eDogState.LeftIdle;
            PlayRandomIdle(m_CrossFadeWalkToIdleTime);
        }
        else if (m_DogState == eDogState.RightStep)
        {
            m_DogState = eDogState.RightIdle;
            PlayRandomIdle(m_CrossFadeWalkToIdleTime);
        }
        if (m_CanFallAsleep)
        {
            // Restarts from zero on every return to idle, so 40 seconds without a step puts the
            // dog to sleep.
            m_IsGoSleepTimerActive = true;
            m_GoSleepTimerValue = 0f;
        }
    }

    public void OnStartGame()
    {
        if (m_CanFallAsleep)
        {
            m_IsGoSleepTimerActive = true;
        }
    }

    void Update()
    {
        ProcessSteps();

        if (m_IsGoSleepTimerActive)
        {
            m_GoSleepTimerValue += Time.deltaTime;
            if (m_GoSleepTimerValue > m_GoSleepTimerLimit)
            {
                GoSleep();
            }
        }
    }

    void GoSleep()
    {
        m_IsGoSleepTimerActive = false;
        m_GoSleepTimerValue = 0;

        CancelInvoke();

        // When neither idle sleep clip applies, the state is set to GoSleep and the delay is 0, so
        // OnGoneSleep fires at once.
        Invoke("OnGoneSleep", PlayGoSleepAnimation());
        VOEventManager.PlayEvent("MinigameWalkiesStopped");
    }

    private float PlayGoSleepAnimation()
    {
        if (m_DogState == eDogState.LeftIdle && m_GoSleepFromLeftAnim)
        {
            m_DogAnimation.CrossFade(m_GoSleepFromLeftAnim.name, 0.5f);
            return m_GoSleepFromLeftAnim.length;
        }
        else if (m_DogState == eDogState.RightIdle && m_GoSleepFromRightAnim)
        {
            m_DogAnimation.CrossFade(m_GoSleepFromRightAnim.name, 0.5f);
            return m_GoSleepFromRightAnim.length;
        }
        else
        {
            m_DogState = eDogState.GoSleep;
        }
        return 0; //abort going to sleep since are not in idle
    }

    void OnGoneSleep()
    {
        m_DogState = eDogState.Sleep;
        if (m_SleepAnim)
        {
            m_DogAnimation.CrossFade(m_SleepAnim.name, 0.5f);
        }
    }

    // This is waking up state, we will ignore events while waking up
    private void WakeUp()
    {
        m_DogState = eDogState.WakingUp;
        Invoke("OnWokenUp", PlayWakeUpAnimation());
    }

    // Waken up!
    void OnWokenUp()
    {
        // Waking always resumes from the left idle, whatever the pre-sleep side was.
        m_DogState = eDogState.LeftIdle;
    }

    float PlayWakeUpAnimation()
    {
        if (m_WakeUpAnim)
        {
            m_DogAnimation.CrossFade(m_WakeUpAnim.name, 0.5f);
            return m_WakeUpAnim.length;
        }
        return 0;
    }

    public override void CleanUp() 
    { 
        CancelInvoke();
    }

    #endregion

    #region internals
    private void ProcessSteps()
    {
        // no steps processing while sleeping or waking up
        if (m_DogState == eDogState.GoSleep || m_DogState == eDogState.WakingUp)
            return;

        if (m_PlayingStep)
        {
            //update the progress cursor
            m_CurrentStepPlayedTime += Time.deltaTime;
            if (m_Stage)
            {
                // Goes past 1 on the last frame because Lerp clamps, so the stage lands exactly on
                // one step's rotation.
                float percent = (m_CurrentStepPlayedTime / m_CurrentStepTime);
                float newValue = Mathf.Lerp(m_StepStageRotationStart, m_StepStageRotationStart + (m_StageRotateClockWise ? -m_StageRotationPerStep : m_StageRotationPerStep), percent);
                m_Stage.transform.eulerAngles = new Vector3(0, newValue, 0);
            }
            else
            {
                Debug.LogWarning("No stage set in WalkieDog");
            }
            if (m_CurrentStepPlayedTime > m_CurrentStepTime)
            {
                // we are done with this step!
                m_PlayingStep = false;
                // The finished step is dequeued only here, so m_StepsList[0] is always the step
                // now playing.
                m_StepsList.RemoveAt(0);
            }
        }

        if (m_PlayingStep) // hasn't finished playing step yet. Dont try to play another one!
            return;

        if (m_StepsList.Count > 0)
        {
            // start processing new step
            m_CurrentStepPlayedTime = 0;
            float currentStepSpeed = 0;

            switch (m_DogState)
            {
                case eDogState.LeftIdle: // transition from left idle, we crossfade the leg
                    m_DogState = eDogState.RightStep; // change state so the next step is the right way
                    if (m_StepRightAnim)
                    {
                        // Starting from idle uses the clip at its natural length, ignoring the
                        // measured step time.
                        currentStepSpeed = 1.0f;
                        m_DogAnimation[m_StepRightAnim.name].speed = currentStepSpeed;
                        m_CurrentStepTime = m_StepRightAnim.length;
                        if (m_CrossFadeIdleToWalkTime > 0)
                        {
                            m_DogAnimation.CrossFade(m_StepRightAnim.name, m_CrossFadeIdleToWalkTime);
                        }
                        else
                        {
                            m_DogAnimation.Play(m_StepRightAnim.name);
                        }
                    }
                    break;

                case eDogState.LeftStep: // already in motion, transition to right leg
                    m_DogState = eDogState.RightStep; // change state so the next step is the right way
                    if (m_StepRightAnim)
                    {
                        m_CurrentStepTime = m_StepsList[0];

                        // scale the speed based on the time of the last step vs a time given
                        currentStepSpeed = (m_StepRightAnim.length / m_CurrentStepTime);
                        m_DogAnimation[m_StepRightAnim.name].speed = currentStepSpeed;
                        m_DogAnimation.Play(m_StepRightAnim.name);
                    }
                    break;

                case eDogState.RightIdle:
                    m_DogState = eDogState.LeftStep; // change state so the next step is the right way
                    if (m_StepLeftAnim)
                    {
                        currentStepSpeed = 1.0f;
                        m_DogAnimation[m_StepLeftAnim.name].speed = currentStepSpeed;
                        m_CurrentStepTime = m_StepLeftAnim.length;

                        if (m_CrossFadeIdleToWalkTime > 0)
                        {
                            m_DogAnimation.CrossFade(m_StepLeftAnim.name, m_CrossFadeIdleToWalkTime);
                        }
                        else
                        {
                            m_DogAnimation.Play(m_StepLeftAnim.name);
                        }
                    }
                    break;

                case eDogState.RightStep:
                    m_DogState = eDogState.LeftStep; // change state so the next step is the right way
                    if (m_StepLeftAnim)
                    {
                        m_CurrentStepTime = m_StepsList[0];

                        // scale the speed based on the time of the last step vs a time given
                        currentStepSpeed = (m_StepLeftAnim.length / m_CurrentStepTime);
                        m_DogAnimation[m_StepLeftAnim.name].speed = currentStepSpeed;
                        m_DogAnimation.Play(m_StepLeftAnim.name);
                    }
                    break;
            }

            m_PlayingStep = true;
            m_StepStageRotationStart = m_Stage ? m_Stage.transform.eulerAngles.y : 0;
        }
        else if (m_DogState == eDogState.LeftStep || m_DogState == eDogState.RightStep)
        {
            // Returns to idle only once the queue is empty and the last step has finished.
            GoIdle();
        }
    }
    #endregion
}

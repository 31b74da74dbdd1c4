/*
 * Inspector-tuned values that BalanceMain reads: starting lean and fall speed, tilt scaling and
 * cap, the round list with a default round, voice-over and countdown timing, audio clips, and the
 * delays in seconds used for its scheduled Invoke calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class BalanceSettings : MinigameSettings {
    [Range(0.01f, 0.5f)]
    public float m_StartLeanAmount = 0.15f;
    public float m_StartFallSpeed = 0.1f;
    public float m_ConstantFallSpeedIncrease = 0.1f;
    public float m_InputFallSpeedIncrease = 0.1f;

    public float m_InputFallSpeedThreshold = 0.1f;

    [Range(10.0f, 90.0f)]
    public float m_MaxTiltAngle = 60;

    public float m_DebugTiltStrength = 0.2f;
    public float m_TiltStrengthMax = 1.5f; //setting max tilt

    /// <summary>
    /// Used at round 0 when m_Rounds is empty, and for the snack prefab and duration past the end
    /// of the list.
    /// </summary>
    public BalanceRound m_DefaultRound;
    public List<BalanceRound> m_Rounds;

    public bool m_AutomaticallyContinueToNextRound = true;

	//voice-over-timing
	public float m_MovementVORandomTimeMin = 4.0f;
	public float m_MovementVORandomTimeMax = 5.0f;

    public float m_CountdownGetLouderTime = 3.0f;
    public float m_CountdownRate = 0.5f;

    public AudioClip m_RoundWonShowAudioClip;
    public AudioClip m_RoundWonHideAudioClip;

    public AudioClip m_SnackLandAudioClip;
    public AudioClip m_SnackEatingAudioClip;
    public AudioClip m_HitGroundAudioClip;

    public AudioClip m_CountdownAudioClip;
    public AudioClip m_CountdownQuickAudioClip;

    public float m_SnackLandAtStartSoundTriggerTime = 4.2f;
    public float m_SnackLandAtRoundWonSoundTriggerTime = 3.2f;
    public float m_HitGroundSoundTriggerTime = 0.25f;
    public float m_SnackEatingSoundTriggerTime = 0.85f;
    public float m_SetupSnackForNextRoundTriggerTime = 3.1f;
    public float m_HideSnackTime = 1.8f;
}

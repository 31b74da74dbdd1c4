/*
 * Inspector-tuned values for the dodge-and-collect minigame. DodgeAndCollectMain reads them to
 * size lanes, pick the start lane, set the start speed and spawn interval, check the speed curve
 * and load the pattern XML.
 */
using UnityEngine;

public class DodgeAndCollectSettings : MinigameSettings 
{
    // Inspector Attributes
    public string m_XMLFileName = "ENTER FILENAME WITHOUT EXTENSION";
    [Range(10f, 50f)]   public float    m_CreationHeight            = 30f;
    [Range(0, 2)]       public int      m_StartPattern              = 0;
    public bool                         m_RandomizeStartPattern     = true;
    [Range(0f, 10f)]    public float    m_SinRandomAmplifyMax       = 1.5f;
    [Range(0f, 10f)]    public float    m_SinRandomFreqMax          = 1.5f;
    [Range(1, 10)]      public int      m_LaneCount                 = 3;
    [Range(20f, 100f)]  public float    m_GameWidth                 = 40f;
    /// <summary>
    /// This value has no range limit here; Initialize clamps it to 0..LaneCount-1.
    /// </summary>
    public int m_StartingLane = 1;
    public AnimationCurve m_SpeedIncreaseCurve;
    public AnimationCurve m_SpawnDensityCurve;

    /// <summary>
    /// This is the fraction of each lane's width in which LaneDogIsIn counts the dog as inside that
    /// lane.
    /// </summary>
    [Range(0f, 1f)]     public float    m_InLanePct                 = 0.6f;
    [Range(1f, 100f)]   public float    m_StartSpeed                = 2f;
    [Range(1f, 100f)]   public float    m_SpeedIncreaseMax          = 50f;
    [Range(0.1f, 5f)]   public float    m_StartSpawnDensity         = 2f;
    [Range(1f, 100f)]   public float    m_SpawnDensityIncreaseMax   = 50f;
    [Range(30f, 600f)]  public float    m_TimeToReachMaxDifficulty  = 120f;
    public bool m_ShowParticles = false;

    public AudioClip m_SwitchLaneAudioClip;
}

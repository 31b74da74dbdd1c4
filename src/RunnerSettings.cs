/*
 * Adds runner-specific values to the dodge-and-collect settings. These are angle limits in
 * degrees, the collectable and reward prefabs, lists of reward, obstacle and high-reward objects,
 * jump audio, a crash voice-over delay and a flag for moving collectables on a crash.
 */
using UnityEngine;
using System.Collections.Generic;

public class RunnerSettings : DodgeAndCollectSettings 
{
    [Range(0f, 90f)]    public float m_CreationAngle            = 75f;
    [Range(0f, 90f)]    public float m_KillAngle                = 8f;
    [Range(0f, 90f)]    public float m_PassedAngle              = 1f;
    [Range(0f, 10f)]    public float m_CollectableHitAngle      = 1f;

    public RunnerCollectable m_CollectablePrefab;
    public GameObject m_RewardPrefab;
    public List<GameObject> m_RewardCollectables = new List<GameObject>();
    public List<GameObject> m_DodgeObstacles = new List<GameObject>();
    public List<GameObject> m_JumpObstacles = new List<GameObject>();
    public List<GameObject> m_HighRewardCollectables = new List<GameObject>();

    public AudioClip m_JumpAudioClip;
    public float m_DelayForCrashVO = 0.2f;
    public bool m_MoveCollectablesOnCrash = true;
}

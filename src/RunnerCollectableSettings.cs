/*
 * Per-prefab component that RunnerCollectable.Reset looks up on each spawned instance. It supplies
 * the score, pickup particles, mesh hiding and sound, the position, rotation and scale variation,
 * and the extra height for high-reward items.
 */
using UnityEngine;

public class RunnerCollectableSettings : MonoBehaviour
{
    public bool m_OnCollectedShowParticles;
    public bool m_OnCollectedHideMesh;
    public AudioClip m_OnCollectedAudioClip;

    public Vector3 m_PositionVariation = new Vector3(0f, 0f, 0f);
    public Vector3 m_RotationVariation = new Vector3(0f, 10f, 0f);

    public Vector3 m_ScaleVariation = new Vector3(0f, 0f, 0f);
    public bool m_UniformScaleVariation = true;

    [Range(0f, 10f)]
    public float m_SinRandomAmplifyMax = 1.5f;

    [Range(0f, 10f)]
    public float m_SinRandomFreqMax = 1.5f;

    public float m_JumpClearHeight = 5f;
    public float m_HighRewardHeight = 3f;
    public int m_OnCollectedScore = 1;

    public int m_OnCollectedParticleCount = 30;

	public float m_Volume = 1.0f;
	public float m_Pitch = 1.0f;
}

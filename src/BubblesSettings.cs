/*
 * Inspector-tuned values for the bubbles game, added on top of the shared dodge-and-collect
 * settings: prefab, timing, pop heights, kill height, scale and position variation, per-bubble
 * time changes and particle speed. The Range attributes only limit the inspector sliders, so
 * values set from code are not clamped.
 */
using UnityEngine;
using System;

public class BubblesSettings : DodgeAndCollectSettings
{
    [Range(-25f, 25f)]
    public float m_PopGroundHeight;
    public Bubble m_BubblePrefab;

    [Range(0.1f, 120f)]
    public float m_StartGameTime = 20.0f;
    [Range(0.1f, 60f)]
    public float m_MaxGameTime = 30.0f;

    [Range(0.5f, 25f)]
    public float m_BubblePopMax = 12.75f;
    [Range(0.5f, 25f)]
    public float m_BubblePopMin = 7f;

    [Range(-10f, 0f)]
    public float m_KillHeight = -10f;
    [Range(0.1f, 10f)]
    public float m_BubbleScale = 2f;

    public bool m_UniformScaleVariation = true;
    public Vector3 m_ScaleVariation = new Vector3(0.25f, 0.25f, 0f);

    public Vector3 m_PositionVariation = new Vector3(1f, 1f, 0.5f);

    public float m_GoodBubbleTimeGain = 1.0f;
    public float m_BadBubbleTimeLoss = -2.0f;

    [Range(0f, 100f)]
    public float m_ParticlesStartSpeed = 2f;
}

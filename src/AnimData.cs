/*
 * Serializable settings for one animation clip: whether it is additive or uses root motion, one
 * curve per component of the root position and rotation, a random-choice weight, a crossfade
 * duration, and a list of sound events, each set to play at a point in the clip.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AnimData
{
	public AnimationClip m_AnimClip;
	
	public bool m_IsAdditive = false;
	
	public bool m_UsesRootMotion = false;
	
	/// <summary>
	/// Marks that the seven root motion curves below have been filled in.
	/// </summary>
	public bool m_RootMotionCurvesReady = false;
	
	[SerializeField] public AnimationCurve m_RootMotionPositionX;
	[SerializeField] public AnimationCurve m_RootMotionPositionY;
	[SerializeField] public AnimationCurve m_RootMotionPositionZ;
	[SerializeField] public AnimationCurve m_RootMotionRotationX;
	[SerializeField] public AnimationCurve m_RootMotionRotationY;
	[SerializeField] public AnimationCurve m_RootMotionRotationZ;
	[SerializeField] public AnimationCurve m_RootMotionRotationW;
	
	public int m_RandomChanceMultiplier = 1;
	
	public float m_CrossfadeInOutDuration = 0.5f;
	
	[System.Serializable]
	public class C_SoundEvent
	{
		public string m_VOEventKey = string.Empty;
		public AudioClip m_AudioClip;
		/// <summary>
		/// Point in the clip at which the event fires, as a fraction of its length (0 is the start,
		/// 1 the end).
		/// </summary>
		public float m_TriggerNormalizedTime = 0.5f;
		
		/// <summary>
		/// Per-play flag that lets an event fire only once per pass through the clip.
		/// </summary>
		[HideInInspector] public bool m_HasBeenFired;
		
		[HideInInspector] public AudioSource m_SourcePlayer = null;
	}
	
	public List<C_SoundEvent> m_SoundEvents = new List<C_SoundEvent>();
}

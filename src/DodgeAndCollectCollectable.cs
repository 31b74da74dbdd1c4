/*
 * Base behaviour for a pooled lane item. Awake caches the transform, and Start disables the
 * component and marks it not alive. Move, Collect and Kill are empty hooks for subclasses.
 */
using UnityEngine;

public class DodgeAndCollectCollectable : MonoBehaviour 
{
    public int m_OnCollectedScore = 1;

	// Visible additional attributes
	[HideInInspector]	public bool m_IsAlive;
	[HideInInspector]	public bool m_IsCollected;
	[HideInInspector]	public int m_LaneIndex = -1;


	// Code attributes
	protected float m_SinRandomAmplify;
	protected float m_SinRandomFreq;
	protected ParticleSystem m_Particles;
	protected Transform m_Transform;


	public virtual void Awake() { m_Transform = transform; }

	public virtual void Start() { this.enabled = false; m_IsAlive = false; }

	public virtual void Move(float inSpeed) {}

	public virtual void Collect() {}

	public virtual void Kill() {}



}

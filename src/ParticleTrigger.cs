/*
 * Plays or stops a particle system: on enable or disable, through the MSG_Activate and
 * MSG_Deactivate messages, or at Start according to m_StartActive.
 */
using UnityEngine;

public class ParticleTrigger : MonoBehaviour
{
	public static string ACTIVMSG = "MSG_Activate";
	public static string DEACTMSG = "MSG_Deactivate";
	public ParticleSystem m_ParticleSystem = null;
	public bool m_StartActive = false;
	public bool m_ActiveOnEnabled = true;
	/// <summary>
	/// Unity calls OnEnable before Start, so Activate and Deactivate may run Start early; this flag
	/// keeps its setup to a single run.
	/// </summary>
	bool m_bStarted = false;
	
	void Start ()
	{
		if (!m_bStarted)
		{
			m_bStarted = true;
			
			if (m_ParticleSystem == null)
			{
				// Falls back to the legacy particleSystem component on this object; without one,
				// the component disables itself.
				m_ParticleSystem = particleSystem;
			}
			if (m_ParticleSystem == null)
			{
				enabled = false;
				return;
			}
			
			if (m_StartActive)
			{
				Activate();
			}
			else
			{
				Deactivate();
			}
		}
	}
	
	void OnEnable()
	{
		if (m_ActiveOnEnabled)
		{
			Activate();
		}
	}
	
	void OnDisable()
	{
		if (m_ActiveOnEnabled)
		{
			Deactivate();
		}
	}
	
	void MSG_Activate()
	{
		if (!m_bStarted)
		{
			Start();
		}
		if (m_ParticleSystem != null && !m_ParticleSystem.isPlaying)
		{
			Activate();
		}
	}
	
	void MSG_Deactivate()
	{
		if (!m_bStarted)
		{
			Start();
		}
		if (m_ParticleSystem != null && m_ParticleSystem.isPlaying)
		{
			Deactivate();
		}
	}
	
	void Activate()
	{
		if (!m_bStarted)
		{
			Start();
		}
		if (m_ParticleSystem != null)
		{
			m_ParticleSystem.Play();
		}
	}
	
	void Deactivate()
	{
		if (!m_bStarted)
		{
			Start();
		}
		if (m_ParticleSystem != null)
		{
			m_ParticleSystem.Stop();
		}
	}
}

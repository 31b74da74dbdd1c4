/*
 * Shakes Camera.main every LateUpdate by a random offset of up to ±m_CameraShakeStrength on each
 * axis. The offset fades as 1 − r² over m_CameraShakeDuration, or stays at full strength when the
 * shake is infinite. EnableCameraShake(true) resets the timer and offsets and enables the
 * component. EnableCameraShake(false) puts the camera back, either at the recorded stationary
 * location or by subtracting the summed offset.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	public float m_CameraShakeDuration = 0.4f;
	public float m_CameraShakeStrength = 0.9f;
	
	public bool m_IsStationaryCamera = false;
	
	public bool CameraShakeEnabled{get;set;}

	private float m_CameraShakeTimer;
	
	private Vector3 m_PrevShakeOffset;
	private Vector3 m_TotalShakeOffset;
	
	private bool m_Infinite;
	
	private Vector3 m_StationaryCameraLocation;
	
	void Awake ()
	{
		// The component starts disabled, so LateUpdate does not run until EnableCameraShake(true)
		// enables it.
		enabled = false;
		CameraShakeEnabled = false;
	}
	
	void LateUpdate()
	{
		if(CameraShakeEnabled)
		{
			UpdateCameraShake();
		}
	}
	
	public void EnableCameraShake(bool inEnable, bool inInfinite = false)
	{
		if(inEnable)
		{
			if(CameraShakeEnabled)
			{
				// A second enable while already shaking does not restart the timer or the offsets.
				return;
			}
			
			if(inInfinite == true)
			{
				m_Infinite = true;
			}
			else if(m_CameraShakeDuration <= 0.0f)
			{
				Debug.LogWarning("CameraShake is supposed to use a given duration, but it has not been set!");
				return;
			}
			else
			{
				m_Infinite = false;
			}
			
			CameraShakeEnabled = true;
			m_CameraShakeTimer = 0;
			m_PrevShakeOffset = Vector3.zero;
			m_TotalShakeOffset = Vector3.zero;
			
			// Set the camera location.
			if(m_IsStationaryCamera == true)
			{
				m_StationaryCameraLocation = Camera.main.transform.position;
			}
			
			// Remain enabled, so that the behaviour's update function still gets called.
			enabled = true;
		}
		else
		{
			if(CameraShakeEnabled == false)
			{
				return;
			}
			
			CameraShakeEnabled = false;
			
			// Reset the camera location.
			if(m_IsStationaryCamera == true)
			{
				Camera.main.transform.position = m_StationaryCameraLocation;
			}
			else
			{
				Camera.main.transform.position -= m_TotalShakeOffset;
			}
			
			// Disable the component.
			enabled = false;
		}
	}
	
	void UpdateCameraShake()
	{
		m_CameraShakeTimer += Time.deltaTime;
		
		// A timed shake ends through EnableCameraShake(false), which undoes the offset; an
		// infinite shake runs until it is disabled from outside.
		if(m_Infinite == false && m_CameraShakeTimer >= m_CameraShakeDuration)
		{
			EnableCameraShake(false);
			return;
		}
		
		// Example: duration 0.4, strength 0.9 and timer 0.2 give r = 0.5 and factor 0.9 × (1 −
		// 0.25) = 0.675.
		float r = m_CameraShakeTimer / m_CameraShakeDuration;
		float shakeFactor = m_Infinite == true ? m_CameraShakeStrength : m_CameraShakeStrength * (1.0f-r*r);
		
		Vector3 shakeOffset = new Vector3(NextRandom(), NextRandom(), NextRandom()) * shakeFactor;
		
		if(m_IsStationaryCamera == true)
		{
			Camera.main.transform.position = m_StationaryCameraLocation + shakeOffset;
		}
		else
		{
			// Only this frame's change is added, so camera movement from other scripts is kept,
			// and m_TotalShakeOffset always holds what disabling must subtract.
			Vector3 offsetDelta = shakeOffset - m_PrevShakeOffset;
			Camera.main.transform.position += offsetDelta;
			
			m_TotalShakeOffset += offsetDelta;
			m_PrevShakeOffset = shakeOffset;
		}
	}
	
	float NextRandom()
	{
		// Random.value in [0,1] is mapped to [-1,1].
		return Random.value * 2 - 1;
	}
}

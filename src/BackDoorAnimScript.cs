/*
 * Plays the door's open and close sounds, and shakes the main camera once the door has closed.
 */
using UnityEngine;

public class BackDoorAnimScript : MonoBehaviour
{
	public AudioClip m_DoorOpenClip;
	public AudioClip m_DoorCloseClip;
	public float m_DoorOpenVolume=1.0f;
	public float m_DoorCloseVolume=1.0f;
	public Shake.C_ShakeInfo m_DoorCloseShake = new Shake.C_ShakeInfo();
	
	public void OnDoorOpen()
	{
		NGUITools.PlaySound(m_DoorOpenClip, m_DoorOpenVolume);
	}
	
	public void OnDoorClose()
	{
		NGUITools.PlaySound(m_DoorCloseClip, m_DoorCloseVolume);
	}
	
	/// <summary>
	/// Shakes the main camera's object, so a camera tagged MainCamera must exist when this fires.
	/// </summary>
	public void OnDoorClosed()
	{
		Shake.Play(Camera.main.gameObject, m_DoorCloseShake, false);
	}
}

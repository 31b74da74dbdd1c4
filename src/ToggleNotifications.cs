/*
 * At Start the saved notifications index is shown on the toggle; each later toggle change is
 * applied and saved.
 */
using UnityEngine;

public class ToggleNotifications : MonoBehaviour 
{
	public bool m_ActiveByDefault = true;
	
	public void Start()
	{
		BS_Toggle toggle = GetComponent<BS_Toggle>();
		if ( toggle != null )
		{
			toggle.SetActiveIndex( PlayerPrefs.GetInt( "NotificationsActive", m_ActiveByDefault ? 1 : 0 ), true );
		}
		
		// This only needs to be done once.
		enabled = false;
	}
	
	public void OnToggle( int idx )
	{
		// Only index 1 enables notifications.
		NotificationsHandler.EnableNotifications(idx == 1);
		PlayerPrefs.SetInt( "NotificationsActive", idx );
	}
}

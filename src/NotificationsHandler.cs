using UnityEngine;

/// <summary>
/// Holds the player's choice of device notifications (ToggleNotifications stores and re-applies
/// it). Nothing in the game schedules a notification, so the choice is only kept and reported.
/// </summary>
public static class NotificationsHandler
{
	private static bool m_bEnabled = true;

	public static bool Enabled
	{
		get { return m_bEnabled; }
	}

	public static void EnableNotifications(bool enable)
	{
		m_bEnabled = enable;
		Debug.Log("Notifications " + (enable ? "enabled" : "disabled"));
	}
}

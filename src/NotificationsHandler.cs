using UnityEngine;

/// <summary>
/// Takes the player's choice of device notifications (ToggleNotifications stores and re-applies
/// it). Nothing in the game schedules a notification, so the choice is only reported.
/// </summary>
public static class NotificationsHandler
{
	public static void EnableNotifications(bool enable)
	{
		Debug.Log("Notifications " + (enable ? "enabled" : "disabled"));
	}
}

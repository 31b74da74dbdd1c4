using UnityEngine;

/// <summary>
/// Lets one group claim an object, so only that group, or a forced call, can hide it again.
/// </summary>
public class GUIObjectController : MonoBehaviour 
{
	/// <summary>
	/// Gets a value indicating whether this instance is active.
	/// </summary>
	/// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
	public bool IsActive { get{ return m_User != null; } }

	private GUIController.C_GUIGroup	m_User = null;

	/// <summary>
	/// Just activates the object, group name is stored for user.
	/// </summary>
	/// <param name="user">user.</param>
	public void Activate( GUIController.C_GUIGroup user, bool bForce = false )
	{
		if ( !IsActive || bForce )
		{
			m_User = user;
			gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Just deactivates the object, group name is checked to make sure no other group has
	/// activated the object before the current group dumps the queue.
	/// </summary>
	/// <param name="user">user.</param>
	public void Deactivate( GUIController.C_GUIGroup user, bool bForce = false )
	{
		// An object with no owner, or one owned by this caller, can be hidden. One claimed by
		// another group stays visible.
		if ( !IsActive || user == m_User || bForce )
		{
			m_User = null;
			gameObject.SetActive( false );
		}
	}
}

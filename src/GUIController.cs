using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// The GUI Controller class allows for multiple GUIGroups to be assigned. A group would be a scene 'Chapter' with the relevant
/// GUI objects encapsulated into an object with the correct components. Examples would be
/// 
/// MainMenu
/// LoadHouse
/// LoadClues
/// Roaming
/// ExamineObject
/// ChangeScene_CALC
/// TextRead
/// VideoPlayback
/// 
/// This allows for only enabling GUI components that are relevant to the player's interaction with the game. It also means
/// the game can have complicated nested interactions, e.g. Looking at an object, then starting a video, while a melody plays,
/// that might be interrupted by a speech event.
/// 
/// Each GUI group stores a number of criteria, for example current objects to disable, or the most relevant information object that
/// the group contains. Thus only this information is shown to the player.
/// 
/// </summary>
public class GUIController : MonoBehaviour
{
	/// <summary>
	/// Name used by SwitchToGroup(string) when it is given a null or empty name.
	/// </summary>
	private const string kDEFAULT_GROUP_NAME = "Roaming";

	/// <summary>
	/// A named set of GUI objects that are switched on and off together, along with the VO
	/// priorities that apply while the set is showing.
	/// </summary>
	[Serializable]
	public class C_GUIGroup 
	{
		public string m_Name;

		public C_VOEventPriority_Editor[] m_VOEvents = null;

		public bool IsActive                                            { get { return m_bActive; } }

		public List<GameObject> m_GUIObjects = new List<GameObject>();

		private List<MonoBehaviour> m_ComponentsMonitor = new List<MonoBehaviour>();

		/// <summary>
		/// Set once by StoreMonitoredComponents, so later activations reuse the cached list unless
		/// bForce is passed.
		/// </summary>
		private bool m_bMonitoredComponentsStored = false;
		private bool m_bActive = false;

		private DialoguePlayer m_DialoguePlayer = null;
		private bool m_bSearchedForDialoguePlayer = false;

		/// <summary>
		/// Clears the cached dialogue player after an editor change, so the next call searches again.
		/// </summary>
		public void OnValidate()
		{
			m_DialoguePlayer = null;
			m_bSearchedForDialoguePlayer = false;
		}

		/// <summary>
		/// Gets the monitored components.
		/// </summary>
		/// <param name="bForce">If set to <c>true</c> b force.</param>
		public void StoreMonitoredComponents(bool bForce = false)
		{
			// A forced call appends to m_ComponentsMonitor without clearing it, so any component
			// found before is added a second time.
			if ( m_bMonitoredComponentsStored && !bForce )
				return;

			foreach ( GameObject obj in m_GUIObjects )
			{
				ActiveOnActiveInfoCondition[] ActiveOnActiveInfoArr = obj.gameObject.GetComponentsInChildren<ActiveOnActiveInfoCondition>();
				foreach ( ActiveOnActiveInfoCondition ActiveOnActiveInfoObj in ActiveOnActiveInfoArr )
				{
					m_ComponentsMonitor.Add( ActiveOnActiveInfoObj );
				}
			}

			m_bMonitoredComponentsStored = true;
		}

		/// <summary>
		/// Groups the activate. GuiObjects that exist in the ignore group are not activated.
		/// </summary>
		/// <param name="excludeGroup">Exclude group.</param>
		public void Activate( C_GUIGroup excludeGroup = null, bool bForce = false )
		{
			// m_bActive is set even when the body is skipped, so calling this twice without bForce
			// only sets the objects and VO priorities up once.
			if ( !IsActive || bForce )
			{
				foreach ( GameObject obj in m_GUIObjects )
				{
					// Find the objects that we are not to exclude.
					if ( excludeGroup == null || !excludeGroup.Contains( obj ) )
					{
						obj.gameObject.SetActive( true );
					}
				}

				// Add voevents.
				foreach( C_VOEventPriority_Editor eventObj in m_VOEvents )
				{
					eventObj.SetOwnerName( "[GUIGroup] " + m_Name );
					VOEventController.AddPriority( eventObj );
				}

				// Store the monitored objs.
				StoreMonitoredComponents();

				// Now activate any monitored objects that should be active.
				foreach( MonoBehaviour obj in m_ComponentsMonitor )
				{
					if ( obj is ActiveOnActiveInfoCondition )
					{
						obj.gameObject.SetActive( ( obj as ActiveOnActiveInfoCondition ).ShouldBeActive() );
					}
				}
			}

			m_bActive = true;
		}

		/// <summary>
		/// Groups the deactivate.
		/// </summary>
		/// <param name="excludeGroup">Exclude group.</param>
		public void Deactivate( C_GUIGroup excludeGroup = null, bool bForce = false)
		{ 
			// As with Activate, m_bActive is cleared even when the body is skipped.
			if ( IsActive || bForce )
			{
				// Deactivate the current objects.
				foreach ( GameObject obj in m_GUIObjects )
				{
					// Find the objects that we are not to exclude.
					if ( excludeGroup == null || !excludeGroup.Contains( obj ) )
					{
						// Comparing with == null uses Unity's overloaded operator, so this also
						// catches a list slot whose object has been destroyed.
						if(obj == null) {
							Debug.LogWarning("An empty GUIObj detected in GUIGroup '" + m_Name + "'");
							continue;
						} else {
							obj.gameObject.SetActive( false );						
						}
					}
				}

				// Remove the priorities.
				foreach( C_VOEventPriority eventObj in m_VOEvents )
				{
					VOEventController.RemovePriority( eventObj );
				}

				// activate any monitored objects - there's no need to check for information, they can only been enabled when the information is available.
				foreach( MonoBehaviour obj in m_ComponentsMonitor )
				{
					obj.gameObject.SetActive( true );
				}
			}

			m_bActive = false;
		}

		/// <summary>
		/// Gets the dialogue player.
		/// </summary>
		/// <returns>The dialogue player.</returns>
		public DialoguePlayer GetDialoguePlayer()
		{
			// If we haven't already tried to find the player, then do so now.
			if ( m_DialoguePlayer == null && !m_bSearchedForDialoguePlayer )
			{
				// Cycle each gui object and find the first active interaction point.
				foreach ( GameObject gui in m_GUIObjects )
				{
					m_DialoguePlayer = gui.GetComponentInChildren<DialoguePlayer>();
					if ( m_DialoguePlayer != null )
						break;
				}

				m_bSearchedForDialoguePlayer = true;
			}

			return m_DialoguePlayer;
		}

		/// <summary>
		/// Contains the specified guiObj.
		/// </summary>
		/// <param name="guiObj">GUI object.</param>
		public bool Contains( GameObject guiObj )
		{
			return m_GUIObjects.Contains( guiObj );
		}

		/// <summary>
		/// Finds the object.
		/// </summary>
		/// <returns>The object.</returns>
		/// <param name="address">Address.</param>
		public GameObject FindObject( string address )
		{
			// Each root is searched in list order, and the first match wins.
			GameObject foundObj = null;

			foreach ( GameObject guiObj in m_GUIObjects )
			{
				foundObj = LucidStaticUtils.FindByAddress( guiObj, address );
				if ( foundObj != null )
					return foundObj;
			}

			return null;
		}
	}

	/// <summary>
	/// The start group, this group will be activate when the scene starts - it is serialised to allow users to change
	/// the name without needing to adjust the code.
	/// </summary>
	public string m_StartGroupName;
	private C_GUIGroup m_StartGroup = null;

	// Static instance.
	private static GUIController						m_Instance;
	/// <summary>
	/// Lazy lookup, so static callers can run before Start has set m_Instance.
	/// </summary>
	public static GUIController instance 
	{
		get
		{
			if ( m_Instance == null )
			{	
				m_Instance = FindObjectOfType( typeof(GUIController) ) as GUIController;
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Gets or sets the active group, allows calls from external scripts such as
	/// GUIController.ActiveGroup = GUIController.FindGroup( "GroupName" ).
	/// </summary>
	/// <value>The active group.</value>
	public static C_GUIGroup ActiveGroup 
	{ 
		get
		{
			return instance.m_ActiveGroup;
		}
		set 
		{ 
			SwitchToGroup( value ); 
		}
	}

	/// <summary>
	/// The previous group, this is used to return the user to their previous group if needed.
	/// </summary>
	private C_GUIGroup m_PreviousGroup = null;

	/// <summary>
	/// The available GUI groups.
	/// </summary>
	public List<C_GUIGroup> m_GUIGroups = new List<C_GUIGroup>();

	/// <summary>
	/// The active group.
	/// </summary>
	private C_GUIGroup m_ActiveGroup = null;

	void Start()
	{
		// Every group except the start group is force-deactivated, whatever its saved state. If
		// the start group name is not found, every group is deactivated and no group is active.
		m_Instance = this;

		// Find the start group.
		m_StartGroup = FindGroup( m_StartGroupName );

		// deactivate all except the starting group.
		foreach (C_GUIGroup guiGroup in m_GUIGroups )
		{
			if ( m_StartGroup == null || m_StartGroup != guiGroup )
			{
				guiGroup.Deactivate( null, true );
			}
		}

		// Switch to the start group
		ActiveGroup = m_StartGroup;
	}

	/// <summary>
	/// Resets all groups - handy for when values are changed in the editor.
	/// </summary>
	void OnValidate()
	{
		foreach ( C_GUIGroup guiGroup in m_GUIGroups )
		{
			guiGroup.OnValidate();
		}
	}

	/// <summary>
	/// Switchs to 'no group', this dumps all current objects.
	/// </summary>
	public static void SwitchToNone()
	{
		ActiveGroup = null;
	}

	/// <summary>
	/// Switchs to group, by using the supplied name.
	/// </summary>
	/// <param name="groupName">Group name.</param>
	static public bool SwitchToGroup( string groupName )
	{
		// If the given name is empty, use the default group.
		if ( string.IsNullOrEmpty( groupName ) )
		{
			groupName = kDEFAULT_GROUP_NAME;
		}

		// The comparison ignores case, so "roaming" is treated as already active when "Roaming" is
		// showing.
		if ( ActiveGroup == null || !ActiveGroup.m_Name.Equals( groupName, StringComparison.OrdinalIgnoreCase ) )
		{
			C_GUIGroup guiGroup = FindGroup( groupName );
			if ( guiGroup != null )
			{
				ActiveGroup = guiGroup;
				return true;
			}

			Debug.LogWarning( "Failed to find the GUI group name '" + groupName + "'" );
			return false;
		}

		return true;
	}

	/// <summary>
	/// Switchs to the previous group.
	/// </summary>
	static public void SwitchToPreviousGroup()
	{
		// This resolves to the C_GUIGroup overload. If there is no previous group, it switches to
		// no group.
		SwitchToGroup( instance.m_PreviousGroup );
	}

	/// <summary>
	/// This is the actual switch call that passes the data around, it is called internally using groupName (as its so much
	/// easier for users.
	/// </summary>
	/// <param name="dstGroup">Destination group.</param>
	static public void SwitchToGroup( C_GUIGroup dstGroup )
	{
		if ( instance.m_ActiveGroup == dstGroup )
			return;

		// Deactivate the current group, if there is one.
		if ( instance.m_ActiveGroup != null )
		{
			// dstGroup is passed as the exclude set, so objects shared by both groups are not
			// turned off before the new group turns them on.
			instance.m_ActiveGroup.Deactivate( dstGroup );
		}

		// Activiate the new group, if not null.
		if ( dstGroup != null )
		{
			dstGroup.Activate();
		}

		// Set after the switch and before m_ActiveGroup changes, so it holds the group that was
		// just left. Calling SwitchToPreviousGroup twice therefore toggles between two groups.
		instance.m_PreviousGroup = instance.m_ActiveGroup;

		// Finally save the group.
		instance.m_ActiveGroup = dstGroup;
	}

	/// <summary>
	/// Finds the group for the corresponding name.
	/// </summary>
	/// <returns>The group.</returns>
	/// <param name="name">Name.</param>
	static public C_GUIGroup FindGroup( string name )
	{
		foreach( C_GUIGroup grp in instance.m_GUIGroups )
		{
			// Throws if any group has a null m_Name, and stops at the first match if names are
			// duplicated.
			if ( grp.m_Name.Equals( name, StringComparison.OrdinalIgnoreCase ) )
			{
				return grp;
			}
		}

		return null;
	}
}

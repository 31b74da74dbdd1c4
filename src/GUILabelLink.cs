using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rewrites a UILabel every frame by replacing tags with the current values of linked Ref objects.
/// Key links are applied to the localisation key before it is localised.
/// </summary>
public class GUILabelLink : MonoBehaviour 
{
	public class C_Link
	{
		public string		m_Tag;
		public Ref			m_rObject;

		public C_Link( string tag, Ref obj )
		{
			m_Tag = tag;
			m_rObject = obj;
		}
	}

	private UILabel					m_Label = null;
	private bool					m_bStarted = false;

	/// <summary>
	/// Value links are replaced in the localised text. Key links are replaced in the raw key first.
	/// </summary>
	private List< C_Link >			m_LinkData = new List< C_Link >();
	private List< C_Link >			m_KeyLinkData = new List< C_Link >();

	private string					m_InitialString = string.Empty;
	private string					m_InitialKey = string.Empty;
	private bool					m_Localised = true;

	/// <summary>
	/// This is because this class is created before the localized label is found.
	/// </summary>
	private bool					HasKeyLinks { get { return m_KeyLinkData.Count > 0; } }

	/// <summary>
	/// Adds the link.
	/// </summary>
	/// <param name="tag">Tag.</param>
	/// <param name="obj">Object.</param>
	void AddLink( C_Link link, bool isKeyLink = false )
	{
		// SetLink can run before Awake when the component has just been added, so the initial text
		// and key are captured here first.
		if ( !m_bStarted )
		{
			Awake();
		}

		if ( isKeyLink )
		{
			m_KeyLinkData.Add( link );
		} 
		else
		{
			m_LinkData.Add( link );
		}

		// The visible count is only raised while enabled. OnEnable and OnDisable keep it balanced
		// for every link after that.
		if ( enabled )
		{
			link.m_rObject.IncrementVisibleCount();
		}
	}

	/// <summary>
	/// Sets a link, between the label and the tag provided. For example, setLink( "#NUM_CLUES#", m_NumCluesObj, m_Label)
	/// </summary>
	/// <param name="tag">Tag.</param>
	/// <param name="refObject">Reference object.</param>
	/// <param name="label">Label.</param>
	static public bool SetLink( string tag, Ref refObject, UILabel label, bool isKeyLink = false )
	{
		if ( tag != null && refObject != null && label != null )
		{
			GUILabelLink labelLink = label.GetComponent< GUILabelLink >();
			if ( labelLink == null )
			{
				labelLink = label.gameObject.AddComponent< GUILabelLink >();
			}

			// Contains only checks value links, so a tag already used as a key link can be added
			// again.
			if ( !labelLink.Contains( tag ) )
			{
				labelLink.AddLink( new C_Link( tag, refObject ), isKeyLink );
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Determines if there is a link with the provided tag key.
	/// </summary>
	/// <returns><c>true</c> if this instance contains the specified tag; otherwise, <c>false</c>.</returns>
	/// <param name="tag">Tag.</param>
	public bool Contains( string tag )
	{
		foreach ( C_Link link in m_LinkData )
		{
			if ( link.m_Tag == tag )
				return true;
		}

		return false;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake () 
	{
		if( !m_bStarted )
		{
			m_bStarted = true;
			m_Label = GetComponent< UILabel >();

			if( m_Label == null )
			{
				enabled = false;
				return;
			}
			
			// Initialize the label string.
			UILocalize localize = GetComponent< UILocalize >();
			if( localize != null ) 
			{
				m_InitialKey = localize.key;
				// UILocalize is removed so it cannot overwrite the text this component writes. The
				// key it held is localised here instead.
				DestroyImmediate( localize ); // Destroy the label component, so updates from UILocalize don't wrk in times we don't wnat
				m_Localised = false;
			} 
			else 
			{
				m_Localised = true;
			}


			// Until the first localisation happens, this is the label's raw text.
			m_InitialString = m_Label.text;
		}
	}

	/// <summary>
	/// Updates the label text from the linked values.
	/// </summary>
	void Update()
	{
		if ( m_Label != null )
		{
			// First, do we want to localize (only localize is a key has been provided).
			string initialString = m_InitialKey;
			// When key links exist, the key is rebuilt and localised again every frame, so a
			// changed value can pick a different localisation entry.
			if ( HasKeyLinks && !string.IsNullOrEmpty( m_InitialKey ) )
			{
				initialString = ConfigureString( m_InitialKey, m_KeyLinkData );
				m_Localised = false;
			}

			// Do we need to localize the initial string?
			if ( !m_Localised )
			{
				m_InitialString = Localization.Localize( initialString );
				m_Localised = true;
			}

			m_Label.text = ConfigureString( m_InitialString, m_LinkData );
		}
	}

	/// <summary>
	/// Replaces each link's tag in the source string with the linked value.
	/// </summary>
	/// <returns>The configured string.</returns>
	/// <param name="srcString">Source string.</param>
	/// <param name="linkData">Link data.</param>
	string ConfigureString( string srcString, List<C_Link> linkData )
	{
		foreach ( C_Link link in linkData )
		{
			// A link with an empty tag replaces the whole string with its value, and any links
			// after it are ignored.
			if ( link.m_Tag == string.Empty )
			{
				srcString = link.m_rObject.ToString();
				break;
			}

			srcString = srcString.Replace( link.m_Tag, link.m_rObject.ToString() );
		}

		return srcString;
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		foreach ( C_Link link in m_LinkData )
		{
			link.m_rObject.IncrementVisibleCount();
		}
		foreach ( C_Link link in m_KeyLinkData )
		{
			link.m_rObject.IncrementVisibleCount();
		}
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		foreach ( C_Link link in m_LinkData )
		{
			link.m_rObject.DecrementVisibleCount();
		}
		foreach ( C_Link link in m_KeyLinkData )
		{
			link.m_rObject.DecrementVisibleCount();
		}
	}
}

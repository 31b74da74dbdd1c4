using UnityEngine;

/// <summary>
/// An example of a replacement, to use:
/// 
/// 1.	Add this script to the Label you wish to replace a value in.
/// 
/// 2. 	Below is the relevant information:
/// 
/// Name:		Text
/// Default:	Replacement
/// 
/// 
/// eClientInfoType - m_PrimaryPOI
/// #POI_NAME# -	Current POI name.
/// 
/// 
/// 3.	Done!
/// </summary>
public class ActiveClientReplace : MonoBehaviour 
{
	public ClientManager.eClientInfoType				Type;
	public string										Tag;

	/// <summary>
	/// Used by OnValidate to spot a change of Type.
	/// </summary>
	[SerializeField, HideInInspector]
	private ClientManager.eClientInfoType				prevType;

	void Start ()
	{
		UILabel label = gameObject.GetComponent< UILabel >();
		if( label != null )
		{
			// Links a value, not a key. The tag is replaced in the already-localised text.
			GUILabelLink.SetLink( Tag, ClientManager.GetRefOfType( Type ), label, false );
		}
		else
		{
			Debug.LogError( "Cannot use ActiveClientReplace on a gameObject that does not use a UILabel link component." );
		}
	}

	void OnValidate()
	{
		// The tag is only reset to the type's default when Type changes, so a hand-edited tag
		// survives other inspector edits.
		if ( prevType != Type )
		{
			Tag = ClientManager.GetDefaultReplacementTagForType( Type );
		}

		prevType = Type;
	}
}

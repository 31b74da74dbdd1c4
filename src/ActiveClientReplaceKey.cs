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
public class ActiveClientReplaceKey : MonoBehaviour 
{
	public ClientManager.eClientInfoType				Type;
	public string										Tag;

	[SerializeField, HideInInspector]
	private ClientManager.eClientInfoType				prevType;

	void Start ()
	{
		UILabel label = gameObject.GetComponent< UILabel >();
		if( label != null )
		{
			// Key link: the tag is replaced in the localisation key before the key is looked up.
			GUILabelLink.SetLink( Tag, ClientManager.GetRefOfType( Type ), label, true );
		}
		else
		{
			Debug.LogError( "Cannot use ActiveClientReplaceKey on a gameObject that does not use a UILabel link component." );
		}
	}

	void OnValidate()
	{
		// Overwrites Tag only when Type changes, so custom tags otherwise persist.
		if ( prevType != Type )
		{
			Tag = ClientManager.GetDefaultReplacementTagForType( Type );
		}

		prevType = Type;
	}
}

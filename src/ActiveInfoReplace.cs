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
/// InspectableObjectManager - m_NumCluesInHouse
/// #NUM_CLUES_IN_HOUSE#		-	Number of clues in the current house.
/// 
/// 
/// 3.	Done!
/// </summary>
public class ActiveInfoReplace : MonoBehaviour 
{
	public InspectableObjectManager.eGameInfoDataType	Type;
	public string										Tag;

	[SerializeField, HideInInspector]
	private InspectableObjectManager.eGameInfoDataType	prevType;

	void Start ()
	{
		UILabel label = gameObject.GetComponent< UILabel >();
		if( label != null )
		{
			GUILabelLink.SetLink( Tag, InspectableObjectManager.GetRefOfType( Type ), label, false );
			// Turns the label on in case it was disabled in the scene until its value was linked.
			label.enabled = true;
		}
		else
		{
			Debug.LogError( "Cannot use ActiveInfoReplace on a gameObject that does not use a UILabel link component." );
		}
	}

	void OnValidate()
	{
		if ( prevType != Type )
		{
			// Resets Tag to the default for the new Type. Custom tags persist while Type is
			// unchanged.
			Tag = InspectableObjectManager.GetDefaultReplacementTagForType( Type );
		}

		prevType = Type;
	}
}

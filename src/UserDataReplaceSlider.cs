using UnityEngine;

/// <summary>
/// An example of a replacement, to use:
/// 
/// 1.	Add this script to the Slider you wish to replace a value in.
/// 
/// 2. 	Below is the relevant information:
/// 
/// 
/// UserDataDistributor - m_Settings
/// #SETTINGS_MUSIC_VOLUME#		-	Master music volume.
/// #SETTINGS_SFX_VOLUME#		-	SFX volume.
/// #SETTINGS_VO_VOLUME#		-	VO volume.
/// 
/// 
/// 3.	Done!
/// </summary>
public class UserDataReplaceSlider : MonoBehaviour 
{
	public UserDataDistributor.eUserDataType			Type;

	private UserDataDistributor.eUserDataType			prevType;

	void Start ()
	{
		UISlider slider = gameObject.GetComponent< UISlider >();
		if( slider != null )
		{
			// If the Ref is not an IFRef<float>, the cast gives null and SetLink returns false
			// without linking.
			GUISliderLink.SetLink( UserDataDistributor.GetRefOfType( Type ) as IFRef<float>, slider );
		}
		else
		{
			Debug.LogError( "Cannot use UserDataReplaceSlider on a gameObject that does not use a UISlider link component." );
		}
	}
}

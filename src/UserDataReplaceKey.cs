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
/// UserDataDistributor - m_GameInfo
/// #NUM_CLUES# -	Number of clues collected.
/// #NUM_HOUSES_CALC# - Number of houses that have the CALC tag.
/// #NUM_HOUSES# - Number of houses discovered.
/// #NUM_HOUSES_ENTERED# - Number of houses ever entered by the user.
/// #NUM_ROAMER_NOTES# - Number of roamer notes found.
/// #NUM_MINIGAMES_FINISHED_AND_WON# - Number of minigames completed with victory.
/// #NUM_MINIGAMES_FINISHED_REGARDLESS# - Number of minigames completed without losing.
/// #TOTAL_TIME_ROAMING# - Total time spent playing.
/// 
/// 
/// UserDataDistributor - m_RoamingHistory
/// #NUM_GM_CHANGES# - Number of times the user has changed their 'Guard Mode'.
/// #NUM_TIMES_VO_REPLAYED# - Number of times the user has started to replay a VO.
/// #NUM_PLACES_VISITED# - Number of servers visited during roaming.
/// #NUM_TIMES_VIDEO_SKIPPED# - Number of times the user skipped a video playback.
/// #NUM_TIMES_VIDEO_REPLAYED# - Number of times the user starts to replay a video.
/// #NUM_TIMES_VIDEO_REPLAY_COMPLETED# - Number of times the user watched a video playback to completion after having already started a replay for the same video.
/// 
/// 
/// UserDataDistributor - m_Purchased
/// #NUM_TOKEN_PURCHASES# - Number of tokens purchased in the last session.
/// #NUM_AVATAR_PURCHASES# - Number of avatars purchased in the last session.
/// #NUM_MOTIVE_PURCHASES# - Number of motives purchased in the last session.
/// 
/// 
/// 3.	Done!
/// </summary>

public class UserDataReplaceKey : MonoBehaviour 
{
	/// <summary>
	/// Key variant: the tag is replaced in the localisation key, so the value can choose which
	/// localised string is shown.
	/// </summary>
	public UserDataDistributor.eUserDataType			Type;
	public string										Tag;

	[SerializeField, HideInInspector]
	private UserDataDistributor.eUserDataType			prevType;

	void Start ()
	{
		UILabel label = gameObject.GetComponent< UILabel >();
		if( label != null )
		{
			// The final true makes this a key link, applied before localisation rather than to the
			// shown text.
			GUILabelLink.SetLink( Tag, UserDataDistributor.GetRefOfType( Type ), label, true );
		}
		else
		{
			Debug.LogError( "Cannot use UserDataReplaceKey on a gameObject that does not use a UILabel link component." );
		}
	}

	void OnValidate()
	{
		// Replaces the tag with the type's default when Type changes, and keeps a custom tag
		// otherwise.
		if ( prevType != Type )
		{
			Tag = UserDataDistributor.GetDefaultReplacementTagForType( Type );
		}

		prevType = Type;
	}
}

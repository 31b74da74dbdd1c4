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

public class UserDataReplace : MonoBehaviour 
{
	public UserDataDistributor.eUserDataType			Type;
	public string										Tag;

	/// <summary>
	/// When set, m_Message is sent with the new string every time the value's text changes.
	/// </summary>
	public bool											m_SendMessageOnChange;
	public string										m_Message = "OnDataChange";

	private Ref											m_Ref;
	[SerializeField, HideInInspector]
	private UserDataDistributor.eUserDataType			prevType;
	private string										m_PrevValue = string.Empty;

	void Start ()
	{
		UILabel label = gameObject.GetComponent< UILabel >();
		if( label != null )
		{
			m_Ref = UserDataDistributor.GetRefOfType( Type );
			// Seeded at Start, so the first Update does not report the starting value as a change.
			m_PrevValue = m_Ref.ToString();

			GUILabelLink.SetLink( Tag, m_Ref, label );
		}
		else
		{
			Debug.LogError( "Cannot use UserDataReplace on a gameObject that does not use a UILabel link component." );
		}
	}

	void Update()
	{
		// Needed because this component may run in edit mode, where no message should be sent.
		if ( Application.isPlaying && m_SendMessageOnChange && m_Ref != null )
		{
			string val = m_Ref.ToString();
			if ( m_PrevValue != val )
			{
				// Receivers are optional, so no error is raised when nothing handles the message.
				SendMessage( m_Message, val, SendMessageOptions.DontRequireReceiver );
			}

			m_PrevValue = val;
		}
	}

	void OnValidate()
	{
		// Only a change of Type resets Tag, so a hand-edited tag is kept otherwise.
		if ( prevType != Type )
		{
			Tag = UserDataDistributor.GetDefaultReplacementTagForType( Type );
		}

		prevType = Type;
	}
}

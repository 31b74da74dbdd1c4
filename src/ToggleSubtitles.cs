/*
 * At Start the saved subtitle index is shown on the toggle; each later change is applied and
 * saved.
 */
using UnityEngine;

public class ToggleSubtitles : MonoBehaviour 
{
	public bool m_ActiveByDefault = true;
	
	public void Start()
	{
		BS_Toggle toggle = GetComponent<BS_Toggle>();
		if ( toggle != null )
		{
			toggle.SetActiveIndex( PlayerPrefs.GetInt( "SubtitlesActive", m_ActiveByDefault ? 1 : 0 ), true );
		}
	}

	public void OnToggle( int idx )
	{
		// Only index 1 turns these dialogue events on.
		VOEventController.ToggleEnabledAll< VODialogue >( idx == 1 );
		PlayerPrefs.SetInt( "SubtitlesActive", idx );
	}
}

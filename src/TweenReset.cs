using UnityEngine;

/// <summary>
/// This script is used to reset any UITween animations on the GUI object. Assign it to the main GUI root element alongside the TweenPosition script
/// For example, attach it to the main container in a Info Popup, and use the SendMessage calls in the share / close buttons.
/// </summary>
public class TweenReset : MonoBehaviour 
{
	public bool m_PlayOnReset = true;

	public void ResetTweens()
	{
		// Get a list of all the attached tween components.
		UITweener[] tweens = GetComponents<UITweener>();
		
		// Use loop to reset all tweens in the object
		foreach( UITweener tween in tweens ) 
		{
			// reset each tween and start playing it again
			tween.Reset();
			if ( m_PlayOnReset )
			{
				tween.Play( true );
			}
		}
	}
}

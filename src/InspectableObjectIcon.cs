/*
 * When a touched object cannot be activated, every tween under the fail icon restarts from the
 * beginning; activatable touches do nothing.
 */
using UnityEngine;

public class InspectableObjectIcon : MonoBehaviour 
{
	public GameObject			m_Icon;
	public GameObject			m_FailIcon;

	public void OnInspectableObjectTouched( bool bActivatable )
	{
		if ( !bActivatable )
		{
			if ( m_FailIcon != null )
			{
				UITweener[] tweens = m_FailIcon.GetComponentsInChildren<UITweener>();

				foreach ( UITweener tween in tweens )
				{
					tween.Reset();
					tween.Play( true );
				}
			}
		}
	}
}

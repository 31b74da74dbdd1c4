/*
 * Holds the CameraTargets that use this marker. When the marker is selected, it draws each
 * target's frustum gizmo and drops null or destroyed entries.
 */
using UnityEngine;
using System.Collections.Generic;

#region CameraTargetMarker Class
[ExecuteInEditMode]
public class CameraTargetMarker : MonoBehaviour
{
	[HideInInspector]
    public List<CameraTarget> m_CameraTargets=new List<CameraTarget>();
	
	#region Unity Callbacks
	private void OnDrawGizmosSelected()
	{	
		for(int i=0;i<m_CameraTargets.Count;i++)
		{
			if(m_CameraTargets[i]!=null)
			{
				m_CameraTargets[i].PublicOnDrawGizmosSelected();
			}
			else
			{
				// The i-- keeps the loop on the element that shifted into this index.
				m_CameraTargets.RemoveAt(i--);
			}
		}
	}

	#endregion
	
}
#endregion

/*
 * At Awake, sets every shared material on this renderer to render queue m_Layer.
 */
using UnityEngine;

public class SetRenderLayer : MonoBehaviour 
{
	public int m_Layer;
	
	public void Awake()
	{
		Renderer rend = gameObject.renderer;
		if(rend != null)
		{
			foreach(Material mat in rend.sharedMaterials)
			{
				mat.renderQueue = m_Layer;
			}
		}
	}
}

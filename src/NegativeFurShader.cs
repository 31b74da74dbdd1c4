/*
 * Lets a renderer take part in the fur alpha pre-pass. It does this by swapping all of its
 * materials for a loaded negative material and moving it onto the FurPrePass layer for the pass.
 * Start registers it with each FurLayerManager on the scene's cameras. The manager calls
 * PrePassPreRender before each fur layer's render and PrePassPostRender after it, which puts the
 * stored materials and layer back.
 */
using UnityEngine;

public class NegativeFurShader : MonoBehaviour
{
	private const string m_NegativeMaterialName = "FurMaterials/NegativeFurMaterial";

	private Material m_NegativeFurMaterial;
    private int m_DefaultLayer;
	private Material[] m_ShaderStorage;
    private Material m_SingleShaderStorage;
    private int m_RendererMaterialsCount;

	void Start ()
	{
        if (renderer == null)
        {
            // This component enabled on a gameobject without renderer
            enabled = false;
            return;
        }
        // The material count is fixed here, and later calls size their arrays from it.
        m_RendererMaterialsCount = renderer.sharedMaterials.Length;
        if (m_RendererMaterialsCount > 1)
        {
            Debug.LogWarning("----------->Using multiple materials in NegativeFurShader, which uses way more memory every Update!");
        }

		m_NegativeFurMaterial = Resources.Load(m_NegativeMaterialName, typeof(Material)) as Material;
		if(m_NegativeFurMaterial == null)
		{
			Debug.LogError("Negative Fur Shader component failed to initialise. FurMaterials/NegativeFurMaterial material not found.");
            enabled = false;
			return;
		}
		
		bool bHasCameraCounterPart = false;
		
		foreach(Camera camera in Camera.allCameras)
		{
			FurLayerManager manager = camera.GetComponent<FurLayerManager>();
			if(manager != null)
			{
				bHasCameraCounterPart = true;
				manager.AddNegativeFurObject(this);
			}
		}
		
		if(!bHasCameraCounterPart)
		{
			Debug.LogError("Negative Fur Shader component in the scene, without the camera counter-part (FurLayermanager) component on any of the scene cameras.");
		}

        // Captured after registration; PrePassPostRender puts the object back on this layer.
        m_DefaultLayer = gameObject.layer;
	}
	
	public void PrePassPreRender()
	{
        // Disabled components, including those that failed in Start, are left untouched.
        if (!enabled || m_RendererMaterialsCount == 0)
        {
            return;
        }

		this.gameObject.layer = LayerMask.NameToLayer("FurPrePass");

        if (m_RendererMaterialsCount == 1)
        {
            m_SingleShaderStorage = this.renderer.sharedMaterial;
            this.renderer.sharedMaterial = m_NegativeFurMaterial;
        }
        else
        {
            // A renderer with several materials gets new storage and replacement arrays on every
            // call, with one slot per material.
            m_ShaderStorage = new Material[m_RendererMaterialsCount];
            this.renderer.sharedMaterials.CopyTo(m_ShaderStorage, 0);

            Material[] tempMats = new Material[m_RendererMaterialsCount];
            for (int i = 0; i < tempMats.Length; ++i)
            {
                tempMats[i] = m_NegativeFurMaterial;
            }

            this.renderer.sharedMaterials = tempMats;
        }
		
	}
	
	public void PrePassPostRender()
	{
        if (!enabled)
        {
            return;
        }

        // When nothing was stored the method returns early and leaves the layer as it is.
        if (m_RendererMaterialsCount == 1 && m_SingleShaderStorage != null)
        {
            this.renderer.sharedMaterial = m_SingleShaderStorage;
        }
        else if (m_ShaderStorage != null && m_ShaderStorage.Length > 0)
        {
            this.renderer.sharedMaterials = m_ShaderStorage;
            m_ShaderStorage = null;
        }
        else
        {
            return;
        }

		this.gameObject.layer = m_DefaultLayer;
	}
	
}

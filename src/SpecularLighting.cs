/*
 * Every frame, in edit mode too, copies the assigned light's forward direction into the shared
 * water material's _WorldLightDir vector.
 */
using UnityEngine;


[ExecuteInEditMode]
[RequireComponent(typeof(WaterBase))]
public class SpecularLighting : MonoBehaviour
{
	public Transform specularLight;
	private WaterBase waterBase;
	
	
	public void Start()
	{
		waterBase = (WaterBase) gameObject.GetComponent(typeof(WaterBase));
	}

	
	public void Update()
	{
		// The reference is fetched again whenever it is missing.
		if (!waterBase)
		{
			waterBase = (WaterBase) gameObject.GetComponent(typeof(WaterBase));
		}
		
		if (specularLight && waterBase.sharedMaterial)
		{
			waterBase.sharedMaterial.SetVector("_WorldLightDir", specularLight.transform.forward);
		}
	}
}

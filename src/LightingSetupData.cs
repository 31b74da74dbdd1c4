using UnityEngine;

/// <summary>
/// Data for setting up the lighting configurations.
/// do NOT edit outside of unity inspector window
/// </summary>
public class LightingSetupData : MonoBehaviour 
{
	public bool CastDynamicShadows = false;		// whether or not shadows will be cast on dynamic objects (not components)
	public bool IsUpgradeLevel = true;			// whether or not this setup is linked with an upgrade level (WarehouseLevelUp)
	public int UpgradeLevel = 1;				// to what upgrade level is this level setup matched to
	public bool CastLightmapShadows = true;		// whether or not shadows will be cast into the lightmaps (componenets / baked)
};

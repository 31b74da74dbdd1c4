using UnityEngine;

/// <summary>
/// Runs once on Awake: the first swap whose threshold is above the current quality level replaces
/// the renderer's materials.
/// </summary>
public class QualitySettingMaterialSwap : MonoBehaviour 
{
	[System.Serializable]
	public class C_SwapMaterialInfo
	{
		public int 		m_SwapBelow;
		public Material[] 	m_Replacements;
	}

	public C_SwapMaterialInfo[] m_Swaps;

	void Awake()
	{
		enabled = false;		// We only want this thing to run onec at startup
		int qualityLevel = QualitySettings.GetQualityLevel();
		
		SwapMaterialsForLevel(qualityLevel);
	}

	int SwapInfoCompare(C_SwapMaterialInfo x, C_SwapMaterialInfo y)
	{
		return (x.m_SwapBelow == y.m_SwapBelow) ? 0 : (x.m_SwapBelow < y.m_SwapBelow) ? -1 : 1;
	}
	
	void SwapMaterialsForLevel(int level)
	{
		if(renderer == null)
		{
			return;
		}

		// Make sure the swaps are in the correct order
		System.Array.Sort(m_Swaps, SwapInfoCompare);

		foreach(C_SwapMaterialInfo swap in m_Swaps)
		{
			if(swap.m_SwapBelow > level && swap.m_Replacements.Length > 0)
			{
				renderer.sharedMaterials = swap.m_Replacements;
				break;
			}
		}
	}
}

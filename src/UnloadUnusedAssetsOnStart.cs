/*
 * Frees assets that are no longer referenced, once, when this component starts.
 */
using UnityEngine;

public class UnloadUnusedAssetsOnStart : MonoBehaviour
{
	private void Start()
	{
		Resources.UnloadUnusedAssets();
	}
}

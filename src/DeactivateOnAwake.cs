/*
 * Hides its game object and switches itself off on awaking.
 */
using UnityEngine;

public class DeactivateOnAwake : MonoBehaviour
{
	private void Awake()
	{
		gameObject.SetActive(false);
		enabled = false;
	}
}

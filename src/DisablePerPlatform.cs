/*
 * Holds one flag per listed device model and turns the component off at its first Start.
 */
using UnityEngine;

public class DisablePerPlatform : MonoBehaviour
{
	public bool iPhone4;
	public bool iPhone4S;
	public bool iPhone5;
	public bool iPhone5C;
	public bool iPhone5S;
	public bool iPodTouch4;
	public bool iPodTouch5;
	public bool iPad2;
	public bool iPad3;
	public bool iPad4;
	public bool iPadMini;

	void Start()
	{
		enabled = false;
	}
}

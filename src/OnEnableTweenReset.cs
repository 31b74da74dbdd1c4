/*
 * Resets, and by default replays, this object's tweens on every enable.
 */
using UnityEngine;

public class OnEnableTweenReset : TweenReset 
{
	void OnEnable()
	{
		ResetTweens();
	}
}

/*
 * Tracks whether this object's renderer is currently seen by a camera, and passes Unity's
 * visibility messages on to the registered callbacks in list order.
 */
using UnityEngine;
using System.Collections.Generic;

public class CullingNotifier : MonoBehaviour
{
	/// <summary>
	/// Holds the result of the latest visibility message and stays false until the first
	/// OnBecameVisible arrives.
	/// </summary>
	public bool Visible = false;
	
	public delegate void OnBecameVisibleDelegate();
	public delegate void OnBecameInvisibleDelegate();
	
	public List<OnBecameVisibleDelegate> m_OnBecameVisibleCallbacks = new List<OnBecameVisibleDelegate>();
	public List<OnBecameVisibleDelegate> OnBecameVisibleCallbacks
	{
		get { return m_OnBecameVisibleCallbacks; }
	}
	
	public List<OnBecameInvisibleDelegate> m_OnBecameInvisibleCallbacks = new List<OnBecameInvisibleDelegate>();
	public List<OnBecameInvisibleDelegate> OnBecameInvisibleCallbacks
	{
		get { return m_OnBecameInvisibleCallbacks; }
	}
	
	public void OnBecameVisible()
	{
		Visible = true;
		foreach(OnBecameVisibleDelegate del in OnBecameVisibleCallbacks)
		{
			del();
		}
	}
	
	public void OnBecameInvisible()
	{
		Visible = false;
		foreach(OnBecameInvisibleDelegate del in OnBecameInvisibleCallbacks)
		{
			del();
		}
	}
	
}

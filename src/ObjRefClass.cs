using System;
using UnityEngine;

/// <summary>
/// Basic reference object for Prefabs, Textures, Sprites, etc.
/// </summary>
/// <typeparam name="T">Basic unity object or any similarly inherited asset</typeparam>
public sealed class ORef<T> : Ref where T : UnityEngine.Object
{
	T m_Value;
    /// <summary>
    /// Counts users of this reference; Visible is true only while the count is above zero.
    /// Decrement is not clamped, so an unmatched call drives it negative.
    /// </summary>
    int m_VisibleCount; 
    /// <summary>
    /// Starts enabled so a freshly constructed reference prints its value without an explicit
    /// toggle.
    /// </summary>
    bool mbEnabled = true;

    /// <summary>
    /// Base Constructor 
    /// </summary>
	public ORef(T v = default(T))
	{
		m_Value = v;
	}

    /// <summary>
    /// Value of Prefab, texture, etc..
    /// </summary>
    public T Value
    {
        get { return m_Value; }
        set { m_Value = value; }
    }

    /// <summary>
    /// Enabled state
    /// If ref is not enabled, ToString() will never return the value, only and empty string
    /// Useful for text items and toggling values that shouldn't be used.
    /// </summary>
    public bool Enabled
    {
        get { return mbEnabled; }
        set { mbEnabled = value; }
    }

    /// <summary>
    /// Visibility Tracker
    /// Counter to keep track of how many items use this reference, helps with deactivation of one usage
    /// causing the unloading of the reference asset
    /// </summary>
    public bool Visible { get { return m_VisibleCount > 0; } }
    public void IncrementVisibleCount() { ++m_VisibleCount; }
    public void DecrementVisibleCount() { --m_VisibleCount; }

    /// <summary>
    /// Returns String representation of asset reference, or empty string if disabled.
    /// </summary>
    public override string ToString()
	{
		// Empty when disabled or when no asset is set.
		return ( Enabled && m_Value != null ) ? m_Value.ToString() : string.Empty;
	}
    
}

/// <summary>
/// Basic reference object for Strings
/// </summary>
public sealed class SRef : Ref
{
    string m_Value;
    /// <summary>
    /// Same balancing rule as ORef: every increment needs exactly one decrement or Visible stays
    /// wrong.
    /// </summary>
    int m_VisibleCount;
    bool mbEnabled = true;

    /// <summary>
    /// Base Constructor 
    /// </summary>
    public SRef(string v = null)
    {
        m_Value = v;
    }

    /// <summary>
    /// String Value of reference
    /// </summary>
    public string Value
    {
        get { return m_Value; }
        set { m_Value = value; }
    }

    /// <summary>
    /// Enabled state
    /// If ref is not enabled, ToString() will never return the value, only and empty string
    /// Useful for text items and toggling values that shouldn't be used.
    /// </summary>
    public bool Enabled
    {
        get { return mbEnabled; }
        set { mbEnabled = value; }
    }

    /// <summary>
    /// Visibility Tracker
    /// Counter to keep track of how many items use this reference, helps with deactivation of one usage
    /// causing the unloading of the reference asset
    /// </summary>
    public bool Visible { get { return m_VisibleCount > 0; } }
    public void IncrementVisibleCount() { ++m_VisibleCount; }
    public void DecrementVisibleCount() { --m_VisibleCount; }

    /// <summary>
    /// Returns String representation of reference string or empty string if disabled.
    /// </summary>
    public override string ToString()
    {
        // Returns null rather than empty when enabled with no value; callers concatenating text
        // get no placeholder.
        return Enabled ? m_Value : string.Empty;
    }
}

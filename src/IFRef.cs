using System;
using UnityEngine;

/// <summary>
/// Basic reference object for plain values: ints, floats and enums
/// </summary>
/// <typeparam name="T">Value type held and shown by the reference</typeparam>
public class IFRef<T> : Ref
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
    public IFRef(T v = default(T))
    {
        m_Value = v;
    }

    /// <summary>
    /// Value of the reference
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
    /// Counter to keep track of how many items use this reference, so owners can skip work (such
    /// as animating a value) while nothing shows it
    /// </summary>
    public bool Visible { get { return m_VisibleCount > 0; } }
    public void IncrementVisibleCount() { ++m_VisibleCount; }
    public void DecrementVisibleCount() { --m_VisibleCount; }

    /// <summary>
    /// Returns the value as text (an enum gives its name), or empty string if disabled.
    /// </summary>
    public override string ToString()
    {
        return Enabled ? ValueToString() : string.Empty;
    }

    /// <summary>
    /// Text of the value alone; IFRef&lt;T1,T2&gt; shows it converted to its display type.
    /// </summary>
    protected virtual string ValueToString()
    {
        return m_Value.ToString();
    }
}

using System;
using UnityEngine;

/// <summary>
/// Reference object that keeps its value as T1 but shows it as T2, e.g. a credit kept as a float
/// so it can animate smoothly, shown as a whole number.
/// </summary>
/// <typeparam name="T1">Value type held by the reference</typeparam>
/// <typeparam name="T2">Numeric type the value is shown as</typeparam>
public class IFRef<T1, T2> : IFRef<T1>
{
    /// <summary>
    /// Base Constructor 
    /// </summary>
    public IFRef(T1 v = default(T1)) : base(v)
    {
    }

    /// <summary>
    /// The value is rounded to the nearest T2 rather than truncated: an animated credit that
    /// settles at 99.9999 on its way to 100 shows 100.
    /// </summary>
    protected override string ValueToString()
    {
        double value = Convert.ToDouble(Value);
        return Convert.ChangeType(Math.Round(value), typeof(T2)).ToString();
    }
}

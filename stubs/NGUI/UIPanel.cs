// Stands in for NGUI's UIPanel: the widget container; keeps its clipping rectangle.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public enum Clipping
    {
        None,
        HardClip,
        AlphaClip,
        SoftClip,
    }

    public Clipping clipping = Clipping.None;

    [SerializeField] Vector4 mClipRange = Vector4.zero;

    /// <summary>The clipped area in the panel's local units: x, y its centre, z, w its width and height.</summary>
    public Vector4 clipRange
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }
}

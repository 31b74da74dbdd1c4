// Stands in for NGUI's UIRoot: the top of a UI hierarchy; gives the screen-pixel to UI-unit factor and broadcasts to every UI.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        PixelPerfect,
        FixedSize,
    }

    static List<UIRoot> mRoots = new List<UIRoot>();

    /// <summary>The enabled roots.</summary>
    public static List<UIRoot> list
    {
        get { return mRoots; }
    }

    /// <summary>PixelPerfect: one unit a pixel, within minimumHeight..maximumHeight; FixedSize: the screen is manualHeight units tall.</summary>
    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    /// <summary>UI units per screen pixel at the current screen height.</summary>
    public float pixelSizeAdjustment
    {
        get { return GetPixelSizeAdjustment(Screen.height); }
    }

    public float GetPixelSizeAdjustment(int height)
    {
        height = Mathf.Max(2, height);

        if (scalingStyle == Scaling.FixedSize)
        {
            return (float)manualHeight / height;
        }
        if (height < minimumHeight)
        {
            return (float)minimumHeight / height;
        }
        if (height > maximumHeight)
        {
            return (float)maximumHeight / height;
        }
        return 1f;
    }

    /// <summary>The factor of the UIRoot above the object, or 1 when it has none.</summary>
    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = go != null ? NGUITools.FindInParents<UIRoot>(go) : null;
        return (root != null) ? root.pixelSizeAdjustment : 1f;
    }

    /// <summary>Sends the message to every object under every enabled root.</summary>
    public static void Broadcast(string funcName)
    {
        Broadcast(funcName, null);
    }

    public static void Broadcast(string funcName, object param)
    {
        foreach (UIRoot root in mRoots.ToArray())
        {
            if (root != null)
            {
                root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnEnable()
    {
        if (!mRoots.Contains(this))
        {
            mRoots.Add(this);
        }
    }

    void OnDisable()
    {
        mRoots.Remove(this);
    }
}

// Stands in for NGUI's UIDraggablePanel: scrolls its panel's contents by moving the panel and its clip range in step.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>How a drag moves the contents on each axis: (1,0,0) scrolls sideways only, (0,1,0) up and down only.</summary>
    public Vector3 scale = Vector3.one;

    UIPanel mPanel;

    // The unscrolled state: where the panel and its clip range were before any drag.
    bool mHasOrigin;
    Vector3 mOriginPosition;
    Vector4 mOriginClip;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
                if (mPanel == null)
                {
                    mPanel = gameObject.AddComponent<UIPanel>();
                }
            }
            return mPanel;
        }
    }

    void Start()
    {
        RecordOrigin();
    }

    void RecordOrigin()
    {
        if (!mHasOrigin)
        {
            mHasOrigin = true;
            mOriginPosition = transform.localPosition;
            mOriginClip = panel.clipRange;
        }
    }

    /// <summary>Scrolls back to the start, as before any drag.</summary>
    public void ResetPosition()
    {
        RecordOrigin();
        transform.localPosition = mOriginPosition;
        Vector4 clip = panel.clipRange;
        clip.x = mOriginClip.x;
        clip.y = mOriginClip.y;
        panel.clipRange = clip;
    }

    /// <summary>Moves the contents by this much, keeping the clipped area where it is on screen.</summary>
    public void MoveRelative(Vector3 relative)
    {
        RecordOrigin();
        transform.localPosition += relative;
        Vector4 clip = panel.clipRange;
        clip.x -= relative.x;
        clip.y -= relative.y;
        panel.clipRange = clip;
    }

    /// <summary>A press on the contents (from UIDragPanelContents).</summary>
    public void Press(bool pressed)
    {
        if (pressed)
        {
            RecordOrigin();
        }
    }

    /// <summary>A drag on the contents (from UIDragPanelContents), in screen pixels.</summary>
    public void Drag(Vector2 delta)
    {
        if (!enabled)
        {
            return;
        }
        float adjust = UIRoot.GetPixelSizeAdjustment(gameObject);
        MoveRelative(new Vector3(delta.x * adjust * scale.x, delta.y * adjust * scale.y, 0f));
    }
}

/*
 * Base for the display component of one grid entry, bound to a DragPanelItemInfo. Setting Info
 * registers the component once in that info's LinkedComponents, which is how RefreshContent
 * reaches it, and then redraws through UpdateDisplay.
 */
using UnityEngine;

public abstract class DragPanelItem : MonoBehaviour 
{
    protected DragPanelItemInfo m_Info = null;
    public DragPanelItemInfo Info 
    {
        get { return m_Info; }
        set
        {
            m_Info = value;
            // The Contains check keeps repeated assignments from adding the component twice.
            if (m_Info != null && !m_Info.LinkedComponents.Contains(this))
            {
                m_Info.LinkedComponents.Add(this);
            }
            UpdateDisplay();
        }
    }

    public abstract void Initialise(DragPanelItemInfo _info);
    public abstract void OnDestroy();

    protected abstract bool StoreDisplayObjects();
    public abstract void Refresh();
    protected abstract void UpdateDisplay();
}

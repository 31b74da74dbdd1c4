// Stands in for NGUI's UIDragPanelContents: hands presses and drags on a panel's item on to its UIDraggablePanel.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;

    void Start()
    {
        if (draggablePanel == null)
        {
            draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        }
    }

    void OnPress(bool pressed)
    {
        if (enabled && draggablePanel != null)
        {
            draggablePanel.Press(pressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && draggablePanel != null)
        {
            draggablePanel.Drag(delta);
        }
    }
}

// Stands in for NGUI's DragDropItem (as this project uses it): an item that follows a drag, telling its object OnDragDropStart when the drag begins and OnDragDropStop when it is let go.
using UnityEngine;

public class DragDropItem : MonoBehaviour
{
    Vector3 mStartPosition;

    /// <summary>True from the first drag after a press until the release.</summary>
    public bool IsDragging
    {
        get;
        private set;
    }

    void OnDrag(Vector2 delta)
    {
        if (!enabled)
        {
            return;
        }

        if (!IsDragging)
        {
            IsDragging = true;
            mStartPosition = transform.localPosition;
            SendMessage("OnDragDropStart", SendMessageOptions.DontRequireReceiver);
        }

        transform.localPosition += (Vector3)(delta * UIRoot.GetPixelSizeAdjustment(gameObject));
    }

    /// <summary>On release the item goes back to its place; the drop itself reaches the object under the finger as OnDrop(item).</summary>
    void OnPress(bool isPressed)
    {
        if (!isPressed && IsDragging)
        {
            IsDragging = false;
            transform.localPosition = mStartPosition;
            SendMessage("OnDragDropStop", SendMessageOptions.DontRequireReceiver);
        }
    }
}

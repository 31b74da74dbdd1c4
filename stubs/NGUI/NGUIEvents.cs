// Not NGUI API: what NGUI's UICamera does when a finger taps, presses, drags or drops on a widget, for the host and the tests to drive the UI with.
using UnityEngine;

public static class NGUIEvents
{
    /// <summary>
    /// A tap on the widget, as UICamera delivers it: lastHit on the widget's collider (one is
    /// added when it has none), then OnPress(true), OnPress(false) and OnClick to it. False, and
    /// nothing sent, when the widget is missing or inactive.
    /// </summary>
    public static bool Tap(GameObject widget)
    {
        if (!Press(widget, true))
        {
            return false;
        }
        Release(widget, true);
        return true;
    }

    /// <summary>
    /// A finger going down on the widget (pressed true) or lifting off it (false); a lift that
    /// did not drag also sends OnClick, as UICamera does. False when the widget is missing or
    /// inactive.
    /// </summary>
    public static bool Press(GameObject widget, bool pressed)
    {
        if (!NGUITools.GetActive(widget))
        {
            return false;
        }

        if (!pressed)
        {
            Release(widget, UICamera.currentTouch == null || UICamera.currentTouch.dragged == null);
            return true;
        }

        UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch();
        touch.pos = ScreenPoint(widget);
        touch.current = widget;
        touch.pressed = widget;

        UICamera.currentTouch = touch;
        UICamera.lastHit = HitOn(widget);

        UICamera.Notify(widget, "OnPress", true);
        return true;
    }

    /// <summary>
    /// The finger held on the widget moving by delta screen pixels: OnDrag(delta) to it (pressing
    /// it first when it is not held). False when the widget is missing or inactive.
    /// </summary>
    public static bool Drag(GameObject widget, Vector2 delta)
    {
        if (!NGUITools.GetActive(widget))
        {
            return false;
        }
        if (UICamera.currentTouch == null || UICamera.currentTouch.pressed != widget)
        {
            Press(widget, true);
        }

        UICamera.MouseOrTouch touch = UICamera.currentTouch;
        touch.dragged = widget;
        touch.pos += delta;
        touch.delta = delta;

        UICamera.Notify(widget, "OnDrag", delta);
        return true;
    }

    /// <summary>
    /// A drag of one widget let go over another, as UICamera and DragDropItem do it: OnPress(true)
    /// and OnDrag to the dragged one (its DragDropItem sends OnDragDropStart), then, with lastHit on
    /// the target, OnPress(false) to the dragged one (OnDragDropStop) and OnDrop(dragged) to the
    /// target. A null target drops on nothing. False when the dragged widget is missing or inactive.
    /// </summary>
    public static bool DragDrop(GameObject dragged, GameObject target)
    {
        if (!Press(dragged, true))
        {
            return false;
        }
        Drag(dragged, Vector2.zero);

        UICamera.MouseOrTouch touch = UICamera.currentTouch;
        bool onTarget = NGUITools.GetActive(target);
        if (onTarget)
        {
            touch.current = target;
            touch.pos = ScreenPoint(target);
            UICamera.lastHit = HitOn(target);
        }
        else
        {
            touch.current = null;
        }

        UICamera.Notify(dragged, "OnPress", false);
        if (onTarget)
        {
            UICamera.Notify(target, "OnDrop", dragged);
        }
        EndTouch();
        return true;
    }

    static void Release(GameObject widget, bool click)
    {
        UICamera.lastHit = HitOn(widget);
        UICamera.Notify(widget, "OnPress", false);
        if (click)
        {
            UICamera.Notify(widget, "OnClick", null);
        }
        EndTouch();
    }

    static void EndTouch()
    {
        UICamera.currentTouch = null;
    }

    /// <summary>A hit on the widget's collider at its position, as UICamera's raycast gives it.</summary>
    public static RaycastHit HitOn(GameObject widget)
    {
        RaycastHit hit = new RaycastHit();
        if (widget == null)
        {
            return hit;
        }

        Collider col = widget.GetComponent<Collider>();
        if (col == null)
        {
            // NGUI widgets take events through a collider; a widget built without one gets it here.
            col = widget.AddComponent<Collider>();
        }
        hit.collider = col;
        hit.point = widget.transform.position;
        hit.normal = -Vector3.forward;

        Camera cam = UICamera.currentCamera;
        if (cam != null)
        {
            hit.distance = Vector3.Distance(cam.transform.position, hit.point);
        }
        return hit;
    }

    // Where the widget is on screen through the UI camera (the origin without one).
    static Vector2 ScreenPoint(GameObject widget)
    {
        Camera cam = UICamera.currentCamera;
        if (cam == null || widget == null)
        {
            return Vector2.zero;
        }
        Vector3 p = cam.WorldToScreenPoint(widget.transform.position);
        return new Vector2(p.x, p.y);
    }
}

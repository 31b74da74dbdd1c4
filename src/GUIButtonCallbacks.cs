/*
 * Relays NGUI event messages received by this object to lists of delegates that other code
 * registers, one list per event. Each handler walks its list in order, calls every non-null
 * delegate with the event's arguments, and removes null entries on the way. The lists are public,
 * so callers add and remove delegates directly. Count is read on every pass, so a delegate added
 * during a call also runs in the same pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIButtonCallbacks : MonoBehaviour
{
    public List<OnHoverFoo> OnHoverCallbacks = new List<OnHoverFoo>();
    public List<OnPressFoo> OnPressCallbacks = new List<OnPressFoo>();
    public List<OnClickFoo> OnClickCallbacks = new List<OnClickFoo>();
    public List<OnDoubleClickFoo> OnDoubleClickCallbacks = new List<OnDoubleClickFoo>();
    public List<OnSelectFoo> OnSelectCallbacks = new List<OnSelectFoo>();
    public List<OnDragFoo> OnDragCallbacks = new List<OnDragFoo>();
    public List<OnDropFoo> OnDropCallbacks = new List<OnDropFoo>();
    public List<OnInputFoo> OnInputCallbacks = new List<OnInputFoo>();
    public List<OnSubmitFoo> OnSubmitCallbacks = new List<OnSubmitFoo>();
    public List<OnScrollFoo> OnScrollCallbacks = new List<OnScrollFoo>();

    public delegate void OnHoverFoo(bool isOver);
    public delegate void OnPressFoo(bool pressed);
    public delegate void OnClickFoo();
    public delegate void OnDoubleClickFoo();
    public delegate void OnSelectFoo(bool selected);
    public delegate void OnDragFoo(Vector2 delta);
    public delegate void OnDropFoo(GameObject go);
    public delegate void OnInputFoo(string text);
    public delegate void OnSubmitFoo();
    public delegate void OnScrollFoo(float delta);

    /// <summary>
    /// Removing at i and then stepping i back makes the loop re-check the same index, which now
    /// holds the next delegate. E.g. with [A, null, B], A runs, null is removed, and B, now at
    /// index 1, runs.
    /// </summary>
    void OnHover(bool isOver)
    {
        for (int i = 0; i < OnHoverCallbacks.Count; ++i)
        {
            if (OnHoverCallbacks[i] != null)
            {
                OnHoverCallbacks[i](isOver);
            }
            else //Remove null
            {
                OnHoverCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// Same walk as OnHover; each delegate gets the pressed state.
    /// </summary>
    void OnPress(bool pressed)
    {
        for (int i = 0; i < OnPressCallbacks.Count; ++i)
        {
            if (OnPressCallbacks[i] != null)
            {
                OnPressCallbacks[i](pressed);
            }
            else //Remove null
            {
                OnPressCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// Parameterless events call each delegate with no arguments; pruning works as in OnHover.
    /// </summary>
    void OnClick()
    {
        for (int i = 0; i < OnClickCallbacks.Count; ++i)
        {
            if (OnClickCallbacks[i] != null)
            {
                OnClickCallbacks[i]();
            }
            else //Remove null
            {
                OnClickCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// Runs only the double-click list; the single-click list is handled separately by OnClick.
    /// </summary>
    void OnDoubleClick()
    {
        for (int i = 0; i < OnDoubleClickCallbacks.Count; ++i)
        {
            if (OnDoubleClickCallbacks[i] != null)
            {
                OnDoubleClickCallbacks[i]();
            }
            else //Remove null
            {
                OnDoubleClickCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// Each delegate receives the same selected flag.
    /// </summary>
    void OnSelect(bool selected)
    {
        for (int i = 0; i < OnSelectCallbacks.Count; ++i)
        {
            if (OnSelectCallbacks[i] != null)
            {
                OnSelectCallbacks[i](selected);
            }
            else //Remove null
            {
                OnSelectCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// The drag delta is passed unchanged to each delegate in turn.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        for (int i = 0; i < OnDragCallbacks.Count; ++i)
        {
            if (OnDragCallbacks[i] != null)
            {
                OnDragCallbacks[i](delta);
            }
            else //Remove null
            {
                OnDragCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// The dropped object is passed through as received, even if it is null.
    /// </summary>
    void OnDrop(GameObject go)
    {
        for (int i = 0; i < OnDropCallbacks.Count; ++i)
        {
            if (OnDropCallbacks[i] != null)
            {
                OnDropCallbacks[i](go);
            }
            else //Remove null
            {
                OnDropCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// Each delegate receives the same input text.
    /// </summary>
    void OnInput(string text)
    {
        for (int i = 0; i < OnInputCallbacks.Count; ++i)
        {
            if (OnInputCallbacks[i] != null)
            {
                OnInputCallbacks[i](text);
            }
            else //Remove null
            {
                OnInputCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// Same parameterless walk as OnClick, for submit events.
    /// </summary>
    void OnSubmit()
    {
        for (int i = 0; i < OnSubmitCallbacks.Count; ++i)
        {
            if (OnSubmitCallbacks[i] != null)
            {
                OnSubmitCallbacks[i]();
            }
            else //Remove null
            {
                OnSubmitCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// The scroll amount is passed unchanged; null entries are pruned as in every other handler.
    /// </summary>
    void OnScroll(float delta)
    {
        for (int i = 0; i < OnScrollCallbacks.Count; ++i)
        {
            if (OnScrollCallbacks[i] != null)
            {
                OnScrollCallbacks[i](delta);
            }
            else //Remove null
            {
                OnScrollCallbacks.RemoveAt(i);
                i--;
            }
        }
    }
}

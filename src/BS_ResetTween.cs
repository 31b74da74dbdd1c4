/*
 * On click, rewinds the assigned tweener via Reset, and does nothing when none is assigned.
 */
using UnityEngine;

public class BS_ResetTween : MonoBehaviour {

    public UITweener m_Tweener;

    void OnClick()
    {
        if (m_Tweener != null)
        {
            m_Tweener.Reset();
        }
    }

}

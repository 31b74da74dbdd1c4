/*
 * Cycles through a set of GameObjects so that only the item at the active index is shown. Each
 * click advances to the next item and wraps to the first after the last. Components on the same
 * object receive OnToggle with the new index.
 */
using UnityEngine;

public class BS_Toggle : MonoBehaviour {

    public int m_StartIndex = 0;
    public GameObject[] m_ToggleItems = null;

    private int m_ActiveIdx;

    public int ActiveIndex { get { return m_ActiveIdx; } }

    void Awake()
    {
        for (int i = 0; i < m_ToggleItems.Length; ++i)
        {
            if(m_ToggleItems[i] != null)
            {
                // Null slots are skipped, so gaps in the array are allowed.
                m_ToggleItems[i].SetActive(m_StartIndex == i);
            }
        }

        m_ActiveIdx = m_StartIndex;
    }

    public void SetActiveIndex(int idx, bool bSetZeroOnOutOfBounds = true)
    {
        // For an out-of-range index the default wraps to 0, e.g. with 3 items a click at index 2
        // asks for 3 and gets 0; otherwise the call is ignored.
        if(idx < 0 || idx > (m_ToggleItems.Length-1))
        {
            if(bSetZeroOnOutOfBounds)
            {
                idx = 0;
            }
            else
            {
                return;
            }
        }

        // The old item is hidden before the new one is shown, so asking for the current index
        // leaves that item active.
        ToggleItem(m_ActiveIdx, false);
        m_ActiveIdx = idx;
        ToggleItem(m_ActiveIdx, true);

        SendMessage("OnToggle", m_ActiveIdx, SendMessageOptions.DontRequireReceiver);
    }

    void OnClick()
    {
        SetActiveIndex(m_ActiveIdx + 1);
    }

    void ToggleItem(int idx, bool bActivate)
    {
        if(m_ToggleItems[idx] != null)
        {
            m_ToggleItems[idx].SetActive(bActivate);
        }
    }

}

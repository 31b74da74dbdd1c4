/*
 * On click, adds m_Amount to the XP held by the PlayerLevel singleton.
 */
using UnityEngine;

public class BS_RewardXP : MonoBehaviour {

    public int m_Amount;

    void OnClick()
    {
        PlayerLevel.Instance.XP += m_Amount;
    }
}

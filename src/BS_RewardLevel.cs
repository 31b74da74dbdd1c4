/*
 * On click, adds m_Amount to the level held by the PlayerLevel singleton.
 */
using UnityEngine;

public class BS_RewardLevel : MonoBehaviour {

    public int m_Amount;

    void OnClick()
    {
        PlayerLevel.Instance.Level += m_Amount;
    }
}

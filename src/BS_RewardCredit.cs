/*
 * On click, adds m_Amount, which may be negative, to the in-game credit total.
 */
using UnityEngine;

public class BS_RewardCredit : MonoBehaviour {

    public int m_Amount;

    void OnClick()
    {
        GameCredit.Instance.InGameCredit += m_Amount;
    }

}

// Stands in for NGUI's UICheckbox as the game's tabs use it: the one that starts checked sends functionName to its
// own object when it starts, and a click sends it again.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public bool startsChecked = false;
    public string functionName = "OnActivate";

    void Start()
    {
        if (startsChecked)
        {
            OnClick();
        }
    }

    void OnClick()
    {
        gameObject.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
    }
}

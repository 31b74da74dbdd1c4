// Stands in for NGUI's UIButtonMessage: on a click (the one trigger the scene uses), sends functionName to target (or its own object) with its object as the argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
    }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            Send();
        }
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        if (target == null)
        {
            target = gameObject;
        }

        target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/*
 * Generic shared popup registered under EPopupType.Shared; Init does nothing, and its back button
 * hides the active popup through the controller.
 */
using UnityEngine;

public class SP_Shared : ShopPopup 
{
    public override void Start()
    {
        m_Type = EPopupType.Shared;
        base.Start();
    }

    public override void Init() {}

    public override void OnClick(GameObject clickedObj, ShopPopupController controller)
    {
        switch (clickedObj.name)
        {
            case ("Popup_BackButton"):
                controller.HideActivePopup();
                break;
            default:
                break;
        }
    }
}

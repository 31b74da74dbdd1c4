/*
 * Gift-failure result popup: registers under Gifting_GiftFail, needs no setup in Init, and hides
 * itself through the controller when its back button is clicked.
 */
using UnityEngine;

public class SP_Gifting_GiftFail : ShopPopup 
{
    public override void Start()
    {
        m_Type = EPopupType.Gifting_GiftFail;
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

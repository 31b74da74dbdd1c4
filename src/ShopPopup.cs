/*
 * Base for all shop popups. Each subclass sets m_Type and then calls Start here to register with
 * ShopPopupController, and implements Init for display and OnClick for buttons.
 */
using UnityEngine;

public abstract class ShopPopup : MonoBehaviour
{
    protected EPopupType m_Type;

    public enum EPopupType
    {
        Shopping_EnsurePurchase,
        Shopping_PurchaseFail,
        Shopping_PurchaseSuccess,
        Gifting_EnsureSignIn,
        /// <summary>
        /// Aliases share values: Gifting_Connect equals Gifting_EnsureSignIn (3), Gifting_List
        /// equals Gifting_ChooseFriend (4), and Gifting_Error equals Gifting_GiftFail (7).
        /// </summary>
        Gifting_Connect = Gifting_EnsureSignIn,
        Gifting_ChooseFriend,
        Gifting_List = Gifting_ChooseFriend,
        Gifting_SignInFail,
        Gifting_EnsureGift,
        Gifting_GiftFail,
        Gifting_Error = Gifting_GiftFail,
        Gifting_GiftSuccess,
        Shared
    }

    protected bool isActive
    {
        get
        {
            // True only while the controller's current popup is this exact instance.
            return (ShopPopupController.ActivePopup == this);
        }
    }

    public virtual void Start()
    {
        ShopPopupController.SetPopupForType(m_Type, this);
    }

    public abstract void Init();
    public abstract void OnClick(GameObject clickedObj, ShopPopupController controller);
}

/*
 * Keeps one registered popup per popup type in static slots and shows, hides or switches between
 * them, tracking a single active popup. Popups are registered through SetPopupForType, which also
 * hides them. ShowPopupOfType activates a popup together with the shared popup and calls its Init,
 * and the hide methods deactivate it along with the shared popup. The slots are static, so every
 * controller sees the same popups, and OnDestroy clears them.
 */
using UnityEngine;

public class ShopPopupController : MonoBehaviour 
{
    /// <summary>
    /// Static slots, one per popup type, filled by SetPopupForType.
    /// </summary>
    static private ShopPopup m_Popup_Shopping_EnsurePurchase = null;
    static private ShopPopup m_Popup_Shopping_PurchaseFail = null;
    static private ShopPopup m_Popup_Shopping_PurchaseSuccess = null;

    static private ShopPopup m_Popup_Gifting_EnsureSignIn = null;
    static private ShopPopup m_Popup_Gifting_SignInFail = null;
    static private ShopPopup m_Popup_Gifting_ChooseFriend = null;
    static private ShopPopup m_Popup_Gifting_EnsureGift = null;
    static private ShopPopup m_Popup_Gifting_GiftFail = null;
    static private ShopPopup m_Popup_Gifting_GiftSuccess = null;

    /// <summary>
    /// Shown alongside any other popup and hidden with it.
    /// </summary>
    static private ShopPopup m_Popup_Shared = null;

    /// <summary>
    /// The popup most recently shown by ShowPopupOfType, or null once it has been hidden.
    /// </summary>
    static private ShopPopup m_ActivePopUp = null;
    static public ShopPopup ActivePopup { get { return m_ActivePopUp; } }
    public bool HasActivePopup 
    {
        get
        {
            return m_ActivePopUp != null;
        }
    }

    public void OnDestroy()
    {
        // Reset all static variables.
        m_Popup_Shopping_EnsurePurchase = null;
        m_Popup_Shopping_PurchaseFail = null;
        m_Popup_Shopping_PurchaseSuccess = null;
        m_Popup_Gifting_EnsureSignIn = null;
        m_Popup_Gifting_SignInFail = null;
        m_Popup_Gifting_ChooseFriend = null;
        m_Popup_Gifting_EnsureGift = null;
        m_Popup_Gifting_GiftFail = null;
        m_Popup_Gifting_GiftSuccess = null;
        m_Popup_Shared = null;
    }

    /// <summary>
    /// Stores the popup in the slot for its type and deactivates it. Replacing a different object
    /// logs a warning, while registering the same object again does not. The Shared slot records no
    /// replacement, so it never warns, and an unknown type stores nothing but still deactivates the
    /// popup.
    /// </summary>
    public static void SetPopupForType(ShopPopup.EPopupType type, ShopPopup popup)
    {
        ShopPopup replacedPopup = null;

        switch (type)
        {
            case ShopPopup.EPopupType.Shopping_EnsurePurchase:
                if (m_Popup_Shopping_EnsurePurchase != null)
                {
                    replacedPopup = m_Popup_Shopping_EnsurePurchase;
                }
                m_Popup_Shopping_EnsurePurchase = popup;
                break;
            case ShopPopup.EPopupType.Shopping_PurchaseFail:
                if (m_Popup_Shopping_PurchaseFail != null)
                {
                    replacedPopup = m_Popup_Shopping_PurchaseFail;
                }
                m_Popup_Shopping_PurchaseFail = popup;
                break;
            case ShopPopup.EPopupType.Shopping_PurchaseSuccess:
                if (m_Popup_Shopping_PurchaseSuccess != null)
                {
                    replacedPopup = m_Popup_Shopping_PurchaseSuccess;
                }
                m_Popup_Shopping_PurchaseSuccess = popup;
                break;
            case ShopPopup.EPopupType.Gifting_EnsureSignIn:
                if (m_Popup_Gifting_EnsureSignIn != null)
                {
                    replacedPopup = m_Popup_Gifting_EnsureSignIn;
                }
                m_Popup_Gifting_EnsureSignIn = popup;
                break;
            case ShopPopup.EPopupType.Gifting_SignInFail:
                if (m_Popup_Gifting_SignInFail != null)
                {
                    replacedPopup = m_Popup_Gifting_SignInFail;
                }
                m_Popup_Gifting_SignInFail = popup;
                break;
            case ShopPopup.EPopupType.Gifting_ChooseFriend:
                if (m_Popup_Gifting_ChooseFriend != null)
                {
                    replacedPopup = m_Popup_Gifting_ChooseFriend;
                }
                m_Popup_Gifting_ChooseFriend = popup;
                break;
            case ShopPopup.EPopupType.Gifting_EnsureGift:
                if (m_Popup_Gifting_EnsureGift != null)
                {
                    replacedPopup = m_Popup_Gifting_EnsureGift;
                }
                m_Popup_Gifting_EnsureGift = popup;
                break;
            case ShopPopup.EPopupType.Gifting_GiftFail:
                if (m_Popup_Gifting_GiftFail != null)
                {
                    replacedPopup = m_Popup_Gifting_GiftFail;
                }
                m_Popup_Gifting_GiftFail = popup;
                break;
            case ShopPopup.EPopupType.Gifting_GiftSuccess:
                if (m_Popup_Gifting_GiftSuccess != null)
                {
                    replacedPopup = m_Popup_Gifting_GiftSuccess;
                }
                m_Popup_Gifting_GiftSuccess = popup;
                break;
            case ShopPopup.EPopupType.Shared:
                m_Popup_Shared = popup;
                break;
            default:
                break;
        }

        if (replacedPopup != null && replacedPopup != popup)
        {
            Debug.LogWarning("The popup for type '" + type + "' had already been set with object '" + replacedPopup.name + "'." +
                "Now replaced with object'" + popup + "'.");
        }

        // Make sure we don't have de-setted popups that are set active currently.
        popup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns null for an unset slot or an unknown type.
    /// </summary>
    public ShopPopup GetPopupForType(ShopPopup.EPopupType type)
    {
        switch (type)
        {
            case ShopPopup.EPopupType.Shopping_EnsurePurchase:      return m_Popup_Shopping_EnsurePurchase;
            case ShopPopup.EPopupType.Shopping_PurchaseFail:        return m_Popup_Shopping_PurchaseFail;
            case ShopPopup.EPopupType.Shopping_PurchaseSuccess:     return m_Popup_Shopping_PurchaseSuccess;
            case ShopPopup.EPopupType.Gifting_EnsureSignIn:         return m_Popup_Gifting_EnsureSignIn;
            case ShopPopup.EPopupType.Gifting_SignInFail:           return m_Popup_Gifting_SignInFail;
            case ShopPopup.EPopupType.Gifting_ChooseFriend:         return m_Popup_Gifting_ChooseFriend;
            case ShopPopup.EPopupType.Gifting_EnsureGift:           return m_Popup_Gifting_EnsureGift;
            case ShopPopup.EPopupType.Gifting_GiftFail:             return m_Popup_Gifting_GiftFail;
            case ShopPopup.EPopupType.Gifting_GiftSuccess:          return m_Popup_Gifting_GiftSuccess;
            case ShopPopup.EPopupType.Shared:                       return m_Popup_Shared;
            default:                                                return null;
        }
    }

    /// <summary>
    /// Hides the current popup but leaves the shared popup up, so the shared popup stays active
    /// across the switch.
    /// </summary>
    public void SwitchToPopupOfType(ShopPopup.EPopupType type)
    {
        HideActivePopup(false);
        ShowPopupOfType(type);
    }

    /// <summary>
    /// Does nothing when no popup is active; by default it also hides the shared popup.
    /// </summary>
    public void HideActivePopup(bool bHideShared = true)
    {
        if (m_ActivePopUp != null)
        {
            m_ActivePopUp.gameObject.SetActive(false);
            m_ActivePopUp = null;

            if (bHideShared)
            {
                DeactivateSharedPopup();
            }
        }
    }

    /// <summary>
    /// Walks every enum value, including Shared, so the shared popup is also hidden through its own
    /// slot.
    /// </summary>
    public void HideAllPopups()
    {
        foreach (ShopPopup.EPopupType type in System.Enum.GetValues(typeof(ShopPopup.EPopupType)))
        {
            HidePopupOfType(type);
        }
    }

    /// <summary>
    /// A popup that is already active is left alone: it is not initialised again and does not
    /// become the active one. A previously active popup is not hidden here, since
    /// SwitchToPopupOfType hides it first. Init runs after both the popup and the shared popup are
    /// active.
    /// </summary>
    public void ShowPopupOfType(ShopPopup.EPopupType type)
    {
        ShopPopup popup = GetPopupForType(type);

        if (popup != null)
        {
            if (!popup.gameObject.activeSelf)
            {
                ActivateSharedPopup();

                popup.gameObject.SetActive(true);
                m_ActivePopUp = popup;

                m_ActivePopUp.Init();
            }
        }
        else
        {
            Debug.LogWarning("Attempted to show a popup of type " + type + " that has not been set." +
                "Make sure all popup are enabled before running the game.");
        }
    }

    /// <summary>
    /// Acts only on an active popup, clears the active reference when it matches, and hides the
    /// shared popup whenever it hides one.
    /// </summary>
    public void HidePopupOfType(ShopPopup.EPopupType type)
    {
        ShopPopup popup = GetPopupForType(type);

        if (popup != null && popup.gameObject.activeSelf)
        {
            popup.gameObject.SetActive(false);
            if (m_ActivePopUp == popup)
            {
                m_ActivePopUp = null;
            }

            DeactivateSharedPopup();
        }
    }

    /// <summary>
    /// Both helpers skip when there is no shared popup or it is already in the requested state.
    /// </summary>
    private void ActivateSharedPopup()
    {
        if (m_Popup_Shared == null || m_Popup_Shared.gameObject.activeSelf)
            return;

        m_Popup_Shared.gameObject.SetActive(true);
    }

    private void DeactivateSharedPopup()
    {
        if (m_Popup_Shared == null || !m_Popup_Shared.gameObject.activeSelf)
            return;
        m_Popup_Shared.gameObject.SetActive(false);
    }
}

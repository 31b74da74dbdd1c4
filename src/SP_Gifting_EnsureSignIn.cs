/*
 * Popup that asks the user to sign in to PSN before gifting. Start finds the thumbnail, confirm
 * button and spinner, and clears m_bHasDisplayItems when any is missing. Init draws the active
 * item's thumbnail and resets the button. Confirming makes this GameObject the PSN helper's
 * listener, calls SignIn and shows the spinner. PSN_LoggedIn then moves the controller to the
 * friend chooser on success, or to the sign-in fail popup.
 */
using UnityEngine;

public class SP_Gifting_EnsureSignIn : ShopPopup 
{
    /// <summary>
    /// When set, PSN_LoggedIn only resets the button and spinner and does not switch popups.
    /// </summary>
    public bool m_TestSpinner;

    bool m_bHasDisplayItems = true;
    UISprite m_ThumbnailSprite;
    Vector3 m_ThumbnailOrigin;
    GameObject m_ConfirmButton;
    GameObject m_LoadingSpinner;
    ShopPopupController m_Controller;

    public override void Start()
    {
        // Set before base.Start, because the base registers this popup under m_Type.
        m_Type = EPopupType.Gifting_EnsureSignIn;
        base.Start();

        // find the thumbnail and grab its Sprite
        GameObject go = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "Item/Thumbnail");
        if (go == null || (m_ThumbnailSprite = go.GetComponent<UISprite>()) == null)
        {
            Debug.LogWarning("Could not find Thumbnail Sprite for SP_Gifting_EnsureSignIn");
            m_bHasDisplayItems = false;
        }
        else
        {
            m_ThumbnailOrigin = go.transform.localPosition;
        }

        m_ConfirmButton = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "ConfirmButton");
        if (m_ConfirmButton == null)
        {
            Debug.LogWarning("Could not find Confirm Button Sprite for SP_Gifting_EnsureSignIn");
            m_bHasDisplayItems = false;
        }

        m_LoadingSpinner = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "LoadingSpinner");
        if (m_LoadingSpinner == null)
        {
            Debug.LogWarning("Could not find Loading Spinner Sprite for SP_Gifting_EnsureSignIn");
            m_bHasDisplayItems = false;
        }
    }

    public override void Init()
    {
        if (ShopMain.ActiveShopItem != null && m_bHasDisplayItems)
        {
            ShopItem.FormatThumbnail(m_ThumbnailSprite, m_ThumbnailOrigin, ShopMain.ActiveShopItem.Info);
            if (m_ConfirmButton != null)
            {
                m_ConfirmButton.SetActive(true);
            }
            if (m_LoadingSpinner != null)
            {
                m_LoadingSpinner.SetActive(false);
            }
        }
    }

    public override void OnClick(GameObject clickedObj, ShopPopupController controller)
    {
        // Clicks are ignored unless this is the controller's active popup.
        if (!isActive) return;

        // Stored on every click while active, so PSN_LoggedIn can switch popups afterward.
        m_Controller = controller;

        switch (clickedObj.name)
        {
            case ("ConfirmButton"):
                PSNHelper psn = ShopMain.psnHelper;
                if (psn != null)
                {
                    psn.Listener = this.gameObject;
                    // Without a helper no sign-in starts, but the spinner below is still shown.
                    psn.SignIn();
                }
                if (m_ConfirmButton != null)
                {
                    m_ConfirmButton.SetActive(false);
                }
                if (m_LoadingSpinner != null)
                {
                    m_LoadingSpinner.SetActive(true);
                }
                break;
            case ("DeclineButton"):
                controller.HideActivePopup();
                break;
            default:
                break;
        }
    }

    public void PSN_LoggedIn(bool bSuccess)
    {
        // Results that arrive after this popup stopped being active are dropped.
        if (!isActive) return;

        // show result popup (SignInSuccess is the next step after this,
        // so that's skipped and maybe a SignInFail popup is shown)
        if (!m_TestSpinner && m_Controller != null)
        {
            m_Controller.SwitchToPopupOfType(bSuccess ? EPopupType.Gifting_ChooseFriend : EPopupType.Gifting_SignInFail);
        }
        // Reset even after switching away, so the popup starts idle the next time it is shown.
        if (m_ConfirmButton != null)
        {
            m_ConfirmButton.SetActive(true);
        }
        if (m_LoadingSpinner != null)
        {
            m_LoadingSpinner.SetActive(false);
        }
    }

}

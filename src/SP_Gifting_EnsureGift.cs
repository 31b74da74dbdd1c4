/*
 * Confirmation popup for sending the active shop item as a gift to the chosen PSN user. Start
 * finds child widgets by path and clears m_bHasDisplayItems if any is missing. Init fills the
 * recipient label and thumbnail from ShopMain's active item and recipient. Confirming makes this
 * GameObject the PSN helper's listener, starts the send and swaps the button for a spinner.
 * PSN_GiftSent then moves the shared controller to the success or fail popup.
 */
using UnityEngine;

public class SP_Gifting_EnsureGift : ShopPopup 
{
    /// <summary>
    /// When set, PSN_GiftSent restores the button and spinner but skips the switch to a result
    /// popup, so this popup stays open.
    /// </summary>
    public bool m_TestSpinner;
    /// <summary>
    /// Placeholder in the label text that Init replaces with the recipient's online id.
    /// </summary>
    public string m_IDTag = "<psn_id>";

    /// <summary>
    /// Cleared by Start when any child lookup fails; Init then skips all display work, so it never
    /// touches the widget fields while they are null.
    /// </summary>
    bool m_bHasDisplayItems = true;
    UILabel m_GiftToLabel;
    UISprite m_ThumbnailSprite;
    /// <summary>
    /// Thumbnail's local position captured in Start and passed to FormatThumbnail as its base
    /// position.
    /// </summary>
    Vector3 m_ThumbnailOrigin;
    GameObject m_ConfirmButton;
    GameObject m_LoadingSpinner;
    /// <summary>
    /// Saved only when a send actually starts, so PSN_GiftSent can switch popups later; it stays
    /// null otherwise.
    /// </summary>
    ShopPopupController m_Controller;

    public override void Start()
    {
        // Must be set before base.Start, which registers this popup with the controller under
        // m_Type.
        m_Type = EPopupType.Gifting_EnsureGift;
        base.Start();

        // Get the GiftTo Label
        GameObject go;
        go = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "GiftItemToLabel");
        // The assignment inside the condition stores the component while testing it, so a missing
        // object and a missing UILabel both count as failure.
        if (go == null || (m_GiftToLabel = go.GetComponent<UILabel>()) == null)
        {
            Debug.LogWarning("Could not find GiftTo Label for SP_Gifting_EnsureGift");
            m_bHasDisplayItems = false;
        }

        // find the thumbnail and grab its Sprite
        go = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "Item/Thumbnail");
        if (go == null || (m_ThumbnailSprite = go.GetComponent<UISprite>()) == null)
        {
            Debug.LogWarning("Could not find Thumbnail Sprite for SP_Gifting_EnsureGift");
            m_bHasDisplayItems = false;
        }
        else
        {
            m_ThumbnailOrigin = go.transform.localPosition;
        }

        m_ConfirmButton = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "ConfirmButton");
        if (m_ConfirmButton == null)
        {
            Debug.LogWarning("Could not find Confirm Button Sprite for SP_Gifting_EnsureGift");
            m_bHasDisplayItems = false;
        }

        m_LoadingSpinner = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "LoadingSpinner");
        if (m_LoadingSpinner == null)
        {
            Debug.LogWarning("Could not find Loading Spinner Sprite for SP_Gifting_EnsureGift");
            m_bHasDisplayItems = false;
        }
    }

    public override void Init()
    {
        if (m_bHasDisplayItems && ShopMain.ActiveShopItem != null)
        {
            UILocalize loc = m_GiftToLabel.gameObject.GetComponent<UILocalize>();
            // Localizes now if UILocalize hasn't started yet, so the tag replacement runs on
            // localized text.
            if (loc != null && !loc.Started)
            {
                loc.Localize();
            }

            // Example: the text "Send to <psn_id>?" with online id "player1" becomes "Send to
            // player1?". Once replaced, the tag is gone, so later calls change nothing unless the
            // text is reset.
            m_GiftToLabel.text = m_GiftToLabel.text.Replace(m_IDTag, ShopMain.ActiveGiftToPSNData.m_OnlineId);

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

        switch (clickedObj.name)
        {
            case ("ConfirmButton"):
                PSNHelper psn = ShopMain.psnHelper;
                if (psn != null)
                {
                    psn.Listener = this.gameObject;
                }
                if (psn != null && ShopMain.ActiveShopItem != null)
                {
                    psn.SendGift(ShopMain.ActiveShopItem.Info.UID, ShopMain.ActiveGiftToPSNData.m_OnlineId);
                    m_Controller = controller;
                }
                else
                {
                    // With no helper or no item, it goes straight to the fail popup without
                    // sending; the button and spinner swap below still runs.
                    controller.SwitchToPopupOfType(EPopupType.Gifting_GiftFail);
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

    public void PSN_GiftSent(bool bSuccess)
    {
        // Results that arrive after this popup was hidden or replaced are dropped.
        if (!isActive) return;

        // show result popup
        if (!m_TestSpinner && m_Controller != null)
        {
            m_Controller.SwitchToPopupOfType(bSuccess ? EPopupType.Gifting_GiftSuccess : EPopupType.Gifting_GiftFail);
        }
        // The button and spinner are reset on every handled result, so the popup returns to its
        // idle state.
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

/*
 * Gift-success result popup that shows who received which item. Start finds the recipient label
 * and thumbnail, and clears m_bHasDisplayItems if either is missing. Init fills them from
 * ShopMain's active item and recipient, and the back button closes the popup.
 */
using UnityEngine;

public class SP_Gifting_GiftSuccess : ShopPopup 
{
    /// <summary>
    /// Tag in the label text that Init swaps for the recipient's online id.
    /// </summary>
    public string m_IDTag = "<psn_id>";

    UILabel m_GiftToLabel;
    UISprite m_ThumbnailSprite;
    /// <summary>
    /// False when Start failed to find the label or thumbnail; Init then leaves both untouched.
    /// </summary>
    bool m_bHasDisplayItems = true;
    Vector3 m_ThumbnailOrigin;

    public override void Start()
    {
        m_Type = EPopupType.Gifting_GiftSuccess;
        base.Start();

        // Get the GiftTo Label
        GameObject go;
        go = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "GiftItemToLabel");
        if (go == null || (m_GiftToLabel = go.GetComponent<UILabel>()) == null)
        {
            Debug.LogWarning("Could not find GiftTo Label for SP_Gifting_GiftSuccess");
            m_bHasDisplayItems = false;
        }

        // find the thumbnail and grab its Sprite
        go = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "Item/Thumbnail");
        if (go == null || (m_ThumbnailSprite = go.GetComponent<UISprite>()) == null)
        {
            Debug.LogWarning("Could not find Thumbnail Sprite for SP_Gifting_GiftSuccess");
            m_bHasDisplayItems = false;
        }
        else
        {
            m_ThumbnailOrigin = go.transform.localPosition;
        }
    }

    public override void Init()
    {
        // All three must hold; without a recipient, both the label and the thumbnail are left
        // unchanged.
        if (m_bHasDisplayItems 
            && ShopMain.ActiveShopItem != null 
            && ShopMain.ActiveGiftToPSNData != null)
        {
            UILocalize loc = m_GiftToLabel.gameObject.GetComponent<UILocalize>();
            // Forces localization if it hasn't started, so the replacement runs on localized text.
            if (loc != null && !loc.Started)
            {
                loc.Localize();
            }

            m_GiftToLabel.text = m_GiftToLabel.text.Replace(m_IDTag, ShopMain.ActiveGiftToPSNData.m_OnlineId);

            ShopItem.FormatThumbnail(m_ThumbnailSprite, m_ThumbnailOrigin, ShopMain.ActiveShopItem.Info);
        }
    }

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

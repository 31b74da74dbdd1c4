/*
 * Purchase confirmation popup for the active shop item. Start finds the price label and thumbnail.
 * Init shows the item's cost and thumbnail when both were found. Confirm calls Purchase on the
 * item, plays the success or fail clip and switches to the matching result popup; Decline closes
 * the popup.
 */
using UnityEngine;

public class SP_Shopping_EnsurePurchase : ShopPopup 
{
    public AudioClip m_SuccessAudioClip;
    public AudioClip m_FailAudioClip;
    /// <summary>
    /// Volume and pitch passed to NGUITools.PlaySound for both clips.
    /// </summary>
    public float m_Volume = 1.0f;
    public float m_Pitch = 1.0f;

    UILabel m_PriceLabel;
    UISprite m_ThumbnailSprite;
    /// <summary>
    /// Cleared when the price label or thumbnail is missing, which makes Init skip both.
    /// </summary>
    bool m_bHasDisplayItems = true;
    Vector3 m_ThumbnailOrigin;

    public override void Start()
    {
        m_Type = EPopupType.Shopping_EnsurePurchase;
        base.Start();

        GameObject go;
        go = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "Item/PriceTag/PriceLabel");
        if (go == null || (m_PriceLabel = go.GetComponent<UILabel>()) == null)
        {
            Debug.LogWarning("Could not find Price Label for SP_Shopping_EnsurePurchase");
            m_bHasDisplayItems = false;
        }

        // find the thumbnail and grab its Sprite
        go = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "Item/Thumbnail");
        if (go == null || (m_ThumbnailSprite = go.GetComponent<UISprite>()) == null)
        {
            Debug.LogWarning("Could not find Thumbnail Sprite for SP_Shopping_EnsurePurchase");
            m_bHasDisplayItems = false;
        }
        else
        {
            m_ThumbnailOrigin = go.transform.localPosition;
        }
    }

    public override void Init()
    {
        if (ShopMain.ActiveShopItem != null && m_bHasDisplayItems)
        {
            // Cost is shown through ToString alone, so a cost of 250 appears as "250".
            m_PriceLabel.text = ShopMain.ActiveShopItem.Cost.ToString();
            ShopItem.FormatThumbnail(m_ThumbnailSprite, m_ThumbnailOrigin, ShopMain.ActiveShopItem.Info);
        }
    }

    public override void OnClick(GameObject clickedObj, ShopPopupController controller)
    {
        switch (clickedObj.name)
        {
            case ("ConfirmButton"):
                // Short-circuit: with no active item, Purchase is never called and the fail branch
                // runs; a false return from Purchase also leads to the fail branch.
                if (ShopMain.ActiveShopItem != null && ShopMain.ActiveShopItem.Purchase())
                {
                    NGUITools.PlaySound(m_SuccessAudioClip, m_Volume, m_Pitch);
                    controller.SwitchToPopupOfType(EPopupType.Shopping_PurchaseSuccess);
                }
                else
                {
                    NGUITools.PlaySound(m_FailAudioClip, m_Volume, m_Pitch);
                    controller.SwitchToPopupOfType(EPopupType.Shopping_PurchaseFail);
                }
                break;
            case ("DeclineButton"):
                controller.HideActivePopup();
                break;
            default:
                break;
        }
    }
}

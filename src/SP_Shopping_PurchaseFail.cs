/*
 * Purchase-failure result popup. Start finds the item thumbnail and records its local position,
 * clearing m_bHasDisplayItems if the sprite is missing. Init redraws the active item's thumbnail
 * from that origin, and the back button hides the popup through the controller.
 */
using UnityEngine;

public class SP_Shopping_PurchaseFail : ShopPopup 
{
    UISprite m_ThumbnailSprite;
    bool m_bHasDisplayItems = true;
    /// <summary>
    /// Base position for FormatThumbnail, read once in Start before any formatting happens.
    /// </summary>
    Vector3 m_ThumbnailOrigin;

    public override void Start()
    {
        m_Type = EPopupType.Shopping_PurchaseFail;
        base.Start();

        GameObject go = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "Item/Thumbnail");
        if (go == null || (m_ThumbnailSprite = go.GetComponent<UISprite>()) == null)
        {
            Debug.LogWarning("Could not find Thumbnail Sprite for SP_Shopping_PurchaseFail");
            m_bHasDisplayItems = false;
        }
        else
        {
            m_ThumbnailOrigin = go.transform.localPosition;
        }
    }

    public override void Init()
    {
        // Skipped when there is no active item or the thumbnail was not found, leaving the sprite
        // as it was.
        if (ShopMain.ActiveShopItem != null && m_bHasDisplayItems)
        {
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

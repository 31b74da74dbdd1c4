/*
 * Purchase-success result popup. Start locates the item thumbnail. Init draws the active item's
 * thumbnail and shows or hides the gift-related objects depending on whether the item can be
 * gifted. The back button closes the popup.
 */
using UnityEngine;

public class SP_Shopping_PurchaseSuccess : ShopPopup 
{
    /// <summary>
    /// Each listed object is set active exactly when the active item's IsGiftable is true; all are
    /// left as they are when Init skips display work.
    /// </summary>
    public GameObject[] m_GiftableUI;
    UISprite m_ThumbnailSprite;
    bool m_bHasDisplayItems = true;
    Vector3 m_ThumbnailOrigin;

    public override void Start()
    {
        m_Type = EPopupType.Shopping_PurchaseSuccess;
        base.Start();

        GameObject go = LucidStaticUtils.FindByAddress(gameObject, gameObject.name + "/" + "Item/Thumbnail");
        if (go == null || (m_ThumbnailSprite = go.GetComponent<UISprite>()) == null)
        {
            Debug.LogWarning("Could not find Thumbnail Sprite for SP_Shopping_PurchaseSuccess");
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
            ShopItem.FormatThumbnail(m_ThumbnailSprite, m_ThumbnailOrigin, ShopMain.ActiveShopItem.Info);
            foreach (GameObject obj in m_GiftableUI)
            {
                obj.SetActive(ShopMain.ActiveShopItem.IsGiftable);
            }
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

/*
 * Represents one shop listing: the nested info class holds an item's data read from JSON plus its
 * purchase and inspection flags kept in PlayerPrefs, and the component draws that data into its
 * child widgets. Initialise stores the info, draws it and registers the item for shop function and
 * category changes. Each change decides whether the listing is active and then redraws it or just
 * its notification icon. Purchase spends in-game credit and saves the flag, and viewing an item's
 * category marks it inspected, which later clears its new-item marks in ShopMain. Child widgets
 * are found by name and cached for later draws.
 */
using UnityEngine;
using SimpleJSON;

public class ShopItem : DragPanelItem, IShopStateChangeListener 
{
    #region Nested class ShopItemInfo
    /// <summary>
    /// Serializable data for one item. Init fills it from a JSON node and restores saved flags,
    /// while Save and Revert write or delete three PlayerPrefs keys made by appending a suffix to
    /// UID.
    /// </summary>
    [System.Serializable]
    public class ShopItemInfo : DragPanelItemInfo
    {
        /// <summary>
        /// Prefix of every name GenerateName builds.
        /// </summary>
        public static string m_kItemPrefix = "Item ";

        /// <summary>
        /// Localization keys are this prefix followed by Title or Description.
        /// </summary>
        public string m_LocalisePrefix = string.Empty;
        public int m_Cost = 0;
        public int m_LevelRequirement = 0;
        public bool m_RequiresEarFix = false;
        public ShopMain.ECategories m_Type = ShopMain.ECategories.Skin;
        /// <summary>
        /// Purchase and inspection flags; these three are what Save writes and Revert deletes.
        /// </summary>
        public bool m_Purchased = false;
        public bool m_InspectedPrePurchase = false;
        public bool m_InspectedPostPurchase = false;
        public string m_SpriteName = string.Empty;
        /// <summary>
        /// Thumbnail placement used by FormatThumbnail: the WithPrice variants apply when the price
        /// tag is shown, the others otherwise.
        /// </summary>
        public Vector2 m_SpriteOffset = Vector2.zero;
        public Vector2 m_SpriteOffsetWithPrice = Vector2.zero;
        public float m_SpriteScale = 1f;
        public float m_SpriteScaleWithPrice = 1f;
        public bool m_bGiftable = false;

        /// <summary>
        /// Title is localized on first read and cached, so a later change to m_LocalisePrefix does
        /// not change it.
        /// </summary>
        private bool m_bTitleLocalised = false;
        private string m_Title = string.Empty;
        public string Title
        {
            get
            {
                if (!m_bTitleLocalised)
                {
                    m_Title = Localization.Localize(m_LocalisePrefix + m_kTitlePostfix);
                    m_bTitleLocalised = true;
                }

                return m_Title;
            }
        }

        /// <summary>
        /// Same lazy, cached localization as Title, using the Description key.
        /// </summary>
        private bool m_bDescriptionLocalised = false;
        private string m_Description = string.Empty;
        public string Description
        {
            get
            {
                if (!m_bDescriptionLocalised)
                {
                    m_Description = Localization.Localize(m_LocalisePrefix + m_kDescriptionPostfix);
                    m_bDescriptionLocalised = true;
                }

                return m_Description;
            }
        }

        /// <summary>
        /// True once the player's level reaches the requirement; for example, requirement 5 is met
        /// at level 5 but not at level 4.
        /// </summary>
        public bool Unlocked
        {
		get
		{
			return m_LevelRequirement <= PlayerLevel.Instance.Level;
		}
        }

        /// <summary>
        /// Zero-pads level to 4 digits and cost to 6, so while values fit those widths, comparing
        /// names as strings orders by level, then cost, then title. Example: level 7, cost 250 and
        /// title Hat give "Item [0007 000250 Hat]".
        /// </summary>
        public override string GenerateName()
        {
            string levelStr = m_LevelRequirement.ToString();
            while (levelStr.Length < 4)
            {
                levelStr = "0" + levelStr;
            }
            string costStr = m_Cost.ToString();
            while (costStr.Length < 6)
            {
                costStr = "0" + costStr;
            }

            return m_kItemPrefix + "[" + levelStr + " " + costStr + " " + Title + "]";
        }

        /// <summary>
        /// Deletes the saved flags so a later Init finds no saved values; the flags held in memory
        /// are left as they are.
        /// </summary>
        public override void Revert()
        {
            PlayerPrefs.DeleteKey(UID + "Purchased");
            PlayerPrefs.DeleteKey(UID + "InspectedPrePurchase");
            PlayerPrefs.DeleteKey(UID + "InspectedPostPurchase");
        }

        public override void Save()
        {
            PlayerPrefs.SetInt(UID + "Purchased", m_Purchased ? 1 : 0);
            PlayerPrefs.SetInt(UID + "InspectedPrePurchase", m_InspectedPrePurchase ? 1 : 0);
            PlayerPrefs.SetInt(UID + "InspectedPostPurchase", m_InspectedPostPurchase ? 1 : 0);
        }

        public override void Init(JSONNode data)
        {
            // Read in from Json file, make sure to get '.Value' or '.AsInt'
            UID = data["UID"].Value;
            m_LocalisePrefix = data["LocalisePrefix"].Value;
            bool startPurchased = data["StartPurchased"].AsBool;
            m_Cost = data["Cost"].AsInt;
            m_LevelRequirement = data["LevelRequirement"].AsInt;
            m_RequiresEarFix = data["RequiresEarFix"].AsBool;
            // The category comes from the Type string through ShopMain's converter.
            m_Type = ShopMain.StringToECategories(data["Type"].Value);
            m_SpriteName = data["SpriteName"].Value;
            m_bGiftable = data["Giftable"].AsBool;

            // The offset and scale blocks are optional: when a node compares as null the field
            // keeps its current value, which on a new info is a zero offset and a scale of 1.
            JSONNode baseOffset = data["SpriteOffset"];
            if (baseOffset != null)
            {
                m_SpriteOffset.x = baseOffset["X"].AsFloat;
                m_SpriteOffset.y = baseOffset["Y"].AsFloat;
            }

            baseOffset = data["SpriteOffsetWithPrice"];
            if (baseOffset != null)
            {
                m_SpriteOffsetWithPrice.x = baseOffset["X"].AsFloat;
                m_SpriteOffsetWithPrice.y = baseOffset["Y"].AsFloat;
            }

            JSONNode baseScale = data["SpriteScale"];
            if (baseScale != null)
            {
                m_SpriteScale = baseScale.AsFloat;
            }

            baseScale = data["SpriteScaleWithPrice"];
            if (baseScale != null)
            {
                m_SpriteScaleWithPrice = baseScale.AsFloat;
            }

            // Then, check if we have saved info for this!
            m_Purchased = ((startPurchased ? 1 : PlayerPrefs.GetInt(UID + "Purchased", m_Purchased ? 1 : 0)) > 0 ? true : false);
            // Like the line above, StartPurchased forces the flag to true whatever is saved;
            // otherwise the saved int is used, defaulting to the current field, and any value
            // above 0 means true.
            m_InspectedPrePurchase = ((startPurchased ? 1 : PlayerPrefs.GetInt(UID + "InspectedPrePurchase", m_InspectedPrePurchase ? 1 : 0)) > 0 ? true : false);
            // InspectedPostPurchase ignores StartPurchased and comes only from saved data, so a
            // giftable starting item still shows the gift tip until it has been inspected in
            // Gifting.
            m_InspectedPostPurchase = (PlayerPrefs.GetInt(UID + "InspectedPostPurchase", m_InspectedPostPurchase ? 1 : 0) > 0 ? true : false);
        }
    }
    #endregion

    public static readonly System.Type InfoType = typeof(ShopItemInfo);
    /// <summary>
    /// Casts the base m_Info on first use and caches the result; if the cast gives null it is tried
    /// again on each access.
    /// </summary>
    public ShopItemInfo ShopInfo
    {
        get
        {
            if (m_ShopInfo == null)
            {
                m_ShopInfo = m_Info as ShopItemInfo;
            }

            return m_ShopInfo;
        }
    }

    /// <summary>
    /// These accessors return None, -1 or false when the info is missing or of another type.
    /// </summary>
    public ShopMain.ECategories Type
    {
        get
        {
            return ShopInfo != null ? ShopInfo.m_Type : ShopMain.ECategories.None;
        }
    }

    public int Cost
    {
        get
        {
            return ShopInfo != null ? ShopInfo.m_Cost : -1;
        }
    }

    public int LevelRequirement
    {
        get
        {
            return ShopInfo != null ? ShopInfo.m_LevelRequirement : -1;
        }
    }

    // ItemUnlocked is true if the player has satisfied the level criteria to make the item visible in the shop.
    public bool ItemUnlocked
    {
	get
	{		
		return ShopInfo.Unlocked;
	}
    }

    public bool IsGiftable
    {
        get
        {
            return ShopInfo != null ? ShopInfo.m_bGiftable : false;
        }
    }

    /// <summary>
    /// With bTest set this only checks that the item is unowned and affordable, without changing
    /// anything. Credit equal to the cost is enough: credit 100 and cost 100 return true and leave
    /// 0 credit.
    /// </summary>
    public bool Purchase(bool bTest = false)
    {
        if (Info is ShopItemInfo)
        {
            ShopItemInfo shopInfo = Info as ShopItemInfo;
            if (!shopInfo.m_Purchased && GameCredit.Instance.InGameCredit >= Cost)
            {
                if (!bTest)
                {
                    GameCredit.Instance.InGameCredit -= Cost;
                    shopInfo.m_Purchased = true;
                    ShopMain.RefreshContents();

                    // Contents are refreshed and the purchase announced before Save, so the saved
                    // flag is written last.
                    ShopMain.OnItemPurphased(this);

                    shopInfo.Save();
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The inspection setters save only when the value actually changes, and do nothing when there
    /// is no info.
    /// </summary>
    public bool InspectedPrePurchase
    {
        get
        {
            return ShopInfo != null ? ShopInfo.m_InspectedPrePurchase : false;
        }
        set
        {
            if (ShopInfo != null)
            {
                if (ShopInfo.m_InspectedPrePurchase != value)
                {
                    ShopInfo.m_InspectedPrePurchase = value;
                    ShopInfo.Save();
                }
            }
        }
    }

    public bool InspectedPostPurchase
    {
        get
        {
            return ShopInfo != null ? ShopInfo.m_InspectedPostPurchase : false;
        }
        set
        {
            if (ShopInfo != null)
            {
                if (ShopInfo.m_InspectedPostPurchase != value)
                {
                    ShopInfo.m_InspectedPostPurchase = value;
                    ShopInfo.Save();
                }
            }
        }
    }

    // Should be called by ShopMain on instantiation.
    public override void Initialise(DragPanelItemInfo _info)
    {
        // A wrong info type logs an error, calls Debug.DebugBreak, and leaves the item undrawn and
        // unregistered.
        if (!(_info is ShopItemInfo))
        {
            Debug.LogError("Attempted to initialise a ShopItem with an incorrect info class type");
            Debug.DebugBreak();
            return;
        }

        Info = _info;

        UpdateDisplay();

        // Registration happens only after a successful Initialise, and OnDestroy removes it.
        ShopMain.AddStateChangeListener(this);
    }

    public override void OnDestroy()
    {
        ShopMain.RemoveStateChangeListener(this);
    }

    /// <summary>
    /// Feeds the current shop states through the change handlers, which skip states already seen,
    /// then redraws regardless.
    /// </summary>
    public override void Refresh()
    {
        OnShopFunctionChange(ShopMain.FunctionState);
        OnShopCategoryChange(ShopMain.CategoryState);

        UpdateDisplay();
    }
    
    protected override void UpdateDisplay()
    {
        // Nothing is drawn until all six child widgets have been found.
        if (StoreDisplayObjects() == false)
            return;
            
        // None means no change has reached this item yet, so it takes the current shop states and
        // is listed or hidden by them, as a change would do.
        if (m_ShopFunctionState == ShopMain.EFunctions.None)
        {
            m_ShopFunctionState = ShopMain.FunctionState;
            m_ActiveByFunction = (m_ShopFunctionState != ShopMain.EFunctions.Gifting || IsGiftable);
        }
        // Unlike the function state, the category is taken only when the shop has one; until then
        // m_ActiveByCategory keeps its initial true.
        if (m_ShopCategoryState == ShopMain.ECategories.None && ShopMain.CategoryState != ShopMain.ECategories.None)
        {
            m_ShopCategoryState = ShopMain.CategoryState;
            m_ActiveByCategory = (m_ShopCategoryState == Type);
        }
        gameObject.SetActive(m_ActiveByFunction && m_ActiveByCategory);

        bool bUnlocked = ItemUnlocked;

        // Display a price tag if its purchasable in the shop.
        bool bShowPrice = bUnlocked && (!ShopInfo.m_Purchased && m_ShopFunctionState == ShopMain.EFunctions.Shopping || ShopInfo.m_Purchased && m_ShopFunctionState == ShopMain.EFunctions.Gifting);

        bool bShowThumbnail;
        // The price tag appears for any unlocked item in Shopping and shows either the price or
        // the bought label.
        bool bPriceTagShowable = bUnlocked && m_ShopFunctionState == ShopMain.EFunctions.Shopping;

        // Showable items are those with a live price plus owned items while Shopping; all others
        // get the locked label instead of a thumbnail. Example: in Gifting an unlocked but unowned
        // item is not showable, so it shows the not-purchased notice with no thumbnail, price tag
        // or collider.
        bool bItemShowable = bShowPrice || m_ShopFunctionState == ShopMain.EFunctions.Shopping && ShopInfo.m_Purchased;

        // The collider is on only when the item can be acted on: buying it in Shopping, or gifting
        // an owned item in Gifting.
        collider.enabled = bShowPrice;

        m_LockedLabel.gameObject.SetActive(!bItemShowable);
        if (!bItemShowable)
        {
            if (!bUnlocked)
            {
                // The level requirement replaces the <level> tag in the localized notice; a
                // requirement of 12 puts 12 in its place.
                m_LockedLabel.text = Localization.Localize(m_kLockedLabelKey).Replace(m_kLockedTag, LevelRequirement.ToString());
            }
            else
            {
                m_LockedLabel.text = Localization.Localize(m_kNotPurchasedKey);
            }
            bShowThumbnail = false;
        }
        else
        {
            bShowThumbnail = true;
        }

        m_Thumbnail.gameObject.SetActive(bShowThumbnail);
        if (bShowThumbnail)
        {
            FormatThumbnail(m_Thumbnail, m_ThumbnailOrigin, ShopInfo, bPriceTagShowable);
        }

        m_PriceTag.SetActive(bPriceTagShowable);
        if (bPriceTagShowable)
        {
            m_BoughtLabel.gameObject.SetActive(ShopInfo.m_Purchased);
            m_PriceLabel.gameObject.SetActive(!ShopInfo.m_Purchased);
            if (!ShopInfo.m_Purchased)
            {
                // Made so only updates if its displayed in the shop
                m_PriceLabel.text = Cost.ToString();
            }
        }

        // The icon and ShopMain's new-item marks are updated on every draw.
        UpdateNotificationIcon();
    }

    /// <summary>
    /// Static, so a sprite can be laid out from any item info; info of another type is ignored.
    /// Position is set from the given origin rather than added to the current one, so repeated
    /// calls do not drift: origin (0,10,0) with offset (2,-3) gives (2,7,0). The scale factor
    /// multiplies whatever scale MakePixelPerfect leaves, so it has to come after that call.
    /// </summary>
    public static void FormatThumbnail(UISprite thmubnail, Vector3 originalPosition, DragPanelItemInfo info, bool bHasPriceLabel = false)
    {
        if (!(info is ShopItemInfo))
            return;

        ShopItemInfo shopInfo = info as ShopItemInfo;

        thmubnail.spriteName = shopInfo.m_SpriteName;
        thmubnail.MakePixelPerfect();
        Vector3 offset = new Vector3(bHasPriceLabel ? shopInfo.m_SpriteOffsetWithPrice.x : shopInfo.m_SpriteOffset.x, bHasPriceLabel ? shopInfo.m_SpriteOffsetWithPrice.y : shopInfo.m_SpriteOffset.y, 0f);
        thmubnail.transform.localPosition = originalPosition + offset;
        thmubnail.transform.localScale = thmubnail.transform.localScale * (bHasPriceLabel ? shopInfo.m_SpriteScaleWithPrice : shopInfo.m_SpriteScale);
    }
    
    /// <summary>
    /// A shop tip is due for an unlocked item not yet inspected before purchase; a gift tip is due
    /// for an owned, giftable item not yet inspected after purchase. The icon is shown only when
    /// the due tip matches the current function state.
    /// </summary>
    public void UpdateNotificationIcon()
    {
        bool bTipForShop = ItemUnlocked && !InspectedPrePurchase;
        bool bTipForGift = ShopInfo.m_Purchased && IsGiftable && !InspectedPostPurchase;

        bool bShowNotification = bTipForShop && m_ShopFunctionState == ShopMain.EFunctions.Shopping ||
                                 bTipForGift && m_ShopFunctionState == ShopMain.EFunctions.Gifting;

        m_NotificationIcon.SetActive(bShowNotification);

        // The marks in ShopMain follow the tips whatever the current function is, and the two
        // flags make each Mark and UnMark call happen once per change of tip state.
        ShopMain shopMain = ShopMain.instance;
        if (shopMain != null)
        {
            if (bTipForShop)
            {
                if (!m_bMarkedNewShopItem)
                {
                    shopMain.MarkNewShopItem(this);
                    m_bMarkedNewShopItem = true;
                }
            }
            else if(m_bMarkedNewShopItem)
            {
                shopMain.UnMarkNewShopItem(this);
                m_bMarkedNewShopItem = false;
            }

            if (bTipForGift)
            {
                if (!m_bMarkedNewGiftItem)
                {
                    shopMain.MarkNewGiftItem(this);
                    m_bMarkedNewGiftItem = true;
                }
            }
            else if (m_bMarkedNewGiftItem)
            {
                shopMain.UnMarkNewGiftItem(this);
                m_bMarkedNewGiftItem = false;
            }
        }
    }

    /// <summary>
    /// Returns true at once when all six widgets are cached. Otherwise it searches the direct
    /// children by name, then the PriceTag's children for the two labels, and returns whether all
    /// six are now known; a later call scans again.
    /// </summary>
    protected override bool StoreDisplayObjects()
    {
        if (m_LockedLabel != null &&
           m_Thumbnail != null &&
           m_PriceTag != null &&
           m_PriceLabel != null &&
           m_BoughtLabel != null &&
           m_NotificationIcon != null)
        {
            return true;
        }

        Transform child = null;
        for (int i = 0; i < gameObject.transform.childCount; ++i)
        {
            child = gameObject.transform.GetChild(i);
            if (child != null)
            {
                switch (child.name)
                {
                    case m_kLockedLabelName:
                    {
                        m_LockedLabel = child.GetComponent<UILabel>();
                        if (m_LockedLabel == null)
                        {
                            Debug.LogError("Found the locked label child for item '" + gameObject.name + "' but it does not have the required UILabel component.");
                        }
                        break;
                    }
                    case m_kThumbnailName:
                    {
                        m_Thumbnail = child.GetComponent<UISprite>();
                        if (m_Thumbnail == null)
                        {
                            Debug.LogError("Found the thumbnail child for item '" + gameObject.name + "' but it does not have the required UISprite component.");
                        }
                        else
                        {
                            // The thumbnail's original position is recorded here and used as the
                            // base for every FormatThumbnail offset.
                            m_ThumbnailOrigin = m_Thumbnail.transform.localPosition;
                        }
                        break;
                    }
                    case m_kPriceTagName:
                    {
                        m_PriceTag = child.gameObject;
                        break;
                    }
                    case m_kNotificationTagName:
                    {
                        m_NotificationIcon = child.gameObject; 
                        break;
                    }
                }

                // The price and bought labels are not direct children, so the scan stops once the
                // four direct-child widgets are found.
                if (m_LockedLabel != null &&
                   m_Thumbnail != null &&
                   m_PriceTag != null &&
                   m_NotificationIcon != null)
                {
                    break;
                }
            }
        }

        if (m_PriceTag != null)
        {
            Transform child_Price = null;
            Transform child_Bought = null;
            string childName = string.Empty;

            // If several children share a label name, the last one found is kept.
            for (int childIdx = 0; childIdx < m_PriceTag.transform.childCount; childIdx++)
            {
                childName = m_PriceTag.transform.GetChild(childIdx).name;
                if (childName == m_kPriceLabelName)
                {
                    child_Price = m_PriceTag.transform.GetChild(childIdx);
                }
                else if (childName == m_kBoughtLabelName)
                {
                    child_Bought = m_PriceTag.transform.GetChild(childIdx);
                }
            }

            if (child_Price != null)
            {
                m_PriceLabel = child_Price.GetComponent<UILabel>();
            }

            if (child_Bought != null)
            {
                m_BoughtLabel = child_Bought.GetComponent<UILabel>();
            }
        }

        return m_LockedLabel != null &&
               m_Thumbnail != null &&
               m_PriceTag != null &&
               m_PriceLabel != null &&
               m_BoughtLabel != null &&
               m_NotificationIcon != null;
    }

    /// <summary>
    /// Returns early on a repeated state, which is what lets Refresh call this freely.
    /// </summary>
    public void OnShopFunctionChange(ShopMain.EFunctions toState)
    {
        if (m_ShopFunctionState == toState)
            return;

        m_ShopFunctionState = toState;

        // Outside Gifting an item stays listed; in Gifting only giftable items are.
        m_ActiveByFunction = (m_ShopFunctionState != ShopMain.EFunctions.Gifting || IsGiftable);

        // Activate/Deactivate the object to reposition the listing.
        gameObject.SetActive(m_ActiveByFunction && m_ActiveByCategory);

        // Hidden items still update their icon so ShopMain's new-item marks stay current.
        if (gameObject.activeSelf)
        {
            UpdateDisplay();
        }
        else
        {
            UpdateNotificationIcon();
        }

        // Viewing the item's category marks it inspected: owned items in Gifting, unlocked items
        // in Shopping. The setters save, but the icon drawn above still reflects the state from
        // before this step until the next draw.
        if (m_ShopCategoryState == ShopInfo.m_Type)
        {
            switch (m_ShopFunctionState)
            {
                case ShopMain.EFunctions.Gifting:
                    if (ShopInfo.m_Purchased)
                    {
                        InspectedPostPurchase = true;
                    }
                    break;
                case ShopMain.EFunctions.Shopping:
                    if (ItemUnlocked)
                    {
                        InspectedPrePurchase = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Mirrors OnShopFunctionChange for the category; the item is listed only when the category
    /// equals its Type.
    /// </summary>
    public void OnShopCategoryChange(ShopMain.ECategories toState)
    {
        if (m_ShopCategoryState == toState)
            return;

        m_ShopCategoryState = toState;

        m_ActiveByCategory = (toState == Type);

        // Activate/Deactivate the object to reposition the listing.
        gameObject.SetActive(m_ActiveByFunction && m_ActiveByCategory);

        if (gameObject.activeSelf)
        {
            UpdateDisplay();
        }
        else
        {
            UpdateNotificationIcon();
        }

        if (m_ShopCategoryState == ShopInfo.m_Type)
        {
            switch (m_ShopFunctionState)
            {
                case ShopMain.EFunctions.Gifting:
                    if (ShopInfo.m_Purchased)
                    {
                        InspectedPostPurchase = true;
                    }
                    break;
                case ShopMain.EFunctions.Shopping:
                    if (ItemUnlocked)
                    {
                        InspectedPrePurchase = true;
                    }
                    break;
            }
        }
    }

    private ShopItemInfo m_ShopInfo;
    /// <summary>
    /// Child widgets cached by StoreDisplayObjects.
    /// </summary>
    private UILabel m_LockedLabel;
    private UISprite m_Thumbnail;
    private GameObject m_PriceTag;
    private UILabel m_PriceLabel;
    private UILabel m_BoughtLabel;
    /// <summary>
    /// Whether ShopMain currently holds this item as new for gifting or shopping, so each mark is
    /// added and removed once.
    /// </summary>
    private bool m_bMarkedNewGiftItem = false;
    private bool m_bMarkedNewShopItem = false;
    private GameObject m_NotificationIcon;
    /// <summary>
    /// Both start true, so visibility depends only on the states already received.
    /// </summary>
    private bool m_ActiveByFunction = true;
    private bool m_ActiveByCategory = true;

    private const string m_kTitlePostfix = "Title";
    private const string m_kDescriptionPostfix = "Description";

    private const string m_kLockedLabelName = "LockedLabel";
    private const string m_kThumbnailName = "Thumbnail";
    private const string m_kPriceTagName = "PriceTag";
    private const string m_kPriceLabelName = "PriceLabel";
    private const string m_kBoughtLabelName = "BoughtLabel";
    private const string m_kNotificationTagName = "NewItemNotification";

    /// <summary>
    /// Localization keys for the locked and not-purchased notices; m_kLockedTag is replaced by the
    /// level requirement.
    /// </summary>
    private const string m_kLockedLabelKey = "LockedItemNotice";
    private const string m_kLockedTag = "<level>";
    private const string m_kNotPurchasedKey = "NotPurchasedNotice";

    private Vector3 m_ThumbnailOrigin = Vector3.zero;
    /// <summary>
    /// None means no state has reached this item yet; UpdateDisplay and the change handlers fill
    /// them in.
    /// </summary>
    private ShopMain.EFunctions m_ShopFunctionState = ShopMain.EFunctions.None;
    private ShopMain.ECategories m_ShopCategoryState = ShopMain.ECategories.None;
}

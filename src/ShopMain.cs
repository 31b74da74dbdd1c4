/*
 * Runs the shop screen as a usable object. The shop's current function (shopping or gifting) and
 * category are kept in static state; a change notifies the registered listeners and refreshes the
 * drag panel. Clicks on items are routed to the popup controller. Start takes the PSN helper,
 * content manager and popup controller from the same GameObject, so most static methods skip their
 * work until it has run. Counts of new shop and gift items drive the tab badges and the pair of
 * world icons, and a flag set by purchases during a visit picks the voice event played on quit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopMain : UsableObjectMain
{
	/// <summary>
	/// All and Any lie outside the five outfit categories. StringToECategories falls back to None
	/// when no name matches exactly.
	/// </summary>
	public enum ECategories
	{
		All,
		Hats,
		Glasses,
		Collars,
		Jackets,
		Costumes,
		Skin,
		Any,
		None
	}

	/// <summary>
	/// OnClickedItem shows a popup only for Shopping and Gifting. Any other value still records the
	/// clicked item but shows nothing.
	/// </summary>
	public enum EFunctions
	{
		All,
		Shopping,
		Gifting,
		Equiping,
		Any,
		None
	}

	/// <summary>
	/// Path of the shopping tab's new-item badge, found through the active GUI group. The lookup is
	/// tried again whenever the cached icon is still null.
	/// </summary>
	private const string m_kShoppingNotificaionIconAddress = "PanelShop/Anchor - Center/Functions/ShoppingTab/NewItemNotification";

	private const string m_kGiftingNotificaionIconAddress = "PanelShop/Anchor - Center/Functions/GiftingTab/NewItemNotification";

	/// <summary>
	/// Shown only while there are no new shop or gift items; m_WorldNotificationIcon is kept in the
	/// opposite state.
	/// </summary>
	public GameObject m_WorldIcon;

	public GameObject m_WorldNotificationIcon;

	private GameObject m_ShopNotifyIcon;

	private GameObject m_GiftNotifyIcon;

	/// <summary>
	/// Stays -1 until the count is first read. The value is recomputed only while the dirty flag is
	/// set, and level changes and purchases set that flag.
	/// </summary>
	private int m_NoOfPurchasableItems = -1;

	private bool m_bNoOfPurchasableItemsDirty = true;

	private PSNHelper m_PSNHelper;

	private int m_NewShopItemCount;

	private int m_NewGiftItemCount;

	/// <summary>
	/// Set in Awake, and otherwise filled lazily by the instance getter.
	/// </summary>
	private static ShopMain m_Instance;

	/// <summary>
	/// Cleared each time the shop is opened and set by OnItemPurphased; it picks the voice event
	/// played on quit.
	/// </summary>
	private bool m_PurchasedItemOnThisVisit;

	/// <summary>
	/// The number of outfit categories, Hats through Costumes; DogDefinition keeps one equipped
	/// slot for each.
	/// </summary>
	public static int NumCategories = 5;

	private static ShopPopupController m_PopupController = null;

	/// <summary>
	/// Function and category are static, so they outlast any one instance and start at None. Writes
	/// go through the properties so that listeners hear of them.
	/// </summary>
	private static ShopMain.EFunctions m_FunctionState = ShopMain.EFunctions.None;

	private static ShopMain.ECategories m_CategoryState = ShopMain.ECategories.None;

	private static ShopItem m_ActiveShopItem = null;

	private static DragPanelContentManager m_ContentManager = null;

	/// <summary>
	/// Listeners are called in list order, and a null entry found while notifying is removed in
	/// place.
	/// </summary>
	private static List<IShopStateChangeListener> m_StateChangeListeners = new List<IShopStateChangeListener>();

	public static ShopMain instance
	{
		get
		{
			if (ShopMain.m_Instance == null)
			{
				// Falls back to a scene search when Awake has not run or the object is gone; the
				// result can still be null.
				ShopMain.m_Instance = (UnityEngine.Object.FindObjectOfType(typeof(ShopMain)) as ShopMain);
			}
			return ShopMain.m_Instance;
		}
	}

	public int NoOfPurchasableItems
	{
		get
		{
			// Counts entries whose info is an unlocked, unpurchased ShopItemInfo. For example, 10
			// entries with 6 unlocked, 2 of them bought, gives 4. With no content manager the
			// count is 0, and that 0 is cached too.
			if (this.m_bNoOfPurchasableItemsDirty)
			{
				int purchasableCount = 0;
				if (ShopMain.m_ContentManager != null)
				{
					foreach (KeyValuePair<string, DragPanelItemInfo> entry in ShopMain.m_ContentManager.ItemsInfo)
					{
						ShopItem.ShopItemInfo shopItemInfo = entry.Value as ShopItem.ShopItemInfo;
						if (shopItemInfo != null && shopItemInfo.Unlocked && !shopItemInfo.m_Purchased)
						{
							purchasableCount++;
						}
					}
				}
				this.m_NoOfPurchasableItems = purchasableCount;
				this.m_bNoOfPurchasableItemsDirty = false;
			}
			return this.m_NoOfPurchasableItems;
		}
	}

	public static ShopMain.EFunctions FunctionState
	{
		get
		{
			return ShopMain.m_FunctionState;
		}
		set
		{
			// Assigning the current value again fires nothing.
			if (ShopMain.m_FunctionState != value)
			{
				ShopMain.m_FunctionState = value;
				ShopMain.OnFunctionChanged();
			}
		}
	}

	public static ShopMain.ECategories CategoryState
	{
		get
		{
			return ShopMain.m_CategoryState;
		}
		set
		{
			if (ShopMain.m_CategoryState != value)
			{
				ShopMain.m_CategoryState = value;
				ShopMain.OnCategoryChanged();
			}
		}
	}

	public static ShopItem ActiveShopItem
	{
		get
		{
			return ShopMain.m_ActiveShopItem;
		}
	}

	public static PSNHelper.PSNUserData ActiveGiftToPSNData
	{
		get;
		set;
	}

	public static PSNHelper psnHelper
	{
		get
		{
			return ShopMain.instance ? ShopMain.instance.m_PSNHelper : null;
		}
	}

	private bool bSignedIn
	{
		get
		{
			// False when there is no PSN helper, which sends gifting to the connect popup.
			return ShopMain.psnHelper && ShopMain.psnHelper.IsSignedIn();
		}
	}

	public void Awake()
	{
		ShopMain.m_Instance = this;
	}

	/// <summary>
	/// Must run after Awake so that the static content manager and popup controller point at this
	/// object's components.
	/// </summary>
	public override void Start()
	{
		base.Start();
		this.m_PSNHelper = gameObject.GetComponent<PSNHelper>();
		ShopMain.m_ContentManager = gameObject.GetComponent<DragPanelContentManager>();
		ShopMain.m_PopupController = gameObject.GetComponent<ShopPopupController>();
		this.RefreshNotifications();
	}

	/// <summary>
	/// Lets each linked ShopItem update its own badge, marks the purchasable count for
	/// recomputation, then refreshes the icons. The level argument is not read, which is why the
	/// quit click can pass -1.
	/// </summary>
	public void MSG_OnLevelChange(int level)
	{
		if (ShopMain.m_ContentManager != null)
		{
			foreach (KeyValuePair<string, DragPanelItemInfo> entry in ShopMain.m_ContentManager.ItemsInfo)
			{
				ShopItem.ShopItemInfo shopItemInfo = entry.Value as ShopItem.ShopItemInfo;
				if (shopItemInfo != null)
				{
					foreach (DragPanelItem linkedComponent in shopItemInfo.LinkedComponents)
					{
						ShopItem shopItem = linkedComponent as ShopItem;
						if (shopItem != null)
						{
							shopItem.UpdateNotificationIcon();
						}
					}
				}
			}
		}
		this.m_bNoOfPurchasableItemsDirty = true;
		this.RefreshNotifications();
	}

	/// <summary>
	/// Returns null when there is no instance yet. The instance method also returns null when the
	/// content manager is missing, the uid is unknown, or the entry is not a ShopItemInfo.
	/// </summary>
	public static ShopItem.ShopItemInfo GetItemInfo(string uid)
	{
		if (ShopMain.m_Instance)
		{
			return ShopMain.m_Instance._GetItemInfo(uid);
		}
		return null;
	}

	public ShopItem.ShopItemInfo _GetItemInfo(string uid)
	{
		if (ShopMain.m_ContentManager == null)
		{
			return null;
		}
		if (ShopMain.m_ContentManager.ItemsInfo.ContainsKey(uid))
		{
			return ShopMain.m_ContentManager.ItemsInfo[uid] as ShopItem.ShopItemInfo;
		}
		return null;
	}

	/// <summary>
	/// Stops if the base camera transition was refused. Otherwise it rebuilds the content, closes
	/// leftover popups, clears the purchase flag and turns off the main client's dog animation
	/// sounds, which UsableQuit turns back on.
	/// </summary>
	protected override bool UsableStart()
	{
		if (!base.UsableStart())
		{
			return false;
		}
		ShopMain.RefreshContents();
		if (ShopMain.m_PopupController != null)
		{
			ShopMain.m_PopupController.HideAllPopups();
		}
		this.m_PurchasedItemOnThisVisit = false;
		DogAIController dogAIController = ClientManager.MainClient.gameObject.GetComponent<DogAIController>();
		if (dogAIController)
		{
			dogAIController.EnableAnimationSoundEvents(false);
		}
		return true;
	}

	protected override bool UsableQuit()
	{
		if (!base.UsableQuit())
		{
			return false;
		}
		DogAIController dogAIController = ClientManager.MainClient.gameObject.GetComponent<DogAIController>();
		if (dogAIController)
		{
			dogAIController.EnableAnimationSoundEvents(true);
		}
		return true;
	}

	/// <summary>
	/// With no popup open, a click on a ShopItem selects it; with a popup open, the click goes to
	/// that popup instead. The quit check runs either way, after the base class has already started
	/// the quit transition for the same button.
	/// </summary>
	public override void OnClick()
	{
		base.OnClick();
		GameObject hitObject = UICamera.lastHit.transform.gameObject;
		if (ShopMain.m_PopupController != null)
		{
			if (!ShopMain.m_PopupController.HasActivePopup)
			{
				if (hitObject != null)
				{
					ShopItem clickedItem;
					if ((clickedItem = hitObject.GetComponent<ShopItem>()) != null)
					{
						this.OnClickedItem(clickedItem);
					}
				}
			}
			else
			{
				ShopPopupController.ActivePopup.OnClick(hitObject, ShopMain.m_PopupController);
			}
		}
		if (hitObject.name == "QuitButton")
		{
			this.MSG_OnLevelChange(-1);
			if (this.m_PurchasedItemOnThisVisit)
			{
				VOEventManager.PlayEvent("ShopPurchaseMade", false, -1);
			}
			else
			{
				VOEventManager.PlayEvent("ShopPurchaseNotMade", false, -1);
			}
		}
	}

	/// <summary>
	/// The item is recorded as active even when there is no popup controller, or when the function
	/// is neither Shopping nor Gifting.
	/// </summary>
	public void OnClickedItem(ShopItem item)
	{
		ShopMain.m_ActiveShopItem = item;
		if (ShopMain.m_PopupController == null)
		{
			return;
		}
		switch (ShopMain.m_FunctionState)
		{
		case ShopMain.EFunctions.Shopping:
			ShopMain.m_ActiveShopItem.InspectedPrePurchase = true;
			ShopMain.m_ActiveShopItem.Refresh();
			ShopMain.m_PopupController.ShowPopupOfType(ShopPopup.EPopupType.Shopping_EnsurePurchase);
			break;
		case ShopMain.EFunctions.Gifting:
			ShopMain.m_ActiveShopItem.Refresh();
			// Without a signed-in PSN user, the connect popup is shown instead of the recipient
			// list.
			ShopMain.m_PopupController.ShowPopupOfType((!this.bSignedIn) ? ShopPopup.EPopupType.Gifting_Connect : ShopPopup.EPopupType.Gifting_List);
			break;
		}
	}

	/// <summary>
	/// The badges are looked up lazily because the GUI group may not be active yet. Each badge
	/// shows while its count is above zero, and the world icon shows only when both counts are
	/// zero.
	/// </summary>
	public void RefreshNotifications()
	{
		if (GUIController.ActiveGroup != null)
		{
			if (this.m_ShopNotifyIcon == null)
			{
				this.m_ShopNotifyIcon = GUIController.ActiveGroup.FindObject(ShopMain.m_kShoppingNotificaionIconAddress);
			}
			if (this.m_GiftNotifyIcon == null)
			{
				this.m_GiftNotifyIcon = GUIController.ActiveGroup.FindObject(ShopMain.m_kGiftingNotificaionIconAddress);
			}
		}
		bool hasNewShopItems = this.m_NewShopItemCount > 0;
		bool hasNewGiftItems = this.m_NewGiftItemCount > 0;
		if (this.m_ShopNotifyIcon != null)
		{
			this.m_ShopNotifyIcon.SetActive(hasNewShopItems);
		}
		if (this.m_GiftNotifyIcon != null)
		{
			this.m_GiftNotifyIcon.SetActive(hasNewGiftItems);
		}
		if (this.m_WorldIcon != null)
		{
			this.m_WorldIcon.SetActive(!hasNewShopItems && !hasNewGiftItems);
		}
		if (this.m_WorldNotificationIcon != null)
		{
			// Reads the world icon's flag just set above, so the two icons always end up in
			// opposite states.
			this.m_WorldNotificationIcon.SetActive(!this.m_WorldIcon.activeSelf);
		}
	}

	/// <summary>
	/// Each step is skipped when its target is missing, so calling this before Start does nothing.
	/// </summary>
	public static void RefreshContents()
	{
		if (ShopMain.m_ContentManager != null)
		{
			ShopMain.m_ContentManager.RefreshContent();
		}
		if (ShopMain.instance != null)
		{
			ShopMain.instance.RefreshNotifications();
		}
	}

	public static void OnFunctionChanged()
	{
		// Iterates by index so a null listener can be removed mid-loop. Stepping i back keeps the
		// listener that moves into its slot from being skipped.
		for (int i = 0; i < ShopMain.m_StateChangeListeners.Count; i++)
		{
			if (ShopMain.m_StateChangeListeners[i] != null)
			{
				ShopMain.m_StateChangeListeners[i].OnShopFunctionChange(ShopMain.m_FunctionState);
			}
			else
			{
				ShopMain.m_StateChangeListeners.RemoveAt(i);
				i--;
			}
		}
		if (ShopMain.m_ContentManager != null)
		{
			ShopMain.m_ContentManager.RefreshDragPannel();
		}
	}

	public static void OnCategoryChanged()
	{
		for (int i = 0; i < ShopMain.m_StateChangeListeners.Count; i++)
		{
			if (ShopMain.m_StateChangeListeners[i] != null)
			{
				ShopMain.m_StateChangeListeners[i].OnShopCategoryChange(ShopMain.m_CategoryState);
			}
			else
			{
				ShopMain.m_StateChangeListeners.RemoveAt(i);
				i--;
			}
		}
		if (ShopMain.m_ContentManager != null)
		{
			ShopMain.m_ContentManager.RefreshDragPannel();
		}
	}

	/// <summary>
	/// Only sets flags; the purchasable count is recomputed on its next read.
	/// </summary>
	public static void OnItemPurphased(ShopItem inItem)
	{
		if (ShopMain.instance != null)
		{
			ShopMain.instance.m_PurchasedItemOnThisVisit = true;
			ShopMain.instance.m_bNoOfPurchasableItemsDirty = true;
		}
	}

	public static void AddStateChangeListener(IShopStateChangeListener listener)
	{
		ShopMain.m_StateChangeListeners.Add(listener);
	}

	public static void RemoveStateChangeListener(IShopStateChangeListener listener)
	{
		ShopMain.m_StateChangeListeners.Remove(listener);
	}

	/// <summary>
	/// Compares against each enum name with case sensitivity, so "Hats" gives Hats while "hats"
	/// gives None.
	/// </summary>
	public static ShopMain.ECategories StringToECategories(string s)
	{
		ShopMain.ECategories[] values = (ShopMain.ECategories[])Enum.GetValues(typeof(ShopMain.ECategories));
		for (int i = 0; i < values.Length; i++)
		{
			ShopMain.ECategories category = values[i];
			if (category.ToString().Equals(s))
			{
				return category;
			}
		}
		return ShopMain.ECategories.None;
	}

	/// <summary>
	/// Counts up once per call with no check for repeats, so each mark needs exactly one matching
	/// unmark to keep the badge correct.
	/// </summary>
	public void MarkNewShopItem(ShopItem item)
	{
		this.m_NewShopItemCount++;
		if (GUIController.ActiveGroup != null && this.m_ShopNotifyIcon == null)
		{
			this.m_ShopNotifyIcon = GUIController.ActiveGroup.FindObject(ShopMain.m_kShoppingNotificaionIconAddress);
		}
		bool hasNewShopItems = this.m_NewShopItemCount > 0;
		if (this.m_ShopNotifyIcon != null)
		{
			this.m_ShopNotifyIcon.SetActive(hasNewShopItems);
		}
	}

	/// <summary>
	/// Uses only the cached badge and never looks it up.
	/// </summary>
	public void UnMarkNewShopItem(ShopItem item)
	{
		this.m_NewShopItemCount--;
		bool hasNewShopItems = this.m_NewShopItemCount > 0;
		if (this.m_ShopNotifyIcon != null)
		{
			this.m_ShopNotifyIcon.SetActive(hasNewShopItems);
		}
	}

	/// <summary>
	/// Same counter pattern as the shop badge, applied to the gifting tab.
	/// </summary>
	public void MarkNewGiftItem(ShopItem item)
	{
		this.m_NewGiftItemCount++;
		if (GUIController.ActiveGroup != null && this.m_GiftNotifyIcon == null)
		{
			this.m_GiftNotifyIcon = GUIController.ActiveGroup.FindObject(ShopMain.m_kGiftingNotificaionIconAddress);
		}
		bool hasNewGiftItems = this.m_NewGiftItemCount > 0;
		if (this.m_GiftNotifyIcon != null)
		{
			this.m_GiftNotifyIcon.SetActive(hasNewGiftItems);
		}
	}

	public void UnMarkNewGiftItem(ShopItem item)
	{
		this.m_NewGiftItemCount--;
		bool hasNewGiftItems = this.m_NewGiftItemCount > 0;
		if (this.m_GiftNotifyIcon != null)
		{
			this.m_GiftNotifyIcon.SetActive(hasNewGiftItems);
		}
	}
}

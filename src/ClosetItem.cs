/*
 * Shows one shop item as an entry in the closet's drag panel and lets the player equip it on the
 * main client's dog. Initialise accepts only ShopItem.ShopItemInfo data and then redraws. Each
 * redraw first looks up four named child widgets and caches them, then renames the game object by
 * purchase state, gates the collider and shows the locked label, thumbnail and equipped outline.
 * Equip asks the client's DogDefinition to apply the outfit and keeps its result in m_bEquiped,
 * which UpdateDisplay and the drag callbacks read to show or hide the equipped outline.
 */
using UnityEngine;

public class ClosetItem : DragPanelItem
{
	public static readonly System.Type InfoType = typeof(ShopItem.ShopItemInfo);

	private const string m_kLockedLabelName	= "LockedLabel";
	private const string m_kThumbnailName	= "Thumbnail";
	private const string m_kOutlineSpriteName	= "Outline";
	private const string m_kEquipedSpriteName	= "EquipedOutline";

	private const string m_kLockedLabelKey	= "LockedItemNotice";
	private const string m_kLockedTag		= "<level>";

	public const string m_kPurchasedPrefix = "(0)";
	public const string m_kNotPurchasedPrefix = "(1)";

	private Vector3 m_ThumbnailOrigin;
	private UILabel m_LockedLabel;
	private UISprite m_Thumbnail;
	private UISprite m_OutlineSprite;
	private UISprite m_EquipedSprite;

	private bool m_bEquiped;

	private ShopItem.ShopItemInfo m_ClosetInfo;
	/// <summary>
	/// Caches the cast on first read; it stays null while the info is not a ShopItemInfo, and
	/// UpdateDisplay then draws nothing.
	/// </summary>
	public ShopItem.ShopItemInfo ClosetInfo
	{
		get
		{
			if (m_ClosetInfo == null)
				m_ClosetInfo = m_Info as ShopItem.ShopItemInfo;
			return m_ClosetInfo;
		}
	}

	/// <summary>
	/// Gives -1 when no info is set.
	/// </summary>
	public int LevelRequirement
	{
		get { return m_Info != null ? (m_Info as ShopItem.ShopItemInfo).m_LevelRequirement : -1; }
	}

	/// <summary>
	/// For example, a requirement of 5 at player level 3 is locked unless the item was already
	/// purchased.
	/// </summary>
	public bool ItemUnlocked
	{
		get { return LevelRequirement <= PlayerLevel.Instance.Level || (m_Info as ShopItem.ShopItemInfo).m_Purchased; }
	}

	public override void	Initialise(DragPanelItemInfo _info)
	{
		if (!(_info is ShopItem.ShopItemInfo))
		{
			Debug.LogError("Attempted to initialise a ClosetItem with an incorrect info class type");
			Debug.DebugBreak();
			return;
		}
		Info = _info;
		UpdateDisplay();
	}

	public override void	OnDestroy()
	{

	}

	/// <summary>
	/// Searches only direct children by exact name and stops once all four widgets are found. Later
	/// calls return at once from the cache. A false result makes every caller skip drawing, so a
	/// missing or misnamed child leaves the item blank.
	/// </summary>
	protected override bool	StoreDisplayObjects()
	{
		if (m_LockedLabel != null && m_Thumbnail != null && m_EquipedSprite != null && m_OutlineSprite != null)
			return true;

		Transform childTransform = null;
		for (int i = 0; i < gameObject.transform.childCount; ++i)
		{
			childTransform = gameObject.transform.GetChild(i);
			if (childTransform != null)
			{
				switch (childTransform.name)
				{
					case m_kLockedLabelName:
					{
						m_LockedLabel = childTransform.GetComponent<UILabel>();
						if (m_LockedLabel == null)
							Debug.LogError("Found the locked label child for item '" + gameObject.name + "' but it does not have the required UILabel component.");
					} break;

					case m_kThumbnailName:
					{
						m_Thumbnail = childTransform.GetComponent<UISprite>();
						if (m_Thumbnail == null)
							Debug.LogError("Found the thumbnail child for item '" + gameObject.name + "' but it does not have the required UISprite component.");
						else
							m_ThumbnailOrigin = m_Thumbnail.transform.localPosition;
					} break;

					case m_kOutlineSpriteName:
					{
						m_OutlineSprite = childTransform.GetComponent<UISprite>();
						if (m_OutlineSprite == null)
							Debug.LogError("Found the outline sprite child for item '" + gameObject.name + "' but it does not have the required UISprite component.");
					} break;

					case m_kEquipedSpriteName:
					{
						m_EquipedSprite = childTransform.GetComponent<UISprite>();
						if (m_EquipedSprite == null)
							Debug.LogError("Found the equiped sprite child for item '" + gameObject.name + "' but it does not have the required UISprite component.");
					} break;

					default:
						break;
				}

				if (m_LockedLabel != null && m_Thumbnail != null && m_EquipedSprite != null && m_OutlineSprite != null)
					break;
			}
		}

		return m_LockedLabel != null && m_Thumbnail != null && m_EquipedSprite != null && m_OutlineSprite != null;
	}

	/// <summary>
	/// The item is active only while its type matches the closet's selected category, and only
	/// active items redraw.
	/// </summary>
	public override void	Refresh()
	{
		bool result = ClosetMain.CategoryState == (Info as ShopItem.ShopItemInfo).m_Type;
		gameObject.SetActive(result);
		if (gameObject.activeSelf)
			UpdateDisplay();
	}

	protected override void	UpdateDisplay()
	{
		if (!StoreDisplayObjects() || ClosetInfo == null)
			return;

		// Keeps exactly one state prefix at the front of the name: a purchased "(1)Hat" loses
		// "(1)" to become "Hat", then becomes "(0)Hat". Running it again leaves the name
		// unchanged.
		if (ClosetInfo.m_Purchased)
		{
			if (gameObject.name.StartsWith(m_kNotPurchasedPrefix))
				gameObject.name = gameObject.name.Remove(0, m_kNotPurchasedPrefix.Length);
			if (!gameObject.name.StartsWith(m_kPurchasedPrefix))
				gameObject.name = m_kPurchasedPrefix + gameObject.name;
		}
		else
		{
			if (gameObject.name.StartsWith(m_kPurchasedPrefix))
				gameObject.name = gameObject.name.Remove(0, m_kPurchasedPrefix.Length);
			if (!gameObject.name.StartsWith(m_kNotPurchasedPrefix))
				gameObject.name = m_kNotPurchasedPrefix + gameObject.name;
		}

		// The collider, and so any UI hit on the item, is enabled only when the item is both
		// unlocked and purchased. In every other case the locked label shows instead of the
		// thumbnail.
		bool unlockedAndPurchased = ItemUnlocked && ClosetInfo.m_Purchased;
		gameObject.collider.enabled = unlockedAndPurchased;

		m_EquipedSprite.gameObject.SetActive(m_bEquiped);

		m_LockedLabel.gameObject.SetActive(!unlockedAndPurchased);

		m_Thumbnail.gameObject.SetActive(unlockedAndPurchased);
		FormatThumbnail(m_Thumbnail, m_ThumbnailOrigin, ClosetInfo);
	}

	/// <summary>
	/// Static so other screens can lay out a thumbnail the same way. Position is rebuilt from the
	/// stored origin each call, so sprite offsets do not add up across redraws. Scale is multiplied
	/// onto the transform's scale after MakePixelPerfect.
	/// </summary>
	public static void FormatThumbnail(UISprite thmubnail, Vector3 originalPosition, ShopItem.ShopItemInfo info)
	{
		thmubnail.spriteName = info.m_SpriteName;
		thmubnail.MakePixelPerfect();
		thmubnail.transform.localPosition = originalPosition + new Vector3(info.m_SpriteOffset.x, info.m_SpriteOffset.y);
		thmubnail.transform.localScale *= info.m_SpriteScale;
	}

	public void				SetEquip(bool value)
	{
		m_bEquiped = value;
	}

	/// <summary>
	/// If the client has no DogDefinition, m_bEquiped keeps its previous value, and the warning
	/// depends on that old value.
	/// </summary>
	public void				Equip()
	{
		Client c = ClientManager.MainClient;
		DogDefinition dogDef = c.gameObject.GetComponent<DogDefinition>();
		if (dogDef != null)
			SetEquip(dogDef.SetOutfit(ClosetInfo, c.Definition, true, true));

		if (!m_bEquiped)
			Debug.LogWarning("Failed to equip closet item: " + ClosetInfo.UID);

		UpdateDisplay();
	}

	public void				Unequip()
	{
		SetEquip(false);
		UpdateDisplay();
	}

	/// <summary>
	/// The outlines are hidden while the item is dragged, and shown again when it is let go.
	/// </summary>
	public void	OnDragDropStart()
	{
		if (!StoreDisplayObjects())
			return;
		m_EquipedSprite.gameObject.SetActive(false);
		m_OutlineSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// Restores the equipped outline only if the last Equip or SetEquip left the item equipped.
	/// </summary>
	public void	OnDragDropStop()
	{
		if (!StoreDisplayObjects())
			return;
		m_EquipedSprite.gameObject.SetActive(m_bEquiped);
		m_OutlineSprite.gameObject.SetActive(true);
	}
}

// Main scene part: the shop with gifting (ShopMain, its content manager, the PSN helper, the popup controller and
// the popups the SP_ classes look up), the closet (ClosetMain on the dressing spot, its content based on the
// shop's, the outfit prefabs DogDefinition loads from Resources) and the kiosk (VitaMain, a BS_WebLink button).
// Each is a world object tapped to inspect it (its info group: title, UseButton, BackButton), then used.
using SimpleJSON;
using UnityEngine;

public static class ShopPart
{
    /// <summary>The shop and closet content (src/Resources), read by the shop's DragPanelContentManager.</summary>
    public const string ContentFile = "ShopContent";

    public const string ShopGroup = "Shop", ShopInfoGroup = "ShopInfo";
    public const string DressupGroup = "Dressup", DressupInfoGroup = "DressupInfo";
    public const string KioskGroup = "Kiosk", KioskInfoGroup = "KioskInfo";

    /// <summary>The category tabs of the shop and the closet, each setting its category.</summary>
    static readonly ShopMain.ECategories[] s_Categories =
    {
        ShopMain.ECategories.Hats, ShopMain.ECategories.Glasses, ShopMain.ECategories.Collars,
        ShopMain.ECategories.Jackets, ShopMain.ECategories.Costumes,
    };

    /// <summary>Builds this part into the main scene (listed in MainScene.s_Parts).</summary>
    public static void Build(MainScene scene)
    {
        TextAsset content = Resources.Load<TextAsset>(ContentFile);
        RegisterOutfits(content);
        DragPanelContentManager shopContent = BuildShop(scene, content);
        BuildCloset(scene, shopContent);
        BuildKiosk(scene);
    }

    // ---- Shared ----

    /// <summary>
    /// A world object the player taps to inspect (collider, OTS_SetGUIGroupAndCameraTarget to its view and info
    /// group), whose UsableObjectInfo hands the GUI's clicks on to the usable object.
    /// </summary>
    static void Inspectable(GameObject go, Vector3 size, CameraTarget view, string infoGroup, UsableObjectMain main)
    {
        Collider touch = go.AddComponent<Collider>();
        touch.center = new Vector3(0f, size.y * 0.5f, 0f);
        touch.size = size;
        OTS_SetGUIGroupAndCameraTarget ots = go.AddComponent<OTS_SetGUIGroupAndCameraTarget>();
        ots.m_Target = view;
        ots.m_GroupName = infoGroup;
        go.AddComponent<UsableObjectInfo>().m_UsableObjectMain = main;
    }

    /// <summary>The group shown on inspecting a usable object: its title and description, UseButton and BackButton.</summary>
    static void InfoGroup(MainScene scene, string name)
    {
        Transform root = SceneBuilder.Root(scene.AddGroup(name));
        InfoLabel(root, "TitleLabel", InspectableObjectManager.eGameInfoDataType.Title, 250f);
        InfoLabel(root, "DescriptionLabel", InspectableObjectManager.eGameInfoDataType.Description, 180f);
        scene.Button(root, "UseButton", 150f, -250f);
        scene.Button(root, "BackButton", -150f, -250f);
    }

    static void InfoLabel(Transform parent, string name, InspectableObjectManager.eGameInfoDataType type, float y)
    {
        SceneBuilder.WithInfo(SceneBuilder.Label(parent, name, null, InspectableObjectManager.GetDefaultReplacementTagForType(type), 0f, y), type);
    }

    /// <summary>A checkbox tab: clicking it sends OnActivate to its own object; the first of a row starts checked.</summary>
    static GameObject Tab(Transform parent, string name, float x, float y)
    {
        GameObject tab = SceneBuilder.Button(parent, name, null, null, x, y);
        tab.AddComponent<UICheckbox>().startsChecked = parent.childCount == 1;
        return tab;
    }

    static void CategoryTabs(Transform parent, bool inShop)
    {
        float x = -400f;
        foreach (ShopMain.ECategories category in s_Categories)
        {
            SetCategoryStateOnActive set = Tab(parent, category + "Tab", x, 0f).AddComponent<SetCategoryStateOnActive>();
            set.InShop = inShop;
            set.InCloset = !inShop;
            set.State = category;
            x += 200f;
        }
    }

    /// <summary>A scrolling list: a draggable panel holding a grid (the items go into the grid).</summary>
    static UIGrid List(Transform parent, string panelName, string gridName, float y, out UIDraggablePanel panel)
    {
        GameObject panelObj = SceneBuilder.Widget(parent, panelName, 0f, y);
        panelObj.AddComponent<UIPanel>();
        panel = panelObj.AddComponent<UIDraggablePanel>();
        UIGrid grid = SceneBuilder.Widget(panelObj.transform, gridName).AddComponent<UIGrid>();
        grid.cellWidth = 180f;
        grid.cellHeight = 180f;
        return grid;
    }

    /// <summary>A label showing a badge ("New") where the art has one.</summary>
    static GameObject Badge(Transform parent, float x, float y)
    {
        return SceneBuilder.Label(parent, "NewItemNotification", "NewItemBadge", null, x, y).gameObject;
    }

    // ---- Shop ----

    static DragPanelContentManager BuildShop(MainScene scene, TextAsset content)
    {
        // At the back wall, on the left of the room (the right of the screen); tall enough to show over the chores and games in front.
        CameraTarget view = scene.AddCameraTarget("CT_Shop", new Vector3(-10f, 7f, 0f), new Vector3(-10f, 3f, -14f));
        GameObject counter = SceneBuilder.Obj("ShopCounter", scene.World, new Vector3(-10f, 0f, -14f));
        // The room's icon over the shop, and the one telling of new items.
        GameObject icon = SceneBuilder.Obj("ShopIcon", counter.transform, new Vector3(0f, 8f, 0f));
        GameObject newIcon = SceneBuilder.Obj("ShopNewItemIcon", counter.transform, new Vector3(0f, 8f, 0f));

        ShopMain shop = counter.AddComponent<ShopMain>();
        shop.m_Music = SceneBuilder.Sound("ShopMusic", 60f);
        shop.m_UsableGUI = ShopGroup;
        shop.m_ReturnCameraTarget = scene.RoomTarget;
        shop.m_WorldIcon = icon;
        shop.m_WorldNotificationIcon = newIcon;
        counter.AddComponent<PSNHelper>();
        counter.AddComponent<ShopPopupController>();
        Inspectable(counter, new Vector3(4f, 6f, 3f), view, ShopInfoGroup, shop);
        InfoGroup(scene, ShopInfoGroup);

        GUIController.C_GUIGroup group = scene.AddGroup(ShopGroup);
        Transform root = SceneBuilder.Root(group);
        SceneBuilder.WithUserData(SceneBuilder.Label(root, "CreditLabel", null, "<credit>", 400f, 340f), UserDataDistributor.eUserDataType.InGameCredit);
        scene.Button(root, "QuitButton", 400f, -340f);
        SceneBuilder.Dialogue(root);

        // The panel ShopMain finds its tab badges in ("PanelShop/Anchor - Center/Functions/...").
        GameObject panelShop = SceneBuilder.Widget(scene.GuiRoot.transform, "PanelShop");
        group.m_GUIObjects.Add(panelShop);
        Transform center = SceneBuilder.Widget(panelShop.transform, "Anchor - Center").transform;

        Transform functions = SceneBuilder.Widget(center, "Functions", 0f, 280f).transform;
        FunctionTab(functions, "ShoppingTab", ShopMain.EFunctions.Shopping, -150f);
        FunctionTab(functions, "GiftingTab", ShopMain.EFunctions.Gifting, 150f);
        FunctionHeader(center, "ShoppingHeader", ShopMain.EFunctions.Shopping);
        FunctionHeader(center, "GiftingHeader", ShopMain.EFunctions.Gifting);
        CategoryTabs(SceneBuilder.Widget(center, "Categories", 0f, 150f).transform, true);

        UIDraggablePanel panel;
        UIGrid grid = List(center, "ItemsPanel", "ItemsGrid", -50f, out panel);
        grid.gameObject.AddComponent<RepositionGridOnShopStateChange>();

        DragPanelContentManager manager = counter.AddComponent<DragPanelContentManager>();
        manager.m_Grid = grid;
        manager.m_DragPannel = panel;
        manager.ItemPrefab = ShopItemPrefab(scene);
        manager.m_ContentJSONFile = content;

        BuildPopups(scene, SceneBuilder.Widget(center, "Popups").transform);
        return manager;
    }

    static void FunctionTab(Transform parent, string name, ShopMain.EFunctions function, float x)
    {
        GameObject tab = Tab(parent, name, x, 0f);
        tab.AddComponent<SetFunctionStateOnActive>().State = function;
        Badge(tab.transform, 80f, 30f);
    }

    /// <summary>A heading shown while its function is chosen (any category).</summary>
    static void FunctionHeader(Transform parent, string name, ShopMain.EFunctions function)
    {
        ActivateOnShopState show = SceneBuilder.Label(parent, name, "Shop" + name, null, 0f, 220f).gameObject.AddComponent<ActivateOnShopState>();
        show.m_FunctionState = function;
        show.m_CategoryState = ShopMain.ECategories.Any;
    }

    /// <summary>
    /// One entry of the shop's list (the manager picks ShopItem by the "Shop" in its name): its click goes to the
    /// managers as a button's does; the children ShopItem looks up by name.
    /// </summary>
    static GameObject ShopItemPrefab(MainScene scene)
    {
        GameObject item = ListEntryPrefab(scene, "ShopItem", new Vector3(160f, 160f, 1f));
        item.AddComponent<ShopItem>();
        SceneBuilder.Label(item.transform, "LockedLabel", null, string.Empty);
        SceneBuilder.Widget(item.transform, "Thumbnail").AddComponent<UISprite>();
        Transform priceTag = SceneBuilder.Widget(item.transform, "PriceTag", 0f, -60f).transform;
        SceneBuilder.Label(priceTag, "PriceLabel", null, string.Empty);
        SceneBuilder.Label(priceTag, "BoughtLabel", "ShopItemBought");
        Badge(item.transform, 60f, 60f);
        return item;
    }

    // ---- Shop popups ----

    static void BuildPopups(MainScene scene, Transform popups)
    {
        // The backdrop shown with any popup.
        GameObject shared = SceneBuilder.Widget(popups, "Popup_Shared");
        shared.AddComponent<UISprite>().spriteName = "PopupBackground";
        shared.AddComponent<SP_Shared>();

        Transform p = Popup<SP_Shopping_EnsurePurchase>(popups, "Popup_EnsurePurchase", "PopupEnsurePurchase");
        SP_Shopping_EnsurePurchase ensure = p.GetComponent<SP_Shopping_EnsurePurchase>();
        ensure.m_SuccessAudioClip = SceneBuilder.Sound("PurchaseSuccess");
        ensure.m_FailAudioClip = SceneBuilder.Sound("PurchaseFail");
        Transform priceTag = PopupItem(p).parent.Find("PriceTag");
        SceneBuilder.Label(priceTag, "PriceLabel", null, string.Empty);
        scene.Button(p, "ConfirmButton", 150f, -150f);
        scene.Button(p, "DeclineButton", -150f, -150f);

        p = Popup<SP_Shopping_PurchaseFail>(popups, "Popup_PurchaseFail", "PopupPurchaseFail");
        PopupItem(p);
        scene.Button(p, "Popup_BackButton", 0f, -150f);

        p = Popup<SP_Shopping_PurchaseSuccess>(popups, "Popup_PurchaseSuccess", "PopupPurchaseSuccess");
        PopupItem(p);
        GameObject giftable = SceneBuilder.Label(p, "GiftableLabel", "PopupPurchaseGiftable", null, 0f, -80f).gameObject;
        p.GetComponent<SP_Shopping_PurchaseSuccess>().m_GiftableUI = new[] { giftable };
        scene.Button(p, "Popup_BackButton", 0f, -150f);

        p = Popup<SP_Gifting_EnsureSignIn>(popups, "Popup_EnsureSignIn", "PopupEnsureSignIn");
        PopupItem(p);
        scene.Button(p, "ConfirmButton", 150f, -150f);
        scene.Button(p, "DeclineButton", -150f, -150f);
        SceneBuilder.Label(p, "LoadingSpinner", "PopupWaiting", null, 0f, -150f);

        p = Popup<SP_Gifting_SignInFail>(popups, "Popup_SignInFail", "PopupSignInFail");
        scene.Button(p, "Popup_BackButton", 0f, -150f);

        p = Popup<SP_Gifting_ChooseFriend>(popups, "Popup_ChooseFriend", "PopupChooseFriend");
        UIDraggablePanel friendsPanel;
        List(SceneBuilder.Widget(p, "FriendsList").transform, "FriendsDragPanel", "FriendsUIGrid", 0f, out friendsPanel);
        p.GetComponent<SP_Gifting_ChooseFriend>().m_FriendPrefab = FriendPrefab(scene);
        scene.Button(p, "UserIDButton", 200f, -200f);
        scene.Button(p, "RelogButton", 0f, -200f);
        scene.Button(p, "Popup_BackButton", -200f, -200f);

        p = Popup<SP_Gifting_EnsureGift>(popups, "Popup_EnsureGift", null);
        SceneBuilder.Label(p, "GiftItemToLabel", "PopupEnsureGift", null, 0f, 120f);
        PopupItem(p);
        scene.Button(p, "ConfirmButton", 150f, -150f);
        scene.Button(p, "DeclineButton", -150f, -150f);
        SceneBuilder.Label(p, "LoadingSpinner", "PopupWaiting", null, 0f, -150f);

        p = Popup<SP_Gifting_GiftFail>(popups, "Popup_GiftFail", "PopupGiftFail");
        scene.Button(p, "Popup_BackButton", 0f, -150f);

        p = Popup<SP_Gifting_GiftSuccess>(popups, "Popup_GiftSuccess", null);
        SceneBuilder.Label(p, "GiftItemToLabel", "PopupGiftSuccess", null, 0f, 120f);
        PopupItem(p);
        scene.Button(p, "Popup_BackButton", 0f, -150f);
    }

    /// <summary>A popup (it registers itself with the controller on its first Start) with its message.</summary>
    static Transform Popup<T>(Transform parent, string name, string messageKey) where T : ShopPopup
    {
        GameObject popup = SceneBuilder.Widget(parent, name);
        popup.AddComponent<T>();
        if (messageKey != null)
        {
            SceneBuilder.Label(popup.transform, "MessageLabel", messageKey, null, 0f, 120f);
        }
        return popup.transform;
    }

    /// <summary>The popup's picture of the item ("Item/Thumbnail", with an empty "Item/PriceTag"); gives the thumbnail.</summary>
    static Transform PopupItem(Transform popup)
    {
        Transform item = SceneBuilder.Widget(popup, "Item", 0f, 20f).transform;
        SceneBuilder.Widget(item, "PriceTag", 0f, -50f);
        return SceneBuilder.Widget(item, "Thumbnail").AddComponent<UISprite>().transform;
    }

    /// <summary>An entry of a draggable list whose click goes to the managers, as a button's does.</summary>
    static GameObject ListEntryPrefab(MainScene scene, string name, Vector3 size)
    {
        GameObject entry = SceneBuilder.Prefab(name);
        entry.layer = SceneBuilder.GuiLayer;
        entry.AddComponent<Collider>().size = size;
        UIButtonMessage message = entry.AddComponent<UIButtonMessage>();
        message.target = scene.Camera.gameObject;
        message.functionName = "OnClick";
        entry.AddComponent<UIDragPanelContents>();
        return entry;
    }

    /// <summary>One friend of the list (FriendInfo names it and fills its FriendIDLabel); its click goes to the managers.</summary>
    static GameObject FriendPrefab(MainScene scene)
    {
        GameObject friend = ListEntryPrefab(scene, "FriendItem", new Vector3(300f, 50f, 1f));
        friend.AddComponent<FriendInfo>();
        SceneBuilder.Label(friend.transform, "FriendIDLabel", null, string.Empty);
        return friend;
    }

    // ---- Closet ----

    static void BuildCloset(MainScene scene, DragPanelContentManager shopContent)
    {
        // At the back wall, on the right of the room (the left of the screen), with the dressing spot in front of it.
        CameraTarget view = scene.AddCameraTarget("CT_Wardrobe", new Vector3(10f, 7f, 0f), new Vector3(10f, 3.5f, -14f));
        Vector3 dogSpot = new Vector3(10f, 0f, -8f);
        CameraTarget dressup = scene.AddCameraTarget("CT_Dressup", dogSpot + new Vector3(0f, 5f, 16f), dogSpot + new Vector3(0f, 3f, 0f));
        SceneBuilder.Marker(dressup, "M_Dressup", dogSpot, 0f);

        // The dressing spot, where the dog stands: its volume takes the items dropped on the dog.
        GameObject spot = SceneBuilder.Obj("Closet", scene.World, dogSpot);
        Collider volume = spot.AddComponent<Collider>();
        volume.center = new Vector3(0f, 4f, 0f);
        volume.size = new Vector3(8f, 8f, 14f);
        ClosetMain closet = spot.AddComponent<ClosetMain>();
        closet.m_ActivationVolume = volume;
        closet.m_Music = SceneBuilder.Sound("DressupMusic", 60f);
        closet.m_UsableGUI = DressupGroup;
        closet.m_UsableCameraTarget = dressup;
        closet.m_ReturnCameraTarget = scene.RoomTarget;

        GameObject wardrobe = SceneBuilder.Obj("Wardrobe", scene.World, new Vector3(10f, 0f, -14f));
        Inspectable(wardrobe, new Vector3(4f, 7f, 2f), view, DressupInfoGroup, closet);
        InfoGroup(scene, DressupInfoGroup);

        Transform root = SceneBuilder.Root(scene.AddGroup(DressupGroup));
        CategoryTabs(SceneBuilder.Widget(root, "Categories", 0f, 280f).transform, false);
        UIDraggablePanel panel;
        UIGrid grid = List(root, "ClosetPanel", "ClosetGrid", 100f, out panel);
        scene.Button(root, "ClearButton", -400f, -340f);
        scene.Button(root, "ResetButton", -150f, -340f);
        scene.Button(root, "QuitButton", 400f, -340f);
        SceneBuilder.Dialogue(root);

        DragPanelContentManager manager = spot.AddComponent<DragPanelContentManager>();
        manager.m_Grid = grid;
        manager.m_DragPannel = panel;
        manager.ItemPrefab = ClosetItemPrefab();
        manager.m_ContentBasedOn = shopContent;
    }

    /// <summary>One entry of the closet's list (ClosetItem by the "Closet" in its name), dragged onto the dog.</summary>
    static GameObject ClosetItemPrefab()
    {
        GameObject item = SceneBuilder.Prefab("ClosetItem");
        item.layer = SceneBuilder.GuiLayer;
        item.AddComponent<Collider>().size = new Vector3(160f, 160f, 1f);
        item.AddComponent<UIDragPanelContents>();
        item.AddComponent<DragDropItem>();
        item.AddComponent<ClosetItem>();
        SceneBuilder.Label(item.transform, "LockedLabel", "ClosetItemNotOwned");
        SceneBuilder.Widget(item.transform, "Thumbnail").AddComponent<UISprite>();
        SceneBuilder.Widget(item.transform, "Outline").AddComponent<UISprite>().spriteName = "Outline";
        GameObject worn = SceneBuilder.Widget(item.transform, "EquipedOutline");
        worn.AddComponent<UISprite>().spriteName = "EquipedOutline";
        SceneBuilder.Label(worn.transform, "WornLabel", "ClosetItemWorn", null, 0f, -60f);
        return item;
    }

    /// <summary>
    /// The outfit prefabs DogDefinition loads by item ("UID_Default", for any breed): the full mesh as the first
    /// child, the low-res one ("UID_LOD") as the second, skinned meshes named as the child.
    /// </summary>
    static void RegisterOutfits(TextAsset content)
    {
        foreach (JSONNode item in JSON.Parse(content.text)["Items"].AsArray)
        {
            string uid = item["UID"].Value;
            GameObject outfit = SceneBuilder.Prefab(uid + "_Default");
            foreach (string name in new[] { uid, uid + "_LOD" })
            {
                SkinnedMeshRenderer mesh = SceneBuilder.Obj(name, outfit.transform).AddComponent<SkinnedMeshRenderer>();
                mesh.sharedMesh = new Mesh { name = name };
                mesh.sharedMaterial = new Material(new Shader("Outfit")) { name = name };
            }
            Resources.Register(uid + "_Default", outfit);
        }
    }

    // ---- Kiosk ----

    static void BuildKiosk(MainScene scene)
    {
        // In the front, on the right of the room (the left of the screen).
        CameraTarget view = scene.AddCameraTarget("CT_Kiosk", new Vector3(5f, 5f, 20f), new Vector3(5f, 2f, 8f));
        GameObject stand = SceneBuilder.Obj("Kiosk", scene.World, new Vector3(5f, 0f, 8f));
        VitaMain kiosk = stand.AddComponent<VitaMain>();
        kiosk.m_Music = SceneBuilder.Sound("KioskMusic", 60f);
        kiosk.m_UsableGUI = KioskGroup;
        kiosk.m_ReturnCameraTarget = scene.RoomTarget;
        Inspectable(stand, new Vector3(2f, 4f, 2f), view, KioskInfoGroup, kiosk);
        InfoGroup(scene, KioskInfoGroup);

        Transform root = SceneBuilder.Root(scene.AddGroup(KioskGroup));
        SceneBuilder.Label(root, "KioskLabel", "KioskHeading", null, 0f, 250f);
        scene.Button(root, "WebButton", 0f, 100f);
        scene.Button(root, "Trailer1Button", -200f, -50f);
        scene.Button(root, "Trailer2Button", 200f, -50f);
        SceneBuilder.Button(root, "WebLinkButton", null, null, 0f, -200f).AddComponent<BS_WebLink>().URLKey = "KioskWebLinkURL";
        scene.Button(root, "QuitButton", 400f, -340f);
    }
}

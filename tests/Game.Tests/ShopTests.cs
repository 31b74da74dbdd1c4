/*
 * Exercises the shop counter, the wardrobe and the kiosk through GameHost commands, checking
 * screen text, credit, PlayerPrefs keys and the meshes worn by the main client. Items are named by
 * their on-screen labels, with Owned or NotOwned in front for the wardrobe's entries. This class's
 * ToTheRoom saves a starting credit before the shared room setup runs, Screen sends a list of
 * commands and returns the screen that follows, and Worn reads the mesh in one outfit slot. The
 * kiosk test captures console output to see the links and movies it opens.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Labels as listed on screen: Red Hat's price label reads 50, and Rain Jacket's locked label
    /// names level 2, matching the two number groups.
    /// </summary>
    const string RedHat = "Item [0000 000050 Red Hat]", TopHat = "Item [0000 000400 Top Hat]";
    const string RainJacket = "Item [0002 000120 Rain Jacket]", BlueCollar = "Item [0000 000040 Blue Collar]";
    /// <summary>
    /// Prefixes on the wardrobe's item names; dropping a NotOwned item is refused.
    /// </summary>
    const string Owned = "(0)", NotOwned = "(1)";

    /// <summary>The game started with the credit saved, the client welcomed, the room showing.</summary>
    static void ToTheRoom(int credit = 0)
    {
        // Saved before the game starts so it is the credit loaded; ToTheRoom(100) begins with 100
        // credits.
        PlayerPrefs.SetInt("InGameCredit", credit);
        ToTheRoom(1.2f);
    }

    static string Screen(params string[] commands)
    {
        // Each command's reply is ignored; only the final screen dump is returned.
        foreach (string c in commands) GameHost.Do(c);
        return GameHost.Do("screen");
    }

    /// <summary>The mesh in one of the main client's outfit slots (Glasses, Collar, Hat, Jacket): the model's own (named as the slot) until an outfit is put on, null once taken off.</summary>
    static string Worn(string slot)
    {
        // First throws if the client has no renderer of that name; a renderer with no mesh gives
        // null.
        SkinnedMeshRenderer r = ClientManager.MainClient.GetComponentsInChildren<SkinnedMeshRenderer>().First(m => m.name == slot);
        return r.sharedMesh == null ? null : r.sharedMesh.name;
    }

    [Fact]
    public void AnItemBoughtInTheShopCostsItsPriceIsSavedAndItsBadgeGoes()
    {
        ToTheRoom(100);
        Use("ShopCounter");
        // It opens on Shopping and its first tab, the hats: both seen, no new item is left to buy.
        string opened = GameHost.Do("screen");
        Assert.Contains("ShoppingHeader: Shopping", opened);
        Assert.DoesNotContain("GiftingHeader", opened);
        Assert.Contains(RedHat + "/PriceTag/PriceLabel: 50", opened);
        Assert.DoesNotContain("ShoppingTab/NewItemNotification", opened);

        // Clicking the item opens a confirm popup repeating its price.
        Assert.Contains("Popup_EnsurePurchase/Item/PriceTag/PriceLabel: 50", Screen("click " + RedHat));
        string bought = Screen("click ConfirmButton");
        Assert.Contains("Popup_PurchaseSuccess/MessageLabel: Bought!", bought);
        // 100 credits less the price of 50 leaves 50.
        Assert.Equal(50, GameCredit.Instance.InGameCredit);
        Assert.Contains(RedHat + "/PriceTag/BoughtLabel: Bought", bought);
        // The purchase is saved as HatRedPurchased = 1.
        Assert.Equal(1, PlayerPrefs.GetInt("HatRedPurchased"));

        GameHost.Do("click Popup_BackButton");
        Assert.Contains("group Roaming", Screen("click QuitButton"));
    }

    [Fact]
    public void AnOwnedItemIsGiftedToAFriendChosenFromThePSNFriendList()
    {
        ToTheRoom();
        Use("ShopCounter");
        // Gifting an owned collar while signed out first asks for a PSN sign-in.
        string asked = Screen("click GiftingTab", "click CollarsTab", "click " + BlueCollar);
        Assert.Contains("Popup_EnsureSignIn/MessageLabel: Sign in to PSN", asked);

        // Signs in as me with friends bob and ann, which the friend list and the sent gift's ids
        // then show.
        GameHost.Do("psn signin me bob ann");
        // Confirming the sign-in and waiting 0.2 s brings up the friend list.
        string friends = Screen("click ConfirmButton", "wait 0.2");
        Assert.Contains("FriendItem: bob/FriendIDLabel: bob", friends);
        Assert.Contains("FriendItem: ann/FriendIDLabel: ann", friends);

        Assert.Contains("GiftItemToLabel: Send this gift to bob?", Screen("click FriendItem: bob"));
        Assert.Contains("Popup_GiftSuccess/GiftItemToLabel: Your gift is on its way to bob!", Screen("click ConfirmButton", "wait 0.2"));
        // Exactly one gift is recorded, carrying the collar's UID, the signed-in id and the chosen
        // friend.
        PSNHelper.SentGift gift = Assert.Single(PSNHelper.SentGifts);
        Assert.Equal(("CollarBlue", "me", "bob"), (gift.ItemUID, gift.FromId, gift.ToId));

        // The next gift names its own friend.
        GameHost.Do("click Popup_BackButton");
        // The same confirm-and-wait steps lead to the friend list again, and choosing ann names
        // her, not the earlier bob.
        Screen("click GlassesTab", "click Item [0000 000060 Round Glasses]", "click ConfirmButton", "wait 0.2");
        Assert.Contains("GiftItemToLabel: Send this gift to ann?", Screen("click FriendItem: ann"));
        Assert.Contains("GiftItemToLabel: Your gift is on its way to ann!", Screen("click ConfirmButton", "wait 0.2"));
    }

    [Fact]
    public void PurchasesAndGiftsAreRefusedWithoutCreditLevelOrSignIn()
    {
        ToTheRoom(100);
        Use("ShopCounter");
        GameHost.Do("click ShoppingTab");
        GameHost.Do("click HatsTab");
        // Top Hat costs 400 against 100 credits: the purchase fails, the credit stays 100 and
        // nothing is saved.
        string refused = Screen("click " + TopHat, "click ConfirmButton", "wait 2");
        Assert.Contains("Popup_PurchaseFail/MessageLabel: You can't buy this item.", refused);
        Assert.Contains("Shop/CreditLabel: 100", refused);
        Assert.Equal(0, PlayerPrefs.GetInt("HatTopPurchased"));
        GameHost.Do("click Popup_BackButton");

        // Locked until level 2: it shows so, and takes no touch.
        string jackets = Screen("click JacketsTab");
        Assert.Contains(RainJacket + "/LockedLabel: Unlocks at level 2", jackets);
        // Clicking the locked jacket is answered that it takes no touches: no popup opens and no
        // credit is spent.
        Assert.Contains("takes no touches", GameHost.Do("click " + RainJacket));
        Assert.DoesNotContain("Popup_", GameHost.Do("screen"));
        Assert.Equal(100, GameCredit.Instance.InGameCredit);

        // Signed out of PSN: the sign-in fails.
        GameHost.Do("click GiftingTab");
        GameHost.Do("click CollarsTab");
        // No psn signin command was given, so confirming the sign-in fails and no gift is sent.
        string failed = Screen("click " + BlueCollar, "click ConfirmButton", "wait 0.2");
        Assert.Contains("Popup_SignInFail/MessageLabel: Could not sign in to PSN.", failed);
        Assert.Empty(PSNHelper.SentGifts);
    }

    [Fact]
    public void OnTheNextStartTheShopListsOnlyTheOpenTabsItems()
    {
        ToTheRoom();
        Restart();
        BackToTheRoom();
        // After the restart the shop opens on its first tab, the hats; Use returns the screen it
        // shows.
        string hats = Use("ShopCounter");
        Assert.Contains(RedHat, hats);
        // Items of tabs not open, such as the collars, are not listed.
        Assert.DoesNotContain(BlueCollar, hats);
    }

    [Fact]
    public void AnOutfitDroppedOnTheDogIsWornSavedAndWornAgainAfterARestart()
    {
        ToTheRoom();
        Use("Wardrobe");
        GameHost.Do("wait 1.2");
        GameHost.Do("click CollarsTab");
        // Dropping an owned item on the Closet puts it on the dog.
        Assert.StartsWith("dropped", GameHost.Do("drop " + Owned + BlueCollar + " Closet"));
        Assert.Contains(BlueCollar + "/EquipedOutline/WornLabel: Worn", GameHost.Do("screen"));
        Assert.Equal("CollarBlue", Worn("Collar"));
        // The worn collar is saved under ClientEquiped_Collars, which brings it back after the
        // restart.
        Assert.Equal("CollarBlue", PlayerPrefs.GetString("ClientEquiped_Collars"));

        Restart();
        ToTheRoom();
        Assert.Equal("CollarBlue", Worn("Collar"));
    }

    [Fact]
    public void ACostumeClearsTheOtherSlotsClearAndResetTakeOutfitsOffAndWhatIsNotOwnedCannotBeWorn()
    {
        ToTheRoom();
        Use("Wardrobe");
        GameHost.Do("wait 1.2");
        // It opens on the hats.
        Assert.Contains("takes no touches", GameHost.Do("drop " + NotOwned + RedHat + " Closet"));
        Assert.Equal("Hat", Worn("Hat"));
        Assert.False(PlayerPrefs.HasKey("ClientEquiped_Hats"));

        GameHost.Do("click CollarsTab");
        GameHost.Do("drop " + Owned + BlueCollar + " Closet");
        GameHost.Do("click GlassesTab");
        GameHost.Do("drop " + Owned + "Item [0000 000060 Round Glasses] Closet");
        Assert.Equal(("CollarBlue", "GlassesRound"), (Worn("Collar"), Worn("Glasses")));
        GameHost.Do("click ClearButton");
        // Clear, with the Glasses tab open, takes off the glasses and leaves the collar on.
        Assert.Equal(("CollarBlue", (string)null), (Worn("Collar"), Worn("Glasses")));

        GameHost.Do("click CostumesTab");
        GameHost.Do("drop " + Owned + "Item [0000 000150 Bee Costume] Closet");
        // The costume empties the collar slot and fills the Jacket slot with its mesh.
        Assert.Equal(((string)null, "CostumeBee"), (Worn("Collar"), Worn("Jacket")));
        // The emptied slot is saved as the string "null", not deleted.
        Assert.Equal(("null", "CostumeBee"), (PlayerPrefs.GetString("ClientEquiped_Collars"), PlayerPrefs.GetString("ClientEquiped_Costumes")));

        GameHost.Do("click ResetButton");
        Assert.Null(Worn("Jacket"));
        // Reset takes the costume off and deletes its saved key.
        Assert.False(PlayerPrefs.HasKey("ClientEquiped_Costumes"));
    }

    /// <summary>
    /// A husky under a hat wears the ear-fix head (on a weak device, the ear-fix low-res dog, its whole), and the
    /// meshes it came with again once the hat is cleared.
    /// </summary>
    [Theory]
    [InlineData("", "Head", "HeadMesh_EarFix EarsMesh_EarFix", "HeadMesh EarsMesh")]
    [InlineData("systemMemorySize=512", "Whole", "Body_EarFix", "Body")]
    public void AHuskyUnderAHatWearsTheEarFixHeadUntilTheHatIsCleared(string device, string node, string fixedMeshes, string ownMeshes)
    {
        // Set before the room is built: empty for the normal device, systemMemorySize=512 for the
        // weak one that uses the low-res dog.
        Environment.SetEnvironmentVariable("GAME_DEVICE", device);
        // The Red Hat counts as owned, so it can be worn without buying.
        PlayerPrefs.SetInt("HatRedPurchased", 1);
        // Draws whose first client is a husky.
        UnityEngine.Random.seed = 13;
        ToTheRoom();
        Assert.Equal(ClientGenerator.EClientType.Husky, ClientManager.MainClient.Definition.m_Type);
        // Mesh names under the given node, in renderer order, joined by spaces to compare with the
        // expected lists.
        Func<string> meshes = () => string.Join(" ", ClientManager.MainClient.GetComponentsInChildren<SkinnedMeshRenderer>()
            .Where(r => r.transform.parent.name == node).Select(r => r.sharedMesh.name));
        Assert.Equal(ownMeshes, meshes());

        Use("Wardrobe");
        GameHost.Do("click HatsTab");
        Assert.StartsWith("dropped", GameHost.Do("drop " + Owned + RedHat + " Closet"));
        // Under the hat the ear-fix meshes replace the model's own.
        Assert.Equal(fixedMeshes, meshes());
        GameHost.Do("click ClearButton");
        // Clearing the hat restores the meshes the husky came with.
        Assert.Equal(ownMeshes, meshes());
    }

    [Fact]
    public void TheKioskOpensItsPageAndPlaysATrailerThenQuitsBack()
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        // OpenURL and PlayFullScreenMovie print to the console, so it is captured to check them.
        Console.SetOut(printed);
        try
        {
            ToTheRoom();
            Use("Kiosk");
            GameHost.Do("click WebButton");
            GameHost.Do("click WebLinkButton");
            Assert.Contains("group Roaming", Screen("click Trailer1Button", "wait 1.2"));
        }
        finally
        {
            // Restored in finally so a failing step does not leave later output redirected.
            Console.SetOut(console);
        }
        string[] lines = printed.ToString().Split('\n');
        // Exactly two URLs are opened, one of them the news page.
        Assert.Equal(2, lines.Count(l => l.StartsWith("OpenURL: http")));
        Assert.Contains(lines, l => l.TrimEnd() == "OpenURL: https://example.com/news");
        Assert.Contains(lines, l => l.StartsWith("PlayFullScreenMovie: ") && l.TrimEnd().EndsWith("Trailer02.mp4"));
    }
}

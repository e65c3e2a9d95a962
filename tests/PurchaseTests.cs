/*
 * Exercises the in-app purchase flow against a scripted store client that can be set to pay,
 * refuse payment or fail to connect. Each test starts from an empty store and empty settings, then
 * reads results from saved settings, the store's inventory, the current UI screen and the captured
 * console log. Purchases are requested through the PurchaseController singleton, and each request
 * is followed by an engine run, because grants only land after the store answers on later frames.
 */
using UnityEngine;
using Xunit;

public class PurchaseTests : SceneTest
{
    PurchaseController Purchases { get { return PurchaseController.Instance; } }

    // Owned at the store before the app starts.
    void Own(string sku)
    {
        Store.Pays = true;
        Store.Purchase(sku);
        Engine.Frame();
    }

    [Fact]
    public void StartUpRegistersProductsAndKeepsPrices()
    {
        string[] keys = { "SPECIALPRICE", "SNAILSPRICE", "SHIELDSPRICE", "SNAILSPRICEBIG", "SHIELDSPRICEBIG" };
        string[] skus = { "special_offer", "snails_10", "shields_10", "snails_45", "shields_45" };
        // Gives product i the price i + 0.5, so product 0 costs 0.5 EUR and is expected back as
        // "0.50 EUR".
        for (int i = 0; i < skus.Length; i++) Store.SetPrice(skus[i], i + 0.5f, "EUR");
        Start();
        // The count is higher than the five priced products, so startup registers products that
        // have no price set here.
        Assert.Equal(8, Store.Inventory.Products.Count);
        // Each price string is saved under the key at the same index, for example SNAILSPRICE
        // holding "1.50 EUR".
        for (int i = 0; i < keys.Length; i++) Assert.Equal(i + ".50 EUR", PlayerPrefs.GetString(keys[i]));
    }

    [Fact]
    public void PacksGiveTheirBonuses()
    {
        Start();
        Store.Pays = true;
        Purchases.BuySnails();
        Purchases.BuyShields();
        Purchases.BuySnailsBIG();
        Purchases.BuyShieldsBIG();
        Engine.Run(0.3f);
        // The two snail packs add 10 and 45, which gives 55. The shield packs give the same total.
        Assert.Equal(55, PlayerPrefs.GetInt("Snails"));
        Assert.Equal(55, PlayerPrefs.GetInt("Shields"));
        // Consumable packs are consumed after they are granted, so no purchase remains owned.
        Assert.Empty(Store.Inventory.Purchases);
    }

    [Fact]
    public void SkinUnlocksReportsAchievementAndShowsScreen()
    {
        Store.SetPrice("skin_racer", 1.99f, "USD");
        Start();
        Store.Pays = true;
        Player racer = GameController.Instance.skinsController.playerPrefabs[1];
        Purchases.BuyItem(racer.PurchaseIds, racer.name);
        Engine.Run(0.3f);
        Assert.True(PlayerPrefsX.GetBool("SkinUnlocked1"));
        Assert.Equal("LevelComplete", UIController.Instance.Screen);
        // After 0.3 s the screen has already changed but the achievement is still unreported. It
        // is reported only after the further second below.
        Assert.DoesNotContain("Achievement reported", Output.ToString());
        Engine.Run(1f);
        string said = Said();
        Assert.Contains("Achievement reported: achievement_skin_racer 100%", said);
        Assert.Contains("Analytics: buy_skin skin_name=Racer, screen=Menu", said);
        Assert.Contains("Analytics: purchase skin_racer 1.99 USD", said);
        Assert.Contains("Analytics: buy_skin_done skin_name=Racer", said);
    }

    [Fact]
    public void NoAdsAndSpecialOffer()
    {
        Start();
        Store.Pays = true;
        Purchases.BuyNOADS();
        Engine.Run(0.3f);
        Assert.True(AdsController.Instance.DisableInterstitials);
        Assert.False(PlayerPrefsX.GetBool("SpecialOfferBought"));
        Purchases.BuySpecialOffer();
        Engine.Run(0.3f);
        Assert.True(PlayerPrefsX.GetBool("SpecialOfferBought"));
    }

    [Fact]
    public void RestoreUnlocksOwnedSkinsAndGrantsOwnedPacks()
    {
        Own("skin_ninja");
        Own("shields_45");
        Start();
        Assert.True(PlayerPrefsX.GetBool("SkinUnlocked2"));
        // The menu stays up because skins restored at startup do not show the unlock screen.
        Assert.Equal("Menu", UIController.Instance.Screen);
        Assert.Equal(45, PlayerPrefs.GetInt("Shields"));
        // The shield pack was granted and consumed at startup, so the only purchase left is the
        // skin.
        Assert.Single(Store.Inventory.Purchases);
        Purchases.Restore();
        Engine.Run(0.3f);
        // Restoring again does not grant the consumed pack a second time, so the count stays at
        // 45.
        Assert.Equal(45, PlayerPrefs.GetInt("Shields"));
    }

    [Fact]
    public void FailedUnknownEmptyAndAlreadyOwnedPurchases()
    {
        Own("skin_racer");
        Start();
        Store.Pays = false;
        Said();
        Purchases.BuySnails();
        Engine.Run(0.3f);
        // A refused payment shows a dialog with the store's code 6 and grants nothing.
        Assert.Contains("[dialog] Product Purchase Failed | 6 Not paid", Said());
        Assert.Equal(0, PlayerPrefs.GetInt("Snails"));

        Purchases.BuyItem(new SkinPurchaseIDs(), "Empty");
        Engine.Run(0.3f);
        // Empty purchase IDs never reach the store, so no response is logged.
        Assert.DoesNotContain("Responce", Said());

        Player racer = GameController.Instance.skinsController.playerPrefabs[1];
        Purchases.BuyItem(racer.PurchaseIds, racer.name);
        Engine.Run(0.3f);
        // Buying a skin that is already owned answers with code 7, but the unlock screen is still
        // shown.
        Assert.Contains("Purchased Responce: 7", Said());
        Assert.Equal("LevelComplete", UIController.Instance.Screen);

        Store.Pays = true;
        Purchases.BuyItem(new SkinPurchaseIDs { AndroidPurchaseID = "skin_gone" }, "Gone");
        Engine.Run(0.3f);
        // A paid product that matches no skin prefab is only logged.
        Assert.Contains("Purchased skin with pid = skin_gone not found", Said());
    }

    [Fact]
    public void BuyBeforeConnectionGoesThroughOnceConnected()
    {
        Scene.Build();
        Engine.Frame();
        Store.Pays = true;
        Purchases.BuySnails();
        // Before the store connects, the purchase is held back, and it goes through within the
        // half second that follows.
        Assert.Empty(Store.Inventory.Purchases);
        Engine.Run(0.5f);
        Assert.Equal(10, PlayerPrefs.GetInt("Snails"));
    }

    [Theory]
    [InlineData(NetworkReachability.NotReachable, "[dialog] No internet connection | Please connect to the internet and try again. | [OK]")]
    [InlineData(NetworkReachability.ReachableViaCarrierDataNetwork, "[dialog] Store unavailable | The store could not be reached. Please try again later. | [OK]")]
    public void FailedConnectionWithPendingPurchaseShowsLocalizedMessage(NetworkReachability reachability, string dialog)
    {
        Scene.Build();
        Engine.Frame();
        Store.ConnectFails = true;
        // The dialog text depends on reachability: no network gives the connection message, and
        // any other reachability gives the store message.
        Application.internetReachability = reachability;
        Purchases.BuyNOADS();
        Engine.Run(0.3f);
        Assert.Contains(dialog, Output.ToString());
    }

    [Fact]
    public void DevConsumeAllOnlyInDevelopmentMode()
    {
        Own("skin_racer");
        Own("no_ads");
        Start();
        GameController.Instance.DEV_MODE = false;
        Purchases.DevConsumeAll();
        Engine.Run(0.5f);
        // With development mode off nothing is consumed, so both owned items remain.
        Assert.Equal(2, Store.Inventory.Purchases.Count);
        GameController.Instance.DEV_MODE = true;
        Purchases.DevConsumeAll();
        Engine.Run(0.5f);
        Assert.Empty(Store.Inventory.Purchases);
        Assert.Contains("DevConsumeAll DONE", Output.ToString());
    }
}

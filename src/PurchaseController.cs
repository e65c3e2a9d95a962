/*
 * Runs in-app purchases through the Android billing client. It registers skin, no-ads,
 * special-offer and consumable bonus products, connects, stores fetched prices in PlayerPrefs and
 * replays owned purchases. Each Buy method logs analytics and calls BuyAndroid, which buys at once
 * when connected, or else records a pending SKU and reconnects. Completed purchases arrive in
 * OnProductPurchased: consumable SKUs are consumed first and granted in OnProductConsumed, while
 * the rest go straight to UnlockProducts, which maps the SKU to bonuses, the special offer or a
 * skin. Init must run before buying, because it hooks the billing events and starts the
 * connection.
 */
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class PurchaseController : MonoBehaviour
{
    //--SET THESE IN THE INSPECTOR--------------



    public bool DebugMode = false;



    /// <summary>
    /// SKU whose only effect in UnlockProducts is the interstitial switch, since its branch there
    /// returns without granting anything else.
    /// </summary>
    public SkinPurchaseIDs purchaseNOADSids;


    public SkinPurchaseIDs purchaseSpecialOfferids;



    [Space(5)]
    public SkinPurchaseIDs purchaseSnailsids;

    public SkinPurchaseIDs purchaseShieldsids;


    [Space(5)]
    public SkinPurchaseIDs purchaseSnailsBIGids;

    public SkinPurchaseIDs purchaseShieldsBIGids;



    /// <summary>
    /// Amounts passed to BonusesController with source Purchase when the matching pack is granted;
    /// the small packs default to 10 and the big ones to 45.
    /// </summary>
    public int SnailsForPurchase = 10;
    public int ShiedldsForPurchase = 10;
    public int SnailsBIGForPurchase = 45;
    public int ShiedldsBIGForPurchase = 45;






    //---------------------------------------

    private static PurchaseController _instance;
    public static PurchaseController Instance { get { return _instance; } }

    /// <summary>
    /// The constructor stores this object as the shared instance, so Instance returns the most
    /// recently constructed controller.
    /// </summary>
    public PurchaseController()
    {
        _instance = this;
    }



    /// <summary>
    /// Guards Init so the billing handlers are subscribed only once; subscribing twice with +=
    /// would make every purchase callback run twice.
    /// </summary>
    private bool isInited = false;
    /// <summary>
    /// Set by BuyAndroid when the client is not connected, then read and cleared by
    /// OnBillingConnected whether or not setup succeeded.
    /// </summary>
    private bool IsPurchasePending = false;
    private string PendingPurchaseID;

    //--------------------------------------
    // INITIALIZATION
    //--------------------------------------

    void Start()
    {
        // Init is public, so other code may call it earlier; the isInited guard then turns this
        // call into a no-op.
        Init();
    }
    public void Init()
    {
        if(isInited)
        {
            return;
        }
        isInited = true;
        InitAndroid();
    }


    //--------------------------------------
    // PURCHASE
    //--------------------------------------
    public void BuyNOADS()
    {
        BuyItem(purchaseNOADSids, "NOADS");
    }

    public void BuySnails()
    {
        BuyItem(purchaseSnailsids, "Snails");
    }

    public void BuyShields()
    {
        BuyItem(purchaseShieldsids, "Shields");
    }

    public void BuySnailsBIG()
    {
        BuyItem(purchaseSnailsBIGids, "SnailsBig");
    }

    public void BuyShieldsBIG()
    {
        BuyItem(purchaseShieldsBIGids, "ShieldsBig");
    }


    public void BuySpecialOffer()
    {
        BuyItem(purchaseSpecialOfferids, "SPECIAL");

    }

    /// <summary>
    /// Logs BUY_SKIN with the label and UIController's current screen before handing off to
    /// BuyAndroid. The event is logged even when the Android ID is empty and nothing is bought.
    /// </summary>
    public void BuyItem(SkinPurchaseIDs purchaseIDs, string skinName)
    {
        AnalyticsController.LogEvent(AnalyticsEvents.BUY_SKIN, new Dictionary<string, string>
        {
            { AnalyticsParams.SKIN_NAME, skinName },
            { AnalyticsParams.SCREEN, UIController.Instance.Screen },
        }
        );



        BuyAndroid(purchaseIDs);
    }




    //--------------------------------------
    // HANDLERS
    //--------------------------------------

    void UnlockProducts(String productIdentifier, bool restored = false)
    {
        // Matches the SKU in a fixed order: small snails, big snails, small shields, big shields,
        // special offer, no-ads, then the skin prefabs. The first match wins and returns, so if
        // two inspector fields share an ID, the earlier branch gets it.
        Debug.Log("Unlock product " + productIdentifier);

        Player unlockedSkin = null;

        // Runs for every unlock, including consumable packs and restored items, before the SKU is
        // matched.
        AdsController.Instance.DisableInterstitials = true;


        string androidSnailSku = purchaseSnailsids.AndroidPurchaseID;

        if (productIdentifier == androidSnailSku)
        {
            // Example: the small snail pack with default settings adds 10 snails here, after its
            // consume step has already succeeded.
            BonusesController.Instance.AddSnail(SnailsForPurchase, BonusesController.BonusesSource.Purchase);
            return;
        }

        string androidSnailBIGSku = purchaseSnailsBIGids.AndroidPurchaseID;

        if (productIdentifier == androidSnailBIGSku)
        {
            BonusesController.Instance.AddSnail(SnailsBIGForPurchase, BonusesController.BonusesSource.Purchase);
            return;
        }

        string androidShieldSku = purchaseShieldsids.AndroidPurchaseID;

        if (productIdentifier == androidShieldSku)
        {
            BonusesController.Instance.AddShield(ShiedldsForPurchase, BonusesController.BonusesSource.Purchase);
            return;
        }

        string androidShieldBIGSku = purchaseShieldsBIGids.AndroidPurchaseID;

        if (productIdentifier == androidShieldBIGSku)
        {
            BonusesController.Instance.AddShield(ShiedldsBIGForPurchase, BonusesController.BonusesSource.Purchase);
            return;
        }



        string androidSpecialSKU = purchaseSpecialOfferids.AndroidPurchaseID;

        if (productIdentifier == androidSpecialSKU)
        {
            GameSession.Instance.OnSpecialOfferBought();
            return;
        }




        //-----

        string androidNOADS_PID = purchaseNOADSids.AndroidPurchaseID;

        if (productIdentifier == androidNOADS_PID)
        {
            return;
        }


        // Linear scan over the skin prefabs; the first prefab whose AndroidPurchaseID equals the
        // SKU becomes the unlocked skin.
        List<Player> playerPrefabs = GameController.Instance.skinsController.playerPrefabs;
        for (int i = 0; i < playerPrefabs.Count; i++)
        {
            string androidSKU = playerPrefabs[i].PurchaseIds.AndroidPurchaseID;

            if (productIdentifier == androidSKU)
            {
                unlockedSkin = playerPrefabs[i];
                break;
            }
        }


        // Logged even when no prefab matched; in that case the skin name field carries a not-found
        // message that includes the SKU.
        AnalyticsController.LogEvent(
            AnalyticsEvents.BUY_SKIN_DONE,
            new Dictionary<string, string>
        {
            { AnalyticsParams.SKIN_NAME, (unlockedSkin) ? unlockedSkin.name : "Purchased skin with pid = " + productIdentifier + " not found" }
        }
        );


        // Uses Unity's Object-to-bool conversion, which is false for null or a destroyed prefab.
        if (unlockedSkin)
        {
            GameController.Instance.skinsController.UnlockSkin(unlockedSkin.ID);
            // Reports the skin's achievement at 100 percent from a coroutine built by Timer.Start
            // rather than inline.
            StartCoroutine(Timer.Start(1f, false, () =>
            {
                GamecenterController.Instance.ReportAchievement(unlockedSkin.AchievementIds, 100f);


            }));



            // restored is true only when RestoreAndroid replays owned items, so startup restores
            // unlock skins without opening the level-complete screen.
            if (!restored)
            {

                UIController.Instance.ShowLevelCompleteScreenAfterPurchase(unlockedSkin);
            }

        }
        else Debug.LogError("Purchased skin with pid = " + productIdentifier + " not found");
    }



    //--------------------------------------
    // RESTORE
    //--------------------------------------
    public void Restore()
    {
       
            RestoreAndroid();
        
    }







    //--------------------------------------
    // ANDROID
    //--------------------------------------

    void InitAndroid()
    {
        // The three billing events are hooked before the client null check, so they stay
        // subscribed even when the method returns early without registering products.
        isConsumingProduct = false;
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;


        if (AndroidInAppPurchaseManager.Client == null)
        {
            Debug.LogError("PurchaseController: no android client");
            return;
        }

        List<Player> playerPrefabs = GameController.Instance.skinsController.playerPrefabs;
        for (int i = 0; i < playerPrefabs.Count; i++)
        {
            // A skin is registered as a non-consumable product only when its IOSPurchaseID is
            // non-empty; its Android ID and Label become the SKU and title.
            if (playerPrefabs[i].PurchaseIds.IOSPurchaseID != string.Empty)
            {
                AddProductAndroid(playerPrefabs[i].PurchaseIds.AndroidPurchaseID, playerPrefabs[i].Label);
            }
        }

        // The no-ads and special-offer products take the default NON_CONSUMABLE type, and the four
        // bonus packs are CONSUMABLE; this split must match isConsumableSKU, which decides whether
        // a completed purchase is consumed.
        AddProductAndroid(purchaseNOADSids.AndroidPurchaseID, "NO ADS");
        AddProductAndroid(purchaseSpecialOfferids.AndroidPurchaseID, "SPECIAL OFFER");
        AddProductAndroid(purchaseSnailsids.AndroidPurchaseID, "Snails", AN_InAppType.CONSUMABLE);
        AddProductAndroid(purchaseShieldsids.AndroidPurchaseID, "Shields", AN_InAppType.CONSUMABLE);
        AddProductAndroid(purchaseSnailsBIGids.AndroidPurchaseID, "Snails Big", AN_InAppType.CONSUMABLE);
        AddProductAndroid(purchaseShieldsBIGids.AndroidPurchaseID, "Shields Big", AN_InAppType.CONSUMABLE);
       
        // Connect comes after every AddProduct call, so the product list is complete by the time
        // setup finishes.
        AndroidInAppPurchaseManager.Client.Connect();
    }

    /// <summary>
    /// Builds a product template from the SKU, title and type and adds it to the client; the type
    /// defaults to non-consumable.
    /// </summary>
    void AddProductAndroid(string id, string name, AN_InAppType type = AN_InAppType.NON_CONSUMABLE)
    {
        GoogleProductTemplate product = new GoogleProductTemplate();
        product.ProductType = type;
        product.SKU = id;
        product.Title = name;

        AndroidInAppPurchaseManager.Client.AddProduct(product);
    }

    void OnBillingConnected(BillingResult result)
    {
        // Unsubscribes itself, so only the first billing setup result reaches this handler.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;


        if (result.IsSuccess)
        {
            // On success, product details are fetched and any purchase requested while
            // disconnected is started now.
            RetrieveProducts();
            if (IsPurchasePending)
            {
                AndroidInAppPurchaseManager.Client.Purchase(PendingPurchaseID);
            }
        }
        else
        {
            if (IsPurchasePending)
            {
                // The message depends on reachability, showing either the no-internet text or the
                // generic store-init failure; both are localization keys resolved by ShowMessage.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    ShowMessage("msgbox_iap_nointernet_title", "msgbox_iap_nointernet_content");
                }
                else
                {
                    ShowMessage("msgbox_iap_store_init_fail_title", "msgbox_iap_store_init_fail_content");
                }
                Debug.LogError("Store init fail " + result.Message);
            }
        }




        if (DebugMode)
        {
            AndroidMessage.Create("Connection Responce", result.Response.ToString() + " " + result.Message);
        }
        // Cleared on every path, so a pending purchase whose setup failed is dropped rather than
        // retried.
        IsPurchasePending = false;

        Debug.Log("Connection Responce: " + result.Response.ToString() + " " + result.Message);
    }

    void OnRetrieveProductsFinished(BillingResult result)
    {
        // Unsubscribes because RetrieveProducts subscribes again on each call, which keeps one
        // handler per retrieval.
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;



        if (result.IsSuccess)
        {
            UpdateStoreData();
        }
        else if (DebugMode)
        {
            AndroidMessage.Create("OnRetrieve Connection Responce", result.Response.ToString() + " " + result.Message);
        }
    }

    void UpdateStoreData()
    {
        if (DebugMode)
        {
            Debug.Log("UpdateStoreData");
        }

        // Saves the localized price strings of the special offer and the four bonus packs under
        // fixed PlayerPrefs keys; other products are only logged, and only in DebugMode.
        foreach (GoogleProductTemplate productTemplate in AndroidInAppPurchaseManager.Client.Inventory.Products)
        {
            if(productTemplate.ProductType == AN_InAppType.CONSUMABLE)
            {
                Debug.Log(productTemplate.SKU + " is Consumable");
            }


            if (productTemplate.SKU.Equals(purchaseSpecialOfferids.AndroidPurchaseID))
            {
                string priceSPECIAL = productTemplate.LocalizedPrice;


                PlayerPrefs.SetString("SPECIALPRICE", priceSPECIAL);

                Debug.Log("Found droid starter pack product : price: " + priceSPECIAL);

            }
            else if (productTemplate.SKU.Equals(purchaseSnailsids.AndroidPurchaseID))
            {
                PlayerPrefs.SetString("SNAILSPRICE", productTemplate.LocalizedPrice);

                Debug.Log("Loaded product: " + productTemplate.Title + " " + productTemplate.LocalizedPrice);
            }
            else if (productTemplate.SKU.Equals(purchaseShieldsids.AndroidPurchaseID))
            {
                PlayerPrefs.SetString("SHIELDSPRICE", productTemplate.LocalizedPrice);

                Debug.Log("Loaded product: " + productTemplate.Title + " " + productTemplate.LocalizedPrice);
            }



            else if (productTemplate.SKU.Equals(purchaseSnailsBIGids.AndroidPurchaseID))
            {
                PlayerPrefs.SetString("SNAILSPRICEBIG", productTemplate.LocalizedPrice);

                Debug.Log("Loaded product: " + productTemplate.Title + " " + productTemplate.LocalizedPrice);
            }
            else if (productTemplate.SKU.Equals(purchaseShieldsBIGids.AndroidPurchaseID))
            {
                PlayerPrefs.SetString("SHIELDSPRICEBIG", productTemplate.LocalizedPrice);

                Debug.Log("Loaded product: " + productTemplate.Title + " " + productTemplate.LocalizedPrice);
            }
            else if (DebugMode)
            {
                Debug.Log("Loaded product: " + productTemplate.Title + " " + productTemplate.LocalizedPrice);
            }

        }

        // Completes the startup chain Connect, OnBillingConnected, RetrieveProducts,
        // OnRetrieveProductsFinished, UpdateStoreData, then RestoreAndroid, so owned purchases are
        // replayed after prices are stored.
        RestoreAndroid();
    }

    void RetrieveProducts()
    {
        // Skipping while a retrieval is running avoids a second subscription and a second request.
        if (AndroidInAppPurchaseManager.Client.IsProductRetrievingInProcess)
        {
            return;
        }

        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
        AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
    }

    void OnProductPurchased(BillingResult result)
    {



        if (result.IsSuccess)
        {
            // The price and currency for the purchase analytics come from the inventory; the
            // analytics call is skipped when the inventory has no details for the SKU.
            GoogleProductTemplate product = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(result.Purchase.SKU);
            if (product != null)
            {
                AnalyticsController.LogPurchase(result.Purchase.SKU, product.Price, product.PriceCurrencyCode);
            }

            // A consumable is not granted here: it is consumed first, and OnProductConsumed grants
            // it after a successful consume. Non-consumables unlock at once.
            if (isConsumableSKU(result.Purchase.SKU))
            {
                isConsumingProduct = true;
                AndroidInAppPurchaseManager.Client.Consume(result.Purchase.SKU);
                Debug.Log("Consume 4 " + result.Purchase.SKU);
            }
            else
            {
                UnlockProducts(result.Purchase.SKU);
                Debug.Log("UnlockProducts 4 " + result.Purchase.SKU);
            }
            
        }
        else if (result.Response > 1)
        {
            // Reached only for failures with a response code above 1. An item reported as already
            // owned and in the PURCHASED state is handled like a fresh purchase, which recovers
            // packs that were bought but never consumed.
            if (result.Response == BillingResponseCodes.ITEM_ALREADY_OWNED)
            {
                if(result.Purchase.State == GooglePurchaseState.PURCHASED)
                {
                    if(isConsumableSKU(result.Purchase.SKU))
                    {
                        isConsumingProduct=true;
                        AndroidInAppPurchaseManager.Client.Consume(result.Purchase.SKU);
                        Debug.Log("Consume 3 " + result.Purchase.SKU);
                    }
                    else
                    {
                        UnlockProducts(result.Purchase.SKU);
                        Debug.Log("UnlockProducts 3 " + result.Purchase.SKU);
                    }
                    
                }
            }
            else if (result.Response == BillingResponseCodes.USER_CANCELED)
            {
            }
            else
            {

                // Other failure codes show the raw response and message in a native dialog without
                // localization.
                AndroidMessage.Create("Product Purchase Failed", result.Response.ToString() + " " + result.Message);

            }

        }



        Debug.Log("Purchased Responce: " + result.Response.ToString() + " " + result.Message);
    }



    private void OnProductConsumed(BillingResult result)
    {
        // Cleared first, whatever the result, so androidConsumeAll can move to its next item.
        isConsumingProduct = false;
        if(result.IsSuccess)
        {
            // Example: buying the big shields pack goes Purchase, then OnProductPurchased consumes
            // it, then this call adds ShiedldsBIGForPurchase shields, 45 by default.
            UnlockProducts(result.Purchase.SKU);
            Debug.Log("UnlockProducts 0 " + result.Purchase.SKU);
        }
        else
        {
            if(result.Response == BillingResponseCodes.USER_CANCELED)
            {

            }
            else
            {
                AndroidMessage.Create("Product Cousume Failed", result.Response.ToString() + " " + result.Message);
            }
        }

        Debug.Log("Cousume Responce: " + result.Response.ToString() + " " + result.Message);

    }

    /// <summary>
    /// True for the four bonus-pack IDs only; the special offer and no-ads are left out, matching
    /// the product types registered in InitAndroid.
    /// </summary>
    bool isConsumableSKU(string SKU)
    {
        if(SKU == purchaseShieldsids.AndroidPurchaseID
            || SKU == purchaseSnailsids.AndroidPurchaseID
            || SKU == purchaseShieldsBIGids.AndroidPurchaseID
            || SKU == purchaseSnailsBIGids.AndroidPurchaseID)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void RestoreAndroid()
    {
        // When connected, walks the inventory purchases: PURCHASED consumables are consumed and
        // granted again through OnProductConsumed, and other purchases unlock with restored set to
        // true. When not connected, this only calls Connect.
        if (AndroidInAppPurchaseManager.Client.IsConnected)
        {
            foreach (GooglePurchaseTemplate purchase in AndroidInAppPurchaseManager.Client.Inventory.Purchases)
            {
                if (purchase.State == GooglePurchaseState.PURCHASED)
                {
                    if(isConsumableSKU(purchase.SKU))
                    {
                        isConsumingProduct = true;
                        AndroidInAppPurchaseManager.Client.Consume(purchase.SKU);
                        Debug.Log("Consume 1 " + purchase.SKU);
                    }
                    else
                    {
                        UnlockProducts(purchase.SKU, true);
                        Debug.Log("UnlockProducts 1 " + purchase.SKU);
                        if (DebugMode)
                        {
                            Debug.Log("UnlockProducts " + purchase.SKU);
                        }
                    }

                }

            }
        }
        else
        {
            AndroidInAppPurchaseManager.Client.Connect();
        }
    }


    void BuyAndroid(SkinPurchaseIDs purchaseIDs)
    {
        Debug.Log("BuyItem " + purchaseIDs);
        // An empty Android ID starts no purchase and no connection, although BuyItem has already
        // logged the analytics event.
        if (!purchaseIDs.AndroidPurchaseID.Equals(String.Empty))
        {
            if (AndroidInAppPurchaseManager.Client.IsConnected)
            {
                // Only the small snail and shield packs are checked. If the inventory still shows
                // one as owned, it is consumed instead of bought again, and the grant arrives
                // through OnProductConsumed.
                if (purchaseIDs.AndroidPurchaseID == purchaseShieldsids.AndroidPurchaseID ||
                    purchaseIDs.AndroidPurchaseID == purchaseSnailsids.AndroidPurchaseID)
                {
                    if(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(purchaseIDs.AndroidPurchaseID))
                    {
                        isConsumingProduct = true;
                        AndroidInAppPurchaseManager.Client.Consume(purchaseIDs.AndroidPurchaseID);
                        Debug.Log("Consume 2 " + purchaseIDs.AndroidPurchaseID);
                        return;
                    }
                }
                AndroidInAppPurchaseManager.Client.Purchase(purchaseIDs.AndroidPurchaseID);
            }
            else
            {
                // Only one pending SKU is kept, so a second buy before connecting overwrites the
                // first.
                IsPurchasePending = true;
                PendingPurchaseID = purchaseIDs.AndroidPurchaseID;
                if (DebugMode)
                {
                    AndroidMessage.Create("Store init failed", "Please try later");
                }
                AndroidInAppPurchaseManager.Client.Connect();
            }
        }

    }

    /// <summary>
    /// Set before each Consume call and cleared in OnProductConsumed; androidConsumeAll waits on it
    /// to issue one consume at a time.
    /// </summary>
    private bool isConsumingProduct = false;


    /// <summary>
    /// Consumes every PURCHASED item in the inventory, non-consumables included, yielding a frame
    /// at a time until the previous consume has reported back. Each successful consume also runs
    /// UnlockProducts through OnProductConsumed.
    /// </summary>
    IEnumerator androidConsumeAll()
    {
        Debug.Log("DevConsumeAll");
        foreach (GooglePurchaseTemplate purchase in AndroidInAppPurchaseManager.Client.Inventory.Purchases)
        {
            if (purchase.State == GooglePurchaseState.PURCHASED)
            {
                while (isConsumingProduct)
                {
                    yield return null;
                }
                isConsumingProduct = true;
                AndroidInAppPurchaseManager.Client.Consume(purchase.SKU);
                Debug.Log("Consuming " + purchase.SKU);
            }

        }
        Debug.Log("DevConsumeAll DONE");
    }

    public void DevConsumeAll()
    {
        // Does nothing unless the game controller is in DEV_MODE.
        if (!GameController.Instance.DEV_MODE)
        {
            return;
        }
        StartCoroutine(androidConsumeAll());
    }






    //--------------------------------------
    // WINDOW UTILITIES
    //--------------------------------------

    static public void ShowMessage(String titleKey, string contentKey)
    {
        // Resolves the title, body and OK button text from localization keys and shows them in a
        // native dialog; the method is static, so it works without an instance.
        LanguageManager lm = LanguageManager.Instance;
        string title = lm.GetTextValue(titleKey);
        string message = lm.GetTextValue(contentKey);
        string btnOK = lm.GetTextValue("msgbox_btn_ok");
        AndroidMessage.Create(title, message, btnOK);
    }
}

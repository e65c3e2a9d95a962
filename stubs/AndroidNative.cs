// Stand-in for the Android native plugin: its billing client and its device dialogs. No store or device is here.
// The client answers each call through its event on a later frame, as a store does. It answers unpaid: a
// purchase fails and nothing is owned, unless a test's own call sets Pays; only such a call gives a product a
// price (SetPrice) or makes Connect fail (ConnectFails). A dialog is printed; the rate popup takes the button
// pressed from the next line of standard input, as the person's tap.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public enum AN_InAppType { CONSUMABLE, NON_CONSUMABLE }

public enum GooglePurchaseState { PURCHASED, CANCELED, REFUNDED }

public static class BillingResponseCodes
{
    public const int OK = 0, USER_CANCELED = 1, BILLING_UNAVAILABLE = 3, ERROR = 6, ITEM_ALREADY_OWNED = 7, ITEM_NOT_OWNED = 8;
}

public class GoogleProductTemplate
{
    public string SKU, Title, LocalizedPrice = string.Empty, PriceCurrencyCode = string.Empty;
    public float Price;
    public AN_InAppType ProductType;
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public GooglePurchaseState State = GooglePurchaseState.PURCHASED;
}

public class BillingResult
{
    public readonly int Response;
    public readonly string Message;
    public readonly GooglePurchaseTemplate Purchase;

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        Response = response;
        Message = message;
        Purchase = purchase;
    }

    public bool IsSuccess { get { return Response == BillingResponseCodes.OK; } }
}

public class AndroidInventory
{
    internal readonly List<GooglePurchaseTemplate> owned = new List<GooglePurchaseTemplate>();

    public List<GoogleProductTemplate> Products { get; } = new List<GoogleProductTemplate>();

    // A copy: the game walks it while its consumes are answered.
    public List<GooglePurchaseTemplate> Purchases { get { return new List<GooglePurchaseTemplate>(owned); } }

    public GoogleProductTemplate GetProductDetails(string sku)
    {
        return Products.Find(product => product.SKU == sku);
    }

    public bool IsProductPurchased(string sku)
    {
        return Owned(sku) != null;
    }

    internal GooglePurchaseTemplate Owned(string sku)
    {
        return owned.Find(purchase => purchase.SKU == sku);
    }
}

public class AndroidInAppPurchaseManager
{
    public static AndroidInAppPurchaseManager Client { get; private set; } = new AndroidInAppPurchaseManager();

    public static event Action<BillingResult> ActionBillingSetupFinished, ActionRetrieveProducsFinished, ActionProductPurchased, ActionProductConsumed;

    public bool Pays, ConnectFails;
    readonly Dictionary<string, (float price, string currency)> prices = new Dictionary<string, (float, string)>();

    public AndroidInventory Inventory { get; } = new AndroidInventory();
    public bool IsConnected { get; private set; }
    public bool IsProductRetrievingInProcess { get; private set; }

    // A new app start: a new client, no listeners.
    public static void Reset()
    {
        Client = new AndroidInAppPurchaseManager();
        ActionBillingSetupFinished = ActionRetrieveProducsFinished = ActionProductPurchased = ActionProductConsumed = null;
    }

    public void SetPrice(string sku, float price, string currency)
    {
        prices[sku] = (price, currency);
    }

    public void AddProduct(GoogleProductTemplate product)
    {
        Inventory.Products.Add(product);
    }

    public void Connect()
    {
        Engine.Later(() =>
        {
            IsConnected = !ConnectFails;
            ActionBillingSetupFinished?.Invoke(IsConnected
                ? new BillingResult(BillingResponseCodes.OK, "Setup successful")
                : new BillingResult(BillingResponseCodes.BILLING_UNAVAILABLE, "Billing service unavailable"));
        });
    }

    public void RetrieveProducDetails()
    {
        IsProductRetrievingInProcess = true;
        Engine.Later(() =>
        {
            foreach (GoogleProductTemplate product in Inventory.Products)
            {
                if (prices.TryGetValue(product.SKU, out var price))
                {
                    product.Price = price.price;
                    product.PriceCurrencyCode = price.currency;
                    product.LocalizedPrice = price.price.ToString("0.00", CultureInfo.InvariantCulture) + " " + price.currency;
                }
            }
            IsProductRetrievingInProcess = false;
            ActionRetrieveProducsFinished?.Invoke(new BillingResult(BillingResponseCodes.OK, "Products retrieved"));
        });
    }

    public void Purchase(string sku)
    {
        Engine.Later(() =>
        {
            GooglePurchaseTemplate purchase = Inventory.Owned(sku);
            BillingResult result;
            if (purchase != null)
                result = new BillingResult(BillingResponseCodes.ITEM_ALREADY_OWNED, "Item already owned", purchase);
            else if (!Pays)
                result = new BillingResult(BillingResponseCodes.ERROR, "Not paid");
            else
            {
                purchase = new GooglePurchaseTemplate { SKU = sku };
                Inventory.owned.Add(purchase);
                result = new BillingResult(BillingResponseCodes.OK, "Purchased", purchase);
            }
            ActionProductPurchased?.Invoke(result);
        });
    }

    public void Consume(string sku)
    {
        Engine.Later(() =>
        {
            GooglePurchaseTemplate purchase = Inventory.Owned(sku);
            Inventory.owned.Remove(purchase);
            ActionProductConsumed?.Invoke(purchase != null
                ? new BillingResult(BillingResponseCodes.OK, "Consumed", purchase)
                : new BillingResult(BillingResponseCodes.ITEM_NOT_OWNED, "Item not owned", new GooglePurchaseTemplate { SKU = sku }));
        });
    }
}

public static class AndroidMessage
{
    public static void Create(string title, string message)
    {
        Create(title, message, "Ok");
    }

    public static void Create(string title, string message, string ok)
    {
        Console.WriteLine("[dialog] " + title + " | " + message + " | [" + ok + "]");
    }
}

public static class AN_PoupsProxy
{
    public static void showMessage(string title, string message)
    {
        AndroidMessage.Create(title, message);
    }
}

public enum AndroidDialogResult { RATED, REMIND, DECLINED }

public class AndroidRateUsPopUp
{
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidRateUsPopUp Create(string title, string message, string url)
    {
        Console.WriteLine("[dialog] " + title + " | " + message + " | [RATED] [REMIND] [DECLINED]");
        AndroidDialogResult pressed;
        if (!Enum.TryParse(Console.ReadLine()?.Trim(), true, out pressed)) pressed = AndroidDialogResult.DECLINED;

        AndroidRateUsPopUp popUp = new AndroidRateUsPopUp();
        Engine.Later(() =>
        {
            if (pressed == AndroidDialogResult.RATED) Application.OpenURL(url);
            popUp.ActionComplete?.Invoke(pressed);
        });
        return popUp;
    }
}

// Stand-in for the Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo, Prime31.Utils).
// No store is reached and no key is made or checked. It answers unpaid: every purchase fails,
// unless a test's own call sets `paid`; then it sells, keeps what is owned and consumes it.
using System;
using System.Collections.Generic;
using System.Text.Json;

public class GooglePurchase
{
    public string productId { get; set; }
    public string orderId { get; set; }
    public string purchaseToken { get; set; }

    public override string ToString()
    {
        return JsonSerializer.Serialize(this);
    }
}

public class GoogleSkuInfo
{
    public string productId { get; set; }
}

// The plug-in's eight events, as delegates that the stand-in raises.
public class GoogleIABManager
{
    public static Action billingSupportedEvent;
    public static Action<string> billingNotSupportedEvent;
    public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static Action<GooglePurchase> purchaseSucceededEvent;
    public static Action<string> purchaseFailedEvent;
    public static Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static Action<string> consumePurchaseFailedEvent;
}

public class GoogleIAB
{
    // Set by a test's own call only.
    internal static bool paid = false;
    static List<GooglePurchase> owned = new List<GooglePurchase>();
    static HashSet<string> soldOrders = new HashSet<string>();

    public static void init(string key)
    {
        GoogleIABManager.billingSupportedEvent?.Invoke();
    }

    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            skuInfos.Add(new GoogleSkuInfo { productId = sku });
        }
        GoogleIABManager.queryInventorySucceededEvent?.Invoke(owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0), skuInfos);
    }

    public static void purchaseProduct(string sku)
    {
        if (!paid)
        {
            GoogleIABManager.purchaseFailedEvent?.Invoke("Payment declined: billing is unpaid here");
            return;
        }
        if (owned.Exists(p => p.productId == sku))
        {
            GoogleIABManager.purchaseFailedEvent?.Invoke("Unable to buy item (response: 7:Item Already Owned)");
            return;
        }
        GooglePurchase purchase = new GooglePurchase { productId = sku, orderId = "GPA." + Guid.NewGuid().ToString("N"), purchaseToken = Guid.NewGuid().ToString("N") };
        owned.Add(purchase);
        soldOrders.Add(purchase.orderId);
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent?.Invoke(purchase.ToString(), "unsigned");
        GoogleIABManager.purchaseSucceededEvent?.Invoke(purchase);
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = owned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.consumePurchaseFailedEvent?.Invoke("Item not owned: " + sku);
            return;
        }
        owned.Remove(purchase);
        GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(purchase);
    }

    // Tells the verification-server stand-in whether it sold this order.
    public static bool sold(string orderId)
    {
        return soldOrders.Contains(orderId);
    }
}

namespace Prime31
{
    public class Utils
    {
        public static void logObject(object obj)
        {
            UnityEngine.Debug.Log(JsonSerializer.Serialize(obj));
        }
    }
}

// Stand-in for Prime31's Google In-App Billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo, Prime31.Utils) and the unused Prime31 namespaces the scripts name (P31.NetworkLegacy,
// P31RestKit). Not the real plug-in: a plain .NET replacement written from the game's calls. Nothing
// goes to Google and the store answers UNPAID: billing is supported and the inventory is empty, but a
// purchase fails as cancelled by the user. Only a test's own call to GoogleIAB.TestSetPaid(true)
// makes purchases succeed; nothing in the game or the host calls it, and no key or setting passes it
// (Engine.Reset sets the store back to unpaid). Events come on the next frame of the engine loop.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityStubs.Plugins;

public class GooglePurchase
{
    public string orderId;
    public string productId;
    public string developerPayload;
    public string signature;
    public string originalJson;

    public override string ToString() { return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, developerPayload: {2}", productId, orderId, developerPayload); }
}

public class GoogleSkuInfo
{
    public string productId;
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void Later(Action raise) { PluginLoop.NextFrame(raise); }
    internal static void BillingSupported() { Later(() => billingSupportedEvent?.Invoke()); }
    internal static void InventoryLoaded(List<GooglePurchase> purchases) { Later(() => queryInventorySucceededEvent?.Invoke(purchases, new List<GoogleSkuInfo>())); }
    internal static void PurchaseFailed(string error, int response) { Later(() => purchaseFailedEvent?.Invoke(error, response)); }
    internal static void ConsumeFailed(string error) { Later(() => consumePurchaseFailedEvent?.Invoke(error)); }
    internal static void Consumed(GooglePurchase purchase) { Later(() => consumePurchaseSucceededEvent?.Invoke(purchase)); }

    internal static void Purchased(GooglePurchase purchase)
    {
        Later(() =>
        {
            purchaseCompleteAwaitingVerificationEvent?.Invoke(purchase.originalJson, purchase.signature);
            purchaseSucceededEvent?.Invoke(purchase);
        });
    }
}

public static class GoogleIAB
{
    /// <summary>Google Play's response code for a purchase the user cancelled.</summary>
    const int ResponseUserCanceled = 1;

    static bool s_Paid, s_Logging;
    static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();

    static GoogleIAB()
    {
        Engine.OnReset += () =>
        {
            s_Paid = s_Logging = false;
            s_Owned.Clear();
        };
    }

    /// <summary>TEST HOOK, stand-in only: true makes the following purchases succeed. Only tests call it.</summary>
    public static void TestSetPaid(bool paid) { s_Paid = paid; }

    /// <summary>The key is not checked; billing is reported as supported.</summary>
    public static void init(string publicKey) { GoogleIABManager.BillingSupported(); }

    public static void enableLogging(bool shouldEnable) { s_Logging = shouldEnable; }

    /// <summary>Reports the owned (bought and not consumed) purchases: none unless a test set the store to paid.</summary>
    public static void queryInventory(string[] skus) { GoogleIABManager.InventoryLoaded(new List<GooglePurchase>(s_Owned)); }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        if (s_Logging) Debug.Log("GoogleIAB.purchaseProduct " + sku + (s_Paid ? "" : ": unpaid, cancelled"));
        if (!s_Paid)
        {
            GoogleIABManager.PurchaseFailed("User canceled. (response: 1:User Canceled)", ResponseUserCanceled);
            return;
        }
        var purchase = new GooglePurchase { orderId = "TEST." + Guid.NewGuid().ToString("N"), productId = sku, developerPayload = developerPayload, signature = "test-signature" };
        purchase.originalJson = JsonConvert.SerializeObject(new
        {
            packageName = Application.identifier, purchase.orderId, purchase.productId, purchase.developerPayload,
            purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), purchaseState = 0, purchaseToken = Guid.NewGuid().ToString("N")
        });
        s_Owned.Add(purchase);
        GoogleIABManager.Purchased(purchase);
    }

    public static void consumeProduct(string sku)
    {
        var purchase = s_Owned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
            return;
        }
        s_Owned.Remove(purchase);
        GoogleIABManager.Consumed(purchase);
    }
}

namespace Prime31
{
    public static class Utils
    {
        /// <summary>Logs the object as JSON.</summary>
        public static void logObject(object obj) { Debug.Log(JsonConvert.SerializeObject(obj, Formatting.Indented)); }
    }
}

namespace P31.NetworkLegacy
{
    /// <summary>Named by a using directive only.</summary>
    internal static class NetworkLegacyNamespace { }
}

namespace P31RestKit
{
    /// <summary>Named by a using directive only.</summary>
    internal static class RestKitNamespace { }
}

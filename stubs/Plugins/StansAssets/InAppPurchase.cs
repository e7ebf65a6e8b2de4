// Stand-in for Stan's Assets IOS Native's store kit billing (IOSInAppPurchaseManager and its results).
// Not the real plug-in: a plain .NET replacement written from the game's calls. Nothing goes to Apple
// and the store answers UNPAID: the store loads its products, but a purchase ends as cancelled. Only
// a test's own call to TestSetPaid(true) makes purchases succeed; nothing in the game or the host
// calls it, and no key or setting passes it (Engine.Reset sets it back to unpaid). Events come on the
// next frame of the engine loop.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using UnityEngine;
using UnityStubs.Plugins;

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public enum IOSTransactionErrorCode
{
    SKErrorUnknown = 0, SKErrorClientInvalid = 1, SKErrorPaymentCancelled = 2, SKErrorPaymentInvalid = 3,
    SKErrorPaymentNotAllowed = 4, SKErrorStoreProductNotAvailable = 5, SKErrorNone = 6
}

public class IOSProductTemplate
{
    public string Id { get; internal set; }
    public bool IsAvaliable { get; internal set; }
}

public class IOSStoreKitResult : Result
{
    internal IOSStoreKitResult(string productIdentifier, InAppPurchaseState state, Error error = null) : base(error)
    {
        ProductIdentifier = productIdentifier;
        State = state;
    }

    public string ProductIdentifier { get; private set; }
    public InAppPurchaseState State { get; private set; }
    public string Receipt { get; internal set; } = string.Empty;
    public string TransactionIdentifier { get; internal set; } = string.Empty;
    public IOSTransactionErrorCode TransactionErrorCode { get { return Error != null ? (IOSTransactionErrorCode)Error.Code : IOSTransactionErrorCode.SKErrorNone; } }
}

public class IOSStoreKitRestoreResult : Result
{
    internal IOSStoreKitRestoreResult(Error error) : base(error) { }
}

public class IOSStoreKitVerificationResponse
{
    public int status;
    public string originalJSON;
    public string receipt;
    public string productIdentifier;
}

public class IOSInAppPurchaseManager : SA.Common.Pattern.Singleton<IOSInAppPurchaseManager>
{
    static bool s_Paid;

    static IOSInAppPurchaseManager() { Engine.OnReset += () => s_Paid = false; }

    public static event Action<Result> OnStoreKitInitComplete;
    public static event Action<IOSStoreKitResult> OnTransactionComplete;
    public static event Action<IOSStoreKitRestoreResult> OnRestoreComplete;
    public static event Action<IOSStoreKitVerificationResponse> OnVerificationComplete;

    /// <summary>TEST HOOK, stand-in only: true makes the following purchases succeed. Only tests call it.</summary>
    public static void TestSetPaid(bool paid) { s_Paid = paid; }

    public List<IOSProductTemplate> Products { get; } = new List<IOSProductTemplate>();

    public void AddProductId(string productId)
    {
        if (!Products.Exists(p => p.Id == productId)) Products.Add(new IOSProductTemplate { Id = productId });
    }

    public void LoadStore(bool forceLoad = false)
    {
        PluginLoop.NextFrame(() =>
        {
            foreach (var p in Products) p.IsAvaliable = true;
            OnStoreKitInitComplete?.Invoke(new Result());
        });
    }

    public void BuyProduct(string productId)
    {
        IOSStoreKitResult result;
        if (s_Paid)
            result = new IOSStoreKitResult(productId, InAppPurchaseState.Purchased)
            {
                TransactionIdentifier = Guid.NewGuid().ToString("N"),
                Receipt = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("test-receipt:" + productId))
            };
        else
            result = new IOSStoreKitResult(productId, InAppPurchaseState.Failed,
                new Error((int)IOSTransactionErrorCode.SKErrorPaymentCancelled, "The purchase was cancelled (stand-in store: unpaid)."));
        Debug.Log("IOSInAppPurchaseManager.BuyProduct " + productId + ": " + result.State);
        PluginLoop.NextFrame(() => OnTransactionComplete?.Invoke(result));
    }
}

namespace SA.Android.Vending.Billing
{
    /// <summary>Named by a using directive only.</summary>
    internal static class BillingNamespace { }
}

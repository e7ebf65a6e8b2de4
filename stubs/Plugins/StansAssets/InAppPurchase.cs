// Stand-in for Stan's Assets IOS Native's store kit billing (IOSInAppPurchaseManager and its results).
// Not the real plug-in: a plain .NET replacement written from the game's calls. Nothing goes to Apple
// and the store always answers UNPAID: the store loads its products, but a purchase ends as cancelled.
// Events come on the next frame of the engine loop.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using UnityEngine;
using UnityStubs.Plugins;

public enum InAppPurchaseState { Failed = 3 }

public enum IOSTransactionErrorCode
{
    SKErrorPaymentCancelled = 2,
    SKErrorNone = 6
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
}

public class IOSStoreKitVerificationResponse
{
    public int status;
    public string originalJSON;
}

public class IOSInAppPurchaseManager : SA.Common.Pattern.Singleton<IOSInAppPurchaseManager>
{
    public static event Action<Result> OnStoreKitInitComplete;
    public static event Action<IOSStoreKitResult> OnTransactionComplete;
    public static event Action<IOSStoreKitRestoreResult> OnRestoreComplete;
    public static event Action<IOSStoreKitVerificationResponse> OnVerificationComplete;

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
        var result = new IOSStoreKitResult(productId, InAppPurchaseState.Failed,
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

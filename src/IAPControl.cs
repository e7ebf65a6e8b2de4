/*
 * Wraps Google Play billing through the Prime31 plugin. Init registers private handlers on
 * GoogleIABManager events, and each handler logs and then forwards to a matching public event that
 * game code can subscribe to. Init also attaches a one-shot inventory handler pair and queries the
 * game's SKU list. EventClear drops every public subscriber at once. Purchase and Consume pass
 * straight to GoogleIAB, and their results arrive later through the events.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public static class IAPControl
{
    private static bool isInitialized = false;

    /// <summary>
    /// These public events are raised only by the private handlers of the same shape at the end of
    /// the class.
    /// </summary>
    public static event Action billingSupportedEventCallback;
    public static event Action<string> billingNotSupportedEventCallback;

    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEventCallback;
    public static event Action<string> queryInventoryFailedEventCallback;

    public static event Action<string, string> purchaseCompleteAwaitingVerificationEventCallback;
    public static event Action<GooglePurchase> purchaseSucceededEventCallback;
    public static event Action<string, int> purchaseFailedEventCallback;

    public static event Action<GooglePurchase> consumePurchaseSucceededEventCallback;
    public static event Action<string> consumePurchaseFailedEventCallback;

	public static void Init( )
    {
        if ( isInitialized )
        {
            return;
        }
        GoogleIAB.init( "YOUR_GOOGLE_PLAY_PUBLIC_KEY" );
        GoogleIAB.enableLogging(true);

        // EventClear never removes these subscriptions, because it only clears the public events,
        // so logging and forwarding keep working after a clear.
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;

        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;

        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;

        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

        // Registered before queryInventory so the reply finds it. On success it first clears all
        // public events, including any other subscribers, and then calls Consume for each entry of
        // the SKU info list.
        queryInventorySucceededEventCallback += ( purchases, infos ) =>
        {
            EventClear( );

            foreach ( var skuInfo in infos )
            {
                Consume( skuInfo.productId );
            }
        };

        // On failure only the clear happens, so either outcome removes both of these handlers.
        queryInventoryFailedEventCallback += s =>
        {
            EventClear( );
        };

        GoogleIAB.queryInventory( G.PurchaseItemsSkus );
    }

    /// <summary>
    /// Setting an event to null is allowed only inside the declaring class. After this, results are
    /// still logged by the private handlers but reach no subscriber.
    /// </summary>
    public static void EventClear( )
    {
        billingSupportedEventCallback = null;
        billingNotSupportedEventCallback = null;

        queryInventorySucceededEventCallback = null;
        queryInventoryFailedEventCallback = null;

        purchaseCompleteAwaitingVerificationEventCallback = null;
        purchaseSucceededEventCallback = null;
        purchaseFailedEventCallback = null;

        consumePurchaseSucceededEventCallback = null;
        consumePurchaseFailedEventCallback = null;
    }

	/// <summary>
	/// Starts a purchase; the outcome arrives asynchronously through the purchase events rather
	/// than as a return value.
	/// </summary>
	public static void Purchase( string sku, string productId )
    {
        GoogleIAB.purchaseProduct( sku, productId );
    }

	/// <summary>
	/// Consumes the purchase for sku so it can be bought again; the result is reported through the
	/// consume events.
	/// </summary>
	public static void Consume( string sku )
    {
        GoogleIAB.consumeProduct( sku );
    }

    private static void billingSupportedEvent()
    {
        Debug.Log( "billingSupportedEvent" );
        // Each handler checks for null because raising an event with no subscribers would throw a
        // NullReferenceException.
        if ( billingSupportedEventCallback != null )
        {
            billingSupportedEventCallback( );
        }
    }

    private static void billingNotSupportedEvent( string error )
    {
        Debug.Log( "billingNotSupportedEvent: " + error );
        if ( billingNotSupportedEventCallback != null )
        {
            billingNotSupportedEventCallback( error );
        }
    }

    private static void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
        Debug.Log( string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ) );
        Utils.logObject( purchases );
        Utils.logObject( skus );

        if ( queryInventorySucceededEventCallback != null )
        {
            queryInventorySucceededEventCallback( purchases, skus );
        }
    }

    private static void queryInventoryFailedEvent( string error )
    {
        Debug.Log( "queryInventoryFailedEvent: " + error );
        if ( queryInventoryFailedEventCallback != null )
        {
            queryInventoryFailedEventCallback( error );
        }
    }

    private static void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
    {
        Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
        if ( purchaseCompleteAwaitingVerificationEventCallback != null )
        {
            purchaseCompleteAwaitingVerificationEventCallback( purchaseData, signature );
        }
    }

    private static void purchaseSucceededEvent( GooglePurchase purchase )
    {
        Debug.Log( "purchaseSucceededEvent: " + purchase );
        if ( purchaseSucceededEventCallback != null )
        {
            purchaseSucceededEventCallback( purchase );
        }
    }

    private static void purchaseFailedEvent( string error, int response )
    {
        Debug.Log( "purchaseFailedEvent: " + error + " / response : " + response );
        if ( purchaseFailedEventCallback != null )
        {
            purchaseFailedEventCallback( error, response );
        }
    }
    
    private static void consumePurchaseSucceededEvent( GooglePurchase purchase )
    {
        Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
        if ( consumePurchaseSucceededEventCallback != null )
        {
            consumePurchaseSucceededEventCallback( purchase );
        }
    }

    private static void consumePurchaseFailedEvent( string error )
    {
        Debug.Log( "consumePurchaseFailedEvent: " + error );
        if ( consumePurchaseFailedEventCallback != null )
        {
            consumePurchaseFailedEventCallback( error );
        }
    }
}

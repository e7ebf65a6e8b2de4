/*
 * Drives iOS in-app purchases through the StoreKit manager singleton and checks each successful
 * purchase by posting its receipt to Apple's verifyReceipt service. Awake must run before BuyItem,
 * because it registers the product ids, hooks the store events and loads the store. A purchase
 * goes from BuyItem to OnTransactionComplete and through the VerifyReceipt coroutine. It ends in
 * one call to OnTransactionCompleteCallback with the store result and whether the receipt was
 * accepted; the other handlers only log.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PaymentManager : MonoBehaviour
{
	private void Awake()
	{
		foreach (string id in G.PurchaseItemsAppleSkus)
		{
			SA.Common.Pattern.Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(id);
		}

		//subscribe for verifcation callbacks
		IOSInAppPurchaseManager.OnVerificationComplete += HandleOnVerificationComplete;

		//subscribe for store kit init event
		IOSInAppPurchaseManager.OnStoreKitInitComplete += OnStoreKitInitComplete;

		IOSInAppPurchaseManager.OnTransactionComplete += OnTransactionComplete;
		IOSInAppPurchaseManager.OnRestoreComplete += OnRestoreComplete;

		SA.Common.Pattern.Singleton<IOSInAppPurchaseManager>.Instance.LoadStore(false);
	}

	/// <summary>
	/// Single subscriber slot, receiving the store result plus true only when verification returned
	/// status 0; it stays set until EventClear, so later purchases reach the same handler unless
	/// cleared.
	/// </summary>
	public System.Action<IOSStoreKitResult, bool> OnTransactionCompleteCallback;
	public void EventClear()
	{
		OnTransactionCompleteCallback = null;
	}
	public void BuyItem(string productId)
	{
		SA.Common.Pattern.Singleton<IOSInAppPurchaseManager>.Instance.BuyProduct(productId);
	}

	void OnTransactionComplete(IOSStoreKitResult result)
	{
		Debug.Log("OnTransactionComplete: " + result.ProductIdentifier);
		Debug.Log("OnTransactionComplete: state: " + result.State);
		Debug.Log("OnTransactionComplete: TransactionIdentifier: " + result.TransactionIdentifier);
		Debug.Log("OnTransactionComplete: TransactionErrorCode: " + result.TransactionErrorCode);

		// Unsuccessful transactions skip verification and report false at once; successes report
		// only after the verification coroutine finishes, possibly several frames later.
		if(result.IsSucceeded)
		{
			StartCoroutine(VerifyReceipt(result.Receipt,
				verifyResult=>
				{
					if (OnTransactionCompleteCallback != null) OnTransactionCompleteCallback(result, verifyResult);
				}));
		}
		else
		{
			if (OnTransactionCompleteCallback != null) OnTransactionCompleteCallback(result, false);
		}
	}
	
	void OnRestoreComplete(IOSStoreKitRestoreResult res)
	{
		if(res.IsSucceeded) 
		{
			Debug.Log("Success, Restore Compleated");
		} 
		else 
		{
			Debug.Log("Error:  + " + res.Error.Code + ", " + res.Error.Message);
		}
	}
	
	void HandleOnVerificationComplete(IOSStoreKitVerificationResponse response) 
	{
		Debug.Log("Verification, Transaction verification status: " + response.status.ToString());
		Debug.Log("ORIGINAL JSON: " + response.originalJSON);
	}
	
	void OnStoreKitInitComplete(SA.Common.Models.Result result)
	{
		if(result.IsSucceeded)
		{
			int availableProductsCount = 0;
			foreach(var product in SA.Common.Pattern.Singleton<IOSInAppPurchaseManager>.Instance.Products)
			{
				if (product.IsAvaliable)
				{
					availableProductsCount ++;
				}
			}

			Debug.Log("StoreKit Init Succeeded Available products count: " + availableProductsCount);
		}
		else
		{
			Debug.Log("StoreKit Init Failed, Error code: " + result.Error.Code + "\nError description:" + result.Error.Message);
		}
	}

	/// <summary>
	/// Posts the JSON body {"receipt-data": base64 of the receipt string's UTF-8 bytes} and passes
	/// true only for status 0; network errors and unparsable replies count as -1 and fail. A 21007
	/// or 21008 reply causes exactly one resend to the other endpoint: for example, 21007 from the
	/// first post leads to a sandbox post, and a 0 there gives true.
	/// </summary>
	private IEnumerator VerifyReceipt(string receiptData, System.Action<bool> resultAction = null)
	{

		byte[] receiptDataArray = System.Text.Encoding.UTF8.GetBytes(receiptData);
		string base64string = System.Convert.ToBase64String(receiptDataArray);
		var dict = new Dictionary<string,object>
		{
			{"receipt-data", base64string}
		};
		var data = SA.Common.Data.Json.Serialize(dict);
		byte[] binaryData = System.Text.Encoding.UTF8.GetBytes(data);

		var www = BuildConfig.Build == BuildType.Public ? 
			new WWW("https://sandbox.itunes.apple.com/verifyReceipt", binaryData) :
			new WWW("https://buy.itunes.apple.com/verifyReceipt", binaryData);

		yield return www;

		int status = www.error == null ? GetReceiptStatus(www.text) : -1;

		// 21007: sandbox receipt sent to production, 21008: production receipt sent to sandbox
		if (status == 21007 || status == 21008)
		{
			www = status == 21007 ?
				new WWW("https://sandbox.itunes.apple.com/verifyReceipt", binaryData) :
				new WWW("https://buy.itunes.apple.com/verifyReceipt", binaryData);

			yield return www;

			status = www.error == null ? GetReceiptStatus(www.text) : -1;
		}

		if(status == 0)
		{
			Debug.Log("VerifyReceipt Success");
			if (resultAction != null) resultAction(true);
		}
		else
		{
			Debug.Log("VerifyReceipt Failed: " + (www.error ?? ("status " + status)));
			if (resultAction != null) resultAction(false);
		}
	}

	/// <summary>
	/// A non-object reply, a missing or null status, or any parse or conversion exception all map
	/// to -1, which VerifyReceipt treats as failure.
	/// </summary>
	private static int GetReceiptStatus(string responseText)
	{
		try
		{
			var response = SA.Common.Data.Json.Deserialize(responseText) as Dictionary<string, object>;
			if (response == null || !response.ContainsKey("status") || response["status"] == null) return -1;
			return System.Convert.ToInt32(response["status"]);
		}
		catch (System.Exception)
		{
			return -1;
		}
	}

}

/*
 * Adapts the GoogleIAB plugin to IStoreManager: plugin events become interface callbacks, and
 * purchases reported by inventory queries are cached in purchasedProducts_. That cache drives the
 * rest. Buying a cached product replays its stored data for verification instead of opening a new
 * purchase, restoring replays every cached purchase, and consuming removes entries. The
 * constructor initialises the plugin and attaches its events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreManagerAndroid : IStoreManager {

	
	#region IStoreManager implementation
	public System.Action<IEnumerable<StoreProduct>> onProductListReceived { get; set; }

	public System.Action<string> onProductListRequestFailed { get; set; }

	public System.Action<string, string, string> onProductPurchased { get; set; }

	public System.Action<string, string, string> onProductRestored { get; set; }
    
	public System.Action<bool> onRestoreComplete { get; set; }

	public System.Action onPurchaseFailed { get; set; }

	public System.Action onPurchaseCanceled { get; set; }

	public void requestProducts (IEnumerable<string> productIds)
	{	
		List<string> skus = new List<string>();
		foreach (var id in productIds)
		{
			// Ids are lowercased before querying; results arrive through onProductReceivedHandler
			// or onProductListRequestFailedHandler.
			skus.Add(id.ToLower());
		}
 
		GoogleIAB.queryInventory(skus.ToArray()); 
		
	}
	
	/// <summary>
	/// One purchase per productId; filled only by onProductReceivedHandler and shrunk by
	/// consumeProduct.
	/// </summary>
	List<GooglePurchase> purchasedProducts_ = new List<GooglePurchase>();
	
	public int getPurchasedProductsCount ()
	{
		return purchasedProducts_.Count;
	}
	
	public void restoreProducts ()
	{
		// Completion is reported before any replay, so listeners see onRestoreComplete(true) first
		// and then one onProductRestored per cached purchase, with purchase JSON and signature as
		// second and third arguments.
		onRestoreFinish();
		
		for (int i = 0; i < purchasedProducts_.Count; i++)
		{
			if (onProductRestored != null)
			{
				onProductRestored(purchasedProducts_[i].productId, purchasedProducts_[i].originalJson, purchasedProducts_[i].signature);
			}
		}
	}

	public void purchase (string productId, int quantity)
	{
		// Match ignores case. An owned product is not bought again: its cached JSON and signature
		// go through the same awaiting-verification path as a new purchase.
		GooglePurchase purchase = purchasedProducts_.Find(obj => obj.productId.ToLower() == productId.ToLower());
		if (purchase == null)
		{
			GoogleIAB.purchaseProduct(productId.ToLower());	
		}
		else
		{
			onProductPurchaseAwaitingVerificationEvent(purchase.originalJson, purchase.signature);
		}
	}

	public void finishPendingTransaction (string transactionId)
	{
		// not need because verifying receipt is not a part of payment
	}

	public void finishAllPendingTransactions ()
	{
		// not need because verifying receipt is not a part of payment
	}

	public void consumeProduct (string productId)
	{
		// Accepts several ids separated by ";", with empty entries dropped: "a;;b" gives
		// ["a","b"]. Ids are lowercased, as for querying and purchase.
		var ids = productId.ToLower().Split(new [] {";"}, System.StringSplitOptions.RemoveEmptyEntries);
		// One id uses the single-product call; zero or several use consumeProducts, so an input of
		// only ";" sends an empty array.
		if (ids.Length == 1)
		{
			GoogleIAB.consumeProduct(ids[0]);	
		}
		else
		{
			GoogleIAB.consumeProducts(ids);
		}
		
		// Cache entries are removed right after the request, without waiting for a result.
		foreach (var purchaseId in ids)
		{
			var purchase = purchasedProducts_.Find(obj => obj.productId.ToLower() == purchaseId.ToLower());
			if (purchase != null)
			{
				purchasedProducts_.Remove(purchase);
			}
		}
	}
	
	public bool storeIsAvailable()
	{
		// True until the plugin raises billingNotSupportedEvent.
		Debug.Log("Check store: " + storeIsAvail_);
		return storeIsAvail_;
	}
	
	public IEnumerable<string> getPurchasedProductsId()
	{
		var result = new List<string>();
		for (int i = 0; i < purchasedProducts_.Count; i++)
		{
			result.Add(purchasedProducts_[i].productId);
		}
		return result;
	}

	#endregion
	
	public StoreManagerAndroid()
	{
		initialize();
	}
 
	void initialize()
	{
		GoogleIABManager.billingNotSupportedEvent += billingNotSupported;
		// Connect to billing service
		GoogleIAB.init(TheGame.buildConfiguration.androidBillingPublicKey);
		GoogleIAB.enableLogging(false);

		GoogleIABManager.queryInventorySucceededEvent += onProductReceivedHandler;
		GoogleIABManager.queryInventoryFailedEvent += onProductListRequestFailedHandler;

		GoogleIABManager.purchaseFailedEvent += onProductPurchaseFailEvent;
        
		var autoVerify = false;
		// Plugin signature checks are off; completed purchases are taken from
		// purchaseCompleteAwaitingVerificationEvent as raw purchase data and signature.
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += onProductPurchaseAwaitingVerificationEvent;
		GoogleIAB.setAutoVerifySignatures(autoVerify);
	}

	/// <summary>
	/// Unbinds the billing service and detaches the plugin events.
	/// </summary>
	void shutdown()
	{
		// Disconnect from billing service on exit
		GoogleIAB.unbindService();
		
		GoogleIABManager.queryInventorySucceededEvent -= onProductReceivedHandler;
		GoogleIABManager.queryInventoryFailedEvent -= onProductListRequestFailedHandler;

		GoogleIABManager.purchaseFailedEvent -= onProductPurchaseFailEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= onProductPurchaseAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= onProductPurchase;
		
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupported;
	}
	
	static StoreProduct SKU2SP(GoogleSkuInfo sku)
	{
		// The plugin's price string fills both price and formattedPrice; currency symbol and code
		// stay empty.
		StoreProduct result = new StoreProduct 
		{ 
			productIdentifier = sku.productId, 
			title = sku.title, 
			description = sku.description, 
			price = sku.price, 
			currencySymbol = string.Empty, 
			currencyCode = string.Empty, 
			formattedPrice = sku.price 
		};
		return result;
	}
	
	void onProductReceivedHandler (List<GooglePurchase> purchased, List<GoogleSkuInfo> androidProducts)
	{	
		List<StoreProduct> products = new List<StoreProduct>();
		foreach (var item in androidProducts)
		{
			products.Add(SKU2SP(item));
		}

		for (int i = 0; i < purchased.Count; i++)
		{
			// Added only if no cached purchase has the same productId; this comparison is
			// case-sensitive, unlike those in purchase and consumeProduct.
			if (!purchasedProducts_.Exists(purchase => purchase.productId == purchased[i].productId))
			{
				purchasedProducts_.Add(purchased[i]);	
			}
		}
		
		if (onProductListReceived != null)
		{
			onProductListReceived(products);
		}
	}
	
	void onProductListRequestFailedHandler (string param)
	{
		if (onProductListRequestFailed != null)
		{
			onProductListRequestFailed(param);
		}
	}
	 
	void onProductPurchase(GooglePurchase purchase)
	{
		if (onProductPurchased != null)
		{
			// Sends orderId as the transaction and signature as the receipt.
			onProductPurchased(purchase.productId, purchase.orderId, purchase.signature);
		}
	}
	
	void onProductPurchaseAwaitingVerificationEvent(string purchaseData, string signature)
	{
		if (onProductPurchased != null)
		{
			// Product id is left empty; purchase JSON takes the transaction slot and signature the
			// receipt slot, which Store passes on to the verifier.
			onProductPurchased(string.Empty, purchaseData, signature);
		}
	}
	
	void onProductPurchaseFailEvent(string error)
	{
		// Any error text containing "cancel" in any letter case, such as "User Canceled", counts
		// as a cancel; everything else is a failure.
		if (error.ToLower().Contains("cancel"))
		{
			if (onPurchaseCanceled != null)
			{
				onPurchaseCanceled();
			}	
		}
		else 
		{
			if (onPurchaseFailed != null)
			{
				onPurchaseFailed();
			}	
		}
	}
	
	void onRestoreFinish()
	{
		if (onRestoreComplete != null)
		{
			onRestoreComplete(true);
		}
	}
	
	void onRestoreFailed(string error)
	{
		if (onRestoreComplete != null)
		{
			onRestoreComplete(false);
		}
	}
	
	bool storeIsAvail_ = true;
	void billingNotSupported(string message)
	{
		Debug.Log("My billing not supported message: " + message);
		// Once cleared, the flag is never set back to true.
		storeIsAvail_ = false;
	}
}

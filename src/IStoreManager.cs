/*
 * The store's requests report through its callback properties: product lists, purchases and
 * restores, each with its own success and failure or cancel handlers.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The platform's in-app store.
/// </summary>
public interface IStoreManager
{
	Action<IEnumerable<StoreProduct>> onProductListReceived {get; set;}
	Action<string> onProductListRequestFailed {get; set;}
	Action<string, string, string> onProductPurchased {get; set;}
	Action<string, string, string> onProductRestored {get; set;}
	Action<bool> onRestoreComplete {get; set;}
	Action onPurchaseFailed {get; set;}
	Action onPurchaseCanceled {get; set;}

	void requestProducts(IEnumerable<string> productIds);
	int getPurchasedProductsCount();
	void restoreProducts();
	void purchase(string productId, int quantity);
	void finishPendingTransaction(string transactionId);
	/// <summary>
	/// Souls are consumed when bought, so a later restore grants only a stand's regions.
	/// </summary>
	void consumeProduct(string productId);
	bool storeIsAvailable();
	IEnumerable<string> getPurchasedProductsId();
}

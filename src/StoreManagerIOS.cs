/*
 * Implements IStoreManager with no behaviour: requests are ignored, no callback is ever raised, no
 * purchases are reported and the store reports itself available.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StoreManagerIOS : IStoreManager
{
	#region IStoreManager implementation

	public Action<IEnumerable<StoreProduct>> onProductListReceived { get; set; }

	public Action<string> onProductListRequestFailed { get; set; }

	public Action<string, string, string> onProductPurchased { get; set; }
	
	public Action<string, string, string> onProductRestored { get; set; }

	public Action<bool> onRestoreComplete { get; set; }

	public Action onPurchaseFailed { get; set; }

	public Action onPurchaseCanceled { get; set; }

	public void requestProducts (IEnumerable<string> productIds)
	{
	}

	public int getPurchasedProductsCount ()
	{
		return 0;
	}

	public void restoreProducts ()
	{
	}

	public void purchase(string productId, int quantity)
	{
	}

	public void consumeProduct (string productId)
	{
	}
	
	public void finishPendingTransaction (string transactionId)
	{
	}

	public void finishAllPendingTransactions ()
	{
	}

	public bool storeIsAvailable ()
	{
		// Always true, even though purchases and product requests do nothing.
		return true;
	}

	public IEnumerable<string> getPurchasedProductsId ()
	{
		return new List<string>();
	}
	#endregion

	public StoreManagerIOS()
	{
		initialize();
	}
	
	/// <summary>
	/// Runs shutdown when the garbage collector finalizes the instance; both shutdown and
	/// initialize have empty bodies.
	/// </summary>
	~StoreManagerIOS()
	{
		shutdown();
	}
	
	void initialize()
	{
	}

	void shutdown()
	{
	}

}

/*
 * Sits between the game and a platform store manager: product lists are cached by id and
 * forwarded, and every purchased or restored receipt goes to the payment verifier. The verifier's
 * result picks the public callback and decides whether the manager's transaction is finished.
 * Restores share a counter and a completion flag, so onRestoreComplete waits for all expected
 * verifications. Handlers are attached in the constructor and detached by shutdown.
 */
using System;
using System.Collections.Generic;

public class Store
{
	public System.Action<IEnumerable<StoreProduct>> onProductListReceived { get; set; }
	public System.Action onProductListReceivedFailed { get; set; }
	public System.Action onPurchaseFailed { get; set; }
	public System.Action onPurchaseCancel { get; set; }
	
	public System.Action<string, string> onPaymentVerified { get; set; }
	public System.Action<string, bool> onPaymentVerificationFailed { get; set; }

	public System.Action<string, string> onProductRestored { get; set; }
    public System.Action onRestoreComplete { get; set; } 

	
	
	IStoreManager storeManager_;
	IVerifyPaymentSender verifyPayment_;
	ILog log_;


	/// <summary>
	/// Product cache keyed by productIdentifier; the first product seen for an id is kept, and
	/// later ones with the same id are ignored.
	/// </summary>
	IDictionary<string, StoreProduct> products_ = new Dictionary<string, StoreProduct>();
	
	public Store(IStoreManager storeManager, IVerifyPaymentSender verifyPayment, ILog log)
	{
		storeManager_ = storeManager;
		verifyPayment_ = verifyPayment;
		log_ = log;

		setup();
	}
	
    /// <summary>
    /// Every handler attached here is detached in shutdown; the two lists must stay in step, or a
    /// handler stays attached after shutdown.
    /// </summary>
    void setup()
    {
        storeManager_.onProductPurchased += onProductPurchased;
        storeManager_.onPurchaseFailed += onProductPurchaseFailed;
        storeManager_.onPurchaseCanceled += onProductPurchaseCanceled;
		
		storeManager_.onProductListReceived += onProductList;
		storeManager_.onProductListRequestFailed += onProductListFail;
		
        storeManager_.onProductRestored += onProductRestoredHandler;
        storeManager_.onRestoreComplete += onRestoreCompleteHandle;

		verifyPayment_.onPaymentVerificationDone += onPaymentVerifiedHandler;
		verifyPayment_.onPaymentVerificationFailed += onPaymentVerifyFailedHandler;

    }

	/// <summary>
	/// Call when the Store is dropped; until then the manager and verifier hold references to this
	/// instance and keep invoking its handlers.
	/// </summary>
	public void shutdown()
	{
		storeManager_.onProductPurchased -= onProductPurchased;
        storeManager_.onPurchaseFailed -= onProductPurchaseFailed;
        storeManager_.onPurchaseCanceled -= onProductPurchaseCanceled;
		
		storeManager_.onProductListReceived -= onProductList;
		storeManager_.onProductListRequestFailed -= onProductListFail;

        storeManager_.onProductRestored -= onProductRestoredHandler;
        storeManager_.onRestoreComplete -= onRestoreCompleteHandle;        

		verifyPayment_.onPaymentVerificationDone -= onPaymentVerifiedHandler;
		verifyPayment_.onPaymentVerificationFailed -= onPaymentVerifyFailedHandler;
	}
	
	void onProductList(IEnumerable<StoreProduct> productList)
	{
		log_.Log("Product list received: ");
		
		foreach (var product in productList)
		{
			log_.Log(product.title + " " + product.formattedPrice);
			
			// Duplicate ids are skipped, so a repeated list neither throws from Add nor replaces
			// the cached entry. The full, unfiltered list is still forwarded below.
			if (!products_.ContainsKey(product.productIdentifier))
			{
				products_.Add(product.productIdentifier, product);
			}
		}
		
		if (onProductListReceived != null)
		{
			onProductListReceived(productList);
		}
		
	}
	
	void onProductListFail(string error)
	{
		log_.Log("Product list fail: " + error);
		
		if (onProductListReceivedFailed != null)
		{
			onProductListReceivedFailed();
		}
	}

    void onProductPurchased(string productId, string transactionId, string base64receipt)
    {
        log_.Log(string.Format("Product '{0}' purchased! Let's verify it.", productId));
		// The final false marks a plain purchase; the verification handlers cast their userData to
		// bool and take the restore path only when it is true.
		verifyPayment_.verifyPayment(base64receipt, transactionId, false);
    }

    void onProductPurchaseFailed()
    {
		if (onPurchaseFailed != null)
		{
			onPurchaseFailed();
		}
    }

    void onProductPurchaseCanceled()
    {
		if (onPurchaseCancel != null)
		{
			onPurchaseCancel();
		}
    }
	
	void onProductRestoredHandler(string productId, string transactionId, string base64Receipt)
	{
		log_.Log(string.Format("Product '{0}' restored!", productId));
		log_.Log("receipt: " + Utils.decodeBase64(base64Receipt));
        // Only restores reported before the manager signals completion add to the counter; after
        // that, the count taken in restore() stands.
        if (!isRestoreComplete)
            restoreProductsCounter++;
		verifyPayment_.verifyPayment(base64Receipt, transactionId, true);
	}
	
	/// <summary>
	/// isSuccess is not used. Example: with 0 cached purchases the counter is 0, so
	/// onRestoreComplete fires here; with 2 it stays 2 and fires only after the second verification
	/// result.
	/// </summary>
	void onRestoreCompleteHandle(bool isSuccess)
	{
		isRestoreComplete = true;
		processVerifyRestoredProduct(string.Empty);	
	}

    void onPaymentVerifiedHandler(string productId, string transactionId, object userData)
    {
		// userData is cast straight to bool, so a null or non-bool value throws here.
		bool isRestoring = (bool)userData;
		if (isRestoring)
		{
			if (onProductRestored != null)
			{
				onProductRestored(productId, transactionId);
			}	
			
			restoreProductsCounter--;
			processVerifyRestoredProduct(transactionId);
			// Restored transactions are finished only after verification succeeds; the failure
			// handler leaves them pending.
			storeManager_.finishPendingTransaction(transactionId);
		}
		else
		{
			if (onPaymentVerified != null)
				onPaymentVerified(productId, transactionId);
		
			storeManager_.finishPendingTransaction(transactionId);
		}
    }
    
    void onPaymentVerifyFailedHandler(string transactionId, bool recoverable, object userData)
    {
		bool isRestoring = (bool)userData;
		if (onPaymentVerificationFailed != null)
		{
			onPaymentVerificationFailed(transactionId, recoverable);
		}
		
		// A failed restore still lowers the counter so the restore can complete, but its
		// transaction is not finished.
		if (isRestoring)
		{
			restoreProductsCounter--;
			processVerifyRestoredProduct(transactionId);	
		}
		else
		{
			// if failed but recoverable - we can try check payment again later
			if (!recoverable)
			{
				storeManager_.finishPendingTransaction(transactionId);
			}
		}
	}
	
	/// <summary>
	/// Outstanding restore verifications: set from the manager's purchase count in restore() and
	/// lowered by each verification result.
	/// </summary>
	int restoreProductsCounter;
	bool isRestoreComplete;

	/// <summary>
	/// Fires when the counter is at or below zero and completion has been signalled; every call
	/// meeting that fires it again. transactionId is unused.
	/// </summary>
	void processVerifyRestoredProduct(string transactionId)
	{
		if (restoreProductsCounter <= 0 && isRestoreComplete && onRestoreComplete != null)
		{
			onRestoreComplete();
		}
	}

	/// <summary>
	/// Case-insensitive linear scan, so "Gold" finds an entry keyed "gold". Returns null when
	/// nothing matches and throws if productId is null.
	/// </summary>
	public StoreProduct productById(string productId)
    {
		if (products_ != null)
		{
	        foreach (var keyValue in products_)
	        {
	            if (keyValue.Key.ToLower() == productId.ToLower())
	            {
	                return keyValue.Value;
	            }
	        }
		}
		
        return null;
    }

    public IEnumerable<StoreProduct> productsList()
    {
        // This is the dictionary's live Values view, so it reflects products cached after the
        // call.
        return products_.Values;
    }

    public void requestProducts(IEnumerable<string> productIds)
    {
        storeManager_.requestProducts(productIds);
    }

    public void purchase(string productId)
    {
        storeManager_.purchase(productId, 1);
    }
    
    public void restore()
    {
		// Reset before calling the manager, because a manager may report completion during
		// restoreProducts itself.
		isRestoreComplete = false;
		restoreProductsCounter = storeManager_.getPurchasedProductsCount();
        storeManager_.restoreProducts();
    }
    
    public void consume(string productId)
    {
        storeManager_.consumeProduct(productId);
    }
	
	public bool storeIsAvailable()
	{
		return storeManager_.storeIsAvailable();
	} 
	
	public IEnumerable<string> getPurchasedProducts()
	{
		return storeManager_.getPurchasedProductsId();
	}

	public void Create()
	{
	}

}

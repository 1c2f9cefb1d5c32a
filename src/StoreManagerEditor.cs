/*
 * Simulates the store in the Unity editor without contacting any service. The class is not a
 * MonoBehaviour, so it creates a shared component on demand to run coroutines. A product request
 * answers after three seconds with a fixed list, and a purchase reports success after three
 * seconds. Restore, consume and transaction calls do nothing, and the store always reports itself
 * available with no purchases.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StoreManagerEditorComponent : MonoBehaviour
{

}

public class StoreManagerEditor : IStoreManager 
{
	static StoreManagerEditorComponent storeObj_;
	static StoreManagerEditorComponent storeObj
	{
		get
		{
            // Unity's overloaded null check treats a destroyed component as null, so a new
            // "StoreManager" object is made once the old one is gone; the static reference is
            // shared by all instances.
            if (storeObj_ == null)
                storeObj_ = new GameObject("StoreManager").AddComponent<StoreManagerEditorComponent>();
            return storeObj_;
		}
	}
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
        // The requested ids are ignored; the same list is always returned.
        storeObj.StartCoroutine(requestProductsCoroutine());
	}
	
	IEnumerator requestProductsCoroutine()
	{
		yield return new WaitForSeconds(3);
		List<StoreProduct> productList = new List<StoreProduct>();
		// Fourteen products are built; only productIdentifier and formattedPrice are set, each id
		// being the value from iOSUtils, a dot and a fixed suffix.
		StoreProduct product = new StoreProduct();
       
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".1000souls";
		product.formattedPrice = "33 rub.";
        productList.Add(product);

		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".5000souls";
		product.formattedPrice = "66 rub.";
        productList.Add(product);

		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".10000souls";
		product.formattedPrice = "99 rub.";
		productList.Add(product);

		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".15000souls";
		product.formattedPrice = "189 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".20000souls";
		product.formattedPrice = "329 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".SoulsDiscount";
		product.formattedPrice = "300 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".LevelsPack_Desert";
		product.formattedPrice = "33 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".LevelsPack_Frost";
		product.formattedPrice = "33 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".LevelsPack_Volcano";
		product.formattedPrice = "33 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".LevelsPack_Desert_Frost";
		product.formattedPrice = "33 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".LevelsPack_Frost_Volcano";
		product.formattedPrice = "33 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
        product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".LevelsPack_Desert_Frost_Volcano";
		product.formattedPrice = "33 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
		product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".LevelsPack_Volcano_Jungle";
		product.formattedPrice = "33 rub.";
		productList.Add(product);
		
		product = new StoreProduct();
		product.productIdentifier = iOSUtils.GetCFBundleVersion() + ".LevelsPack_Jungle";
		product.formattedPrice = "33 rub.";
		productList.Add(product);			
					    
		// onProductListRequestFailed is never raised here.
		if (onProductListReceived != null)
			onProductListReceived(productList);
	}

	/// <summary>
	/// Neither restored products nor onRestoreComplete are reported, so a restore through Store
	/// gets no completion.
	/// </summary>
	public void restoreProducts ()
	{
	}
	
	public int getPurchasedProductsCount ()
	{
		return 0;
	}

	public void purchase(string productId, int quantity)
	{
        // Every purchase succeeds; failure and cancel callbacks are never raised.
        storeObj.StartCoroutine(purchaseCoroutine(productId));
	}
	
	IEnumerator purchaseCoroutine(string productId)
	{
		yield return new WaitForSeconds(3);
		if (onProductPurchased != null)
            onProductPurchased(productId, string.Empty, string.Empty);
	}

	public void finishPendingTransaction (string transactionId)
	{
	}

	public void consumeProduct (string productId)
	{
	}

	public bool storeIsAvailable ()
	{
		return true;
	}

	public IEnumerable<string> getPurchasedProductsId ()
	{
        return new List<string>();
	}
	#endregion
}

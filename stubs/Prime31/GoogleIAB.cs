// Stand-in for the Prime31 Google In-App Billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): answers unpaid.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class GooglePurchase
{
	public string productId;
	public string orderId;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public string price;
}

// The plug-in's events; the stand-in raises them during the call that causes them.
public static class GoogleIABManager
{
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void raiseBillingNotSupported(string error) { if (billingNotSupportedEvent != null) billingNotSupportedEvent(error); }
	internal static void raiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
	internal static void raiseQueryInventoryFailed(string error) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error); }
	internal static void raisePurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
	internal static void raisePurchaseSucceeded(GooglePurchase purchase, bool awaitingVerification)
	{
		if (awaitingVerification && purchaseCompleteAwaitingVerificationEvent != null)
			purchaseCompleteAwaitingVerificationEvent(purchase.originalJson, purchase.signature);
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
	}
}

// No payment can be made here: every purchase fails unless a test has called TestOnly_CompleteNextPurchase.
public static class GoogleIAB
{
	static bool bound_;
	static bool autoVerify_ = true;
	static bool completeNext_;
	static bool signNext_ = true;
	static int orders_;
	static Dictionary<string, GooglePurchase> owned_ = new Dictionary<string, GooglePurchase>();

	public static void init(string publicKey) { bound_ = true; }

	public static void unbindService() { bound_ = false; }

	public static void enableLogging(bool shouldEnable) { }

	public static void setAutoVerifySignatures(bool shouldVerify) { autoVerify_ = shouldVerify; }

	public static void queryInventory(string[] skus)
	{
		if (!bound_) { GoogleIABManager.raiseQueryInventoryFailed("billing service is not bound"); return; }
		var infos = new List<GoogleSkuInfo>();
		foreach (var sku in skus)
		{
			int sum = 0;
			foreach (char c in sku) sum += c;
			// Prices are made up rather than fetched from Google Play: the digit is the sum of the
			// SKU's character codes modulo 10, so "ab" (97 + 98 = 195) costs "$5.99".
			infos.Add(new GoogleSkuInfo { productId = sku, title = sku, description = sku, price = string.Format("${0}.99", sum % 10) });
		}
		GoogleIABManager.raiseQueryInventorySucceeded(new List<GooglePurchase>(owned_.Values), infos);
	}

	public static void purchaseProduct(string sku)
	{
		if (!bound_) { GoogleIABManager.raisePurchaseFailed("billing service is not bound"); return; }
		if (owned_.ContainsKey(sku)) { GoogleIABManager.raisePurchaseFailed("item already owned: " + sku); return; }
		// Without a pending test hook the purchase fails at once and no payment dialog appears,
		// where the plug-in opens Google Play's purchase flow.
		if (!completeNext_) { GoogleIABManager.raisePurchaseFailed("payment not made: " + sku); return; }
		completeNext_ = false;
		bool signed = signNext_;
		signNext_ = true;
		string orderId = string.Format("GPA.0000-0000-0000-{0:00000}", ++orders_);
		string json = string.Format("{{\"orderId\":\"{0}\",\"productId\":\"{1}\",\"purchaseTime\":{2},\"purchaseState\":0,\"purchaseToken\":\"{3}\"}}",
			orderId, sku, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Guid.NewGuid().ToString("N"));
		// The signature is the Base64 SHA-256 hash of the JSON, not an RSA signature from Google
		// Play, and it is empty for an unsigned test purchase.
		var purchase = new GooglePurchase { productId = sku, orderId = orderId, originalJson = json,
			signature = signed ? Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json))) : "" };
		owned_[sku] = purchase;
		GoogleIABManager.raisePurchaseSucceeded(purchase, !autoVerify_);
	}

	public static void consumeProduct(string sku) { owned_.Remove(sku); }

	public static void consumeProducts(string[] skus) { foreach (var sku in skus) consumeProduct(sku); }

	// Test hooks (not plug-in API): the next purchaseProduct completes and stays owned until consumed.
	public static void TestOnly_CompleteNextPurchase() { completeNext_ = true; }

	// As TestOnly_CompleteNextPurchase, but the purchase comes without a signature, as a forged one does.
	public static void TestOnly_CompleteNextPurchaseUnsigned() { completeNext_ = true; signNext_ = false; }

	// Raises billingNotSupportedEvent as the plug-in does on a device without billing.
	public static void TestOnly_BillingNotSupported(string message) { GoogleIABManager.raiseBillingNotSupported(message); }

	// Forgets owned purchases and a pending TestOnly_CompleteNextPurchase.
	public static void TestOnly_Reset() { owned_.Clear(); completeNext_ = false; signNext_ = true; }
}

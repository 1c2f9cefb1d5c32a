/*
 * Connects a store backend to the game's shop. It reads the shop stands from a JSON resource, asks
 * the store for their product details, and re-raises the store's callbacks as its own events after
 * passing them through HomeThreadHelper.execute. AttachToStore must be called before any store
 * callback reaches this class, and DetachFromStore removes the same handlers. Verified and
 * restored payments are matched to a stand by case-insensitive id and handed to the
 * PurchaseProcessor; consumable stands are then consumed through the store. Statistics for
 * purchases are sent from virtual methods that subclasses can override.
 */
using System;
using System.Collections.Generic;

public class ShopController
{
	const string shopStandsListPath = "Shop/shop";
	
	Store store;
	PurchaseProcessor currentPurchaseProc;

	// Events:
	public Action<bool> onProductsListReceive;
	public Action onPaymentVerified;
	public Action<bool> onPaymentVerifiedFailed;
	public Action onPurchaseFail;
	public Action onRestored;
	public Action onPurchaseCancel;

	public ShopController(Store store_, PurchaseProcessor purchaseProcessor)
	{
		store = store_;
		currentPurchaseProc = purchaseProcessor;
	}

	/// <summary>
	/// Shared by all instances and read from the resource once, on first access.
	/// </summary>
	static Stands stands_ = null;
	static Stands stands
	{
		get
		{
			if (stands_ == null)
			{
				stands_ = GetStands();
			}
			return stands_;
		}
	}


	static Stands GetStands()
	{
		Stands deserializedStands = ResourcesJSonDeserializer.ReadJSonFromFile<Stands>(shopStandsListPath);

		// Each stand keeps its JSON id in identInternal, and ident gets the bundle version as a
		// prefix, so version 12 and id gold become 12.gold. Every store request and lookup below
		// uses this prefixed id.
		Array.ForEach(deserializedStands.stands, 
			delegate (ShopStand stand)
			{
				stand.identInternal = stand.ident;
				stand.ident = string.Format("{0}.{1}", iOSUtils.GetCFBundleVersion(), stand.ident);
			});

		return deserializedStands;
	}

	
	
	public void AttachToStore()
	{
		store.onProductListReceived += onListReceived;
		store.onProductListReceivedFailed += onListReceivedFail;
		store.onPaymentVerified += onPaymentVerifiedSuccess;
		store.onPaymentVerificationFailed += onPaymentVerifiedFail;
		store.onProductRestored += onProductRestored;
		store.onRestoreComplete += onRestoreComplete;
		store.onPurchaseFailed += onPurchaseFailed;
		store.onPurchaseCancel += onPurchaseCanceled;
	}

	public void DetachFromStore()
	{
		store.onProductListReceived -= onListReceived;
		store.onProductListReceivedFailed -= onListReceivedFail;
		store.onPaymentVerified -= onPaymentVerifiedSuccess;
		store.onPaymentVerificationFailed -= onPaymentVerifiedFail;
		store.onProductRestored -= onProductRestored;
		store.onRestoreComplete -= onRestoreComplete;
		store.onPurchaseFailed -= onPurchaseFailed;
		store.onPurchaseCancel -= onPurchaseCanceled;
	}

	public List<ShopStand> GetAllStands()
	{
		return new List<ShopStand>(stands.stands);
	}

	public List<ShopStand> GetStandsByType(StandType type)
	{
		return new List<ShopStand>(Array.FindAll (stands.stands, delegate (ShopStand stand){ return stand.type == type; }));
	}

	public void RequestProductsFromStore()
	{				
		//maybe we already know all products details
		IEnumerable<StoreProduct> products = store.productsList();
		// If the store's product list already has at least one entry, that list is passed on at
		// once; otherwise the prefixed ids of all stands are requested.
		products.GetEnumerator().Reset();
		bool hasProducts = products.GetEnumerator().MoveNext();
		if (hasProducts)
		{
			onListReceived(products);
			return;
		}
		else
		{			
			List<ShopStand> allStands = GetAllStands();
			store.requestProducts(allStands.ConvertAll(delegate (ShopStand stand){ return stand.ident; }));
		}
	}

	public string GetPrice(string ident)
	{		
		StoreProduct p = store.productById(ident);
		// Returns the literal text Unknown when the store has no product with this id.
		return p == null ? "Unknown" : p.formattedPrice;
	}

	public void Purchase(string productId)
	{
		store.purchase(productId);
	}

	public void Restore()
	{
		store.restore();
	}

	// Callbacks		
	void onListReceived(IEnumerable<StoreProduct> products)
	{
		HomeThreadHelper.execute(product =>
		{	

			// Success is reported before any products are consumed.
			if (onProductsListReceive != null)
			{
				onProductsListReceive(true);
			}

			IEnumerable<string> purchasedProducts = store.getPurchasedProducts();
			//do not use storekit consuming mechanism for iOS
			string storekitConsumes_Hack = String.Empty;
			// Purchased ids that belong to consumable stands are joined into one string with a
			// semicolon after each id, such as a;b;. That string goes to store.consume in a single
			// call, and nothing is consumed when no id matches.
			foreach(string productId in purchasedProducts)
			{
				ShopStand p = Array.Find(stands.stands,	delegate (ShopStand stand){ return stand.ident.ToLower() == productId.ToLower();});
				if (p != null && p.isConsume)
				{
					storekitConsumes_Hack += (productId + ";");
				}
			}
			
			if (storekitConsumes_Hack != String.Empty)
			{
				store.consume(storekitConsumes_Hack);
			}
		}, null);
	}

	void onListReceivedFail()
	{
		HomeThreadHelper.execute(product =>
		{          
			if (onProductsListReceive != null)
			{
				onProductsListReceive(false);
			}
		}, null);
	}

	void onPaymentVerifiedSuccess(string productId, string transactionId)
	{
		HomeThreadHelper.execute(product =>
		{
			// The matched stand goes to ProceedPurchase with false, which marks a new purchase
			// rather than a restore. If the stand is consumable, it is consumed afterwards.
			if (currentPurchaseProc != null)
			{
				ShopStand s = Array.Find(stands.stands,	delegate (ShopStand stand){ return stand.ident.ToLower() == productId.ToLower();});
				if (s != null)
				{
					currentPurchaseProc.ProceedPurchase(s, false);
					if (s.isConsume)
					{
						store.consume(s.ident);
					}
				}
			}
			
			// onPaymentVerified and the statistics run even when no processor is set or no stand
			// matches.
			if (onPaymentVerified != null)
			{
				onPaymentVerified();
			}

			stat_InappStat(productId);
		}, null);
	}

	void onPaymentVerifiedFail(string transactionId, bool recoverable)
	{
		HomeThreadHelper.execute(product =>
		{
			if (onPaymentVerifiedFailed != null)
			{
				onPaymentVerifiedFailed(recoverable);
			}

			// Only failures that cannot be recovered get a separate statistics event.
			if (!recoverable)
			{
				stat_InappPirates();
			}
		}, null);
	}

	void onProductRestored(string productId, string transactionId)
	{		
		HomeThreadHelper.execute(product =>
		{
			if (currentPurchaseProc != null)
			{
				// A restore passes true to ProceedPurchase; nothing is consumed and no statistics
				// are sent here.
				currentPurchaseProc.ProceedPurchase(Array.Find(stands.stands, 
				         delegate (ShopStand stand){ return stand.ident.ToLower() == productId.ToLower();}), true);
			}
		}, null);
	}

	void onRestoreComplete()
	{
		HomeThreadHelper.execute(product =>
		{
			if (onRestored != null)
			{
				onRestored();
			}
		}, null);
	}

	void onPurchaseFailed()
	{
		HomeThreadHelper.execute(product =>
		{
			if (onPurchaseFail != null)
			{
				onPurchaseFail();
			}

			stat_InappFail();
		}, null);
	}

	void onPurchaseCanceled()
	{
		HomeThreadHelper.execute(product =>
		{
			if (onPurchaseCancel != null)
			{
				onPurchaseCancel();
			}

			stat_InappCancel();
		}, null);
	}




	protected virtual void stat_InappStat(string productId)
	{
		Flurry.FlurrySendEvent(Flurry.FlurryEvents.RealMoneySpent, new string[] { "id", productId });
		// Both counters are increased before the event is built, so the event reads the values
		// that include this purchase.
		StatisticsController.instance.addOtherCounter(productId, 1);
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.InappCount, 1);

		// Only the whole days of total play time are counted, so 2 days and 5 hours gives 2.
		int daysPlayed = StatisticsController.instance.totalPlayTime.Days;
		Stat.instance.sendEvent(new StatEvent("payments:revenue.inapp",
		                                      StatisticsController.instance.LevelsOpenCount(), 
		                                      productId,
		                                      StatisticsController.instance.getCounterValue(productId), 
		                                      StatisticsController.instance.getCounterValue(StatisticsController.Counters.InappCount) == 1 ? "1" : string.Empty,
		                                      daysPlayed, 1, false));
	}

	protected virtual void stat_InappFail()
	{
		Stat.instance.sendEvent(new StatEvent("payments:inappFail", StatisticsController.instance.LevelsOpenCount(), string.Empty, string.Empty, string.Empty, string.Empty, 1, false));
	}

	protected virtual void stat_InappCancel()
	{
		Stat.instance.sendEvent(new StatEvent("payments:inappCancel", StatisticsController.instance.LevelsOpenCount(), string.Empty, string.Empty, string.Empty, string.Empty, 1, false));
	}

	protected virtual void stat_InappPirates()
	{
		Stat.instance.sendEvent(new StatEvent("payments:inappPirates", StatisticsController.instance.LevelsOpenCount(), string.Empty, string.Empty, string.Empty, string.Empty, 1, false));
	}

	/// <summary>
	/// Matches the resource's top-level JSON object, whose stands field holds the array.
	/// </summary>
	class Stands
	{
		public ShopStand[] stands;
	}
}

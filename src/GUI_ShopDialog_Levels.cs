/*
 * Drives the GUI_ShopDialog on the same object to sell level regions. Show subscribes the handlers
 * and refreshes after one second, and Hide unsubscribes them. The predicate keeps only products
 * whose first region is the first region not yet bought, so one region is on sale at a time. After
 * a purchase, restore or souls-shop close, OnProductPurchase either starts play when no region is
 * left unbought or refreshes the list.
 */
using UnityEngine;
using System.Collections;

public class GUI_ShopDialog_Levels : MonoBehaviour {
	public GUI_NinePath_Button restoreButton;

	private GUI_ShopDialog_Souls soulsShopDialog;
	private GUI_ShopDialog shopDialog_;
	/// <summary>
	/// Stored by ShowCoroutine and passed to MoveToObjectByLevelName once the products load.
	/// </summary>
	private string _tempScrollToLevel = string.Empty;

	/// <summary>
	/// The first access calls SetUp, so the dialog's ShopController exists before Show, Hide or
	/// Restore touch shopDialog.shop.
	/// </summary>
	private GUI_ShopDialog shopDialog {
		get {
			if (shopDialog_ == null) {
				shopDialog_ = GetComponent<GUI_ShopDialog>();
				shopDialog_.SetUp(StandType.Levels, new PurchaseProcessor());
			}

			return shopDialog_;
		}
	}

	void Start () {
		restoreButton.onClick += Restore;
	}

	public void Show(string scrollToLevel) {
		shopDialog.AttachToShop();
		shopDialog.onBeforeRefresh += onBeforeRefresh;
		shopDialog.showProductPredicate = GetCurrentRegionsForSale;
		shopDialog.shop.onPaymentVerified += OnProductPurchase;
		shopDialog.ClearList();

		gameObject.SetActive(true);
		StartCoroutine(ShowCoroutine(scrollToLevel));
	}

	private IEnumerator ShowCoroutine(string scrollToLevel)
	{
		_tempScrollToLevel = scrollToLevel;
		// Waits one second after activation before requesting products.
		yield return new WaitForSeconds(1.0f);
		shopDialog.RefreshStands();
	}

	public void Hide() {
		shopDialog.DetachFromShop();

		shopDialog.onBeforeRefresh -= onBeforeRefresh;
		shopDialog.shop.onPaymentVerified -= OnProductPurchase;
	}

	public void OnProductPurchase() {
		// When no region is left unbought, the whole set is owned and play starts. Otherwise the
		// list is refreshed to show the next region.
		if (TheGame.instance.GetAllUnbuyingRegions().Length == 0) {
			// оплатили все
			GUI_MainScene.instance.Play();
		} else {
			shopDialog.RefreshStands();
		}
	}

    /// <summary>
    /// Moves the list right by its collider width, scrolls to item 0 and tweens the list back to
    /// its parent's position, which produces a slide-in.
    /// </summary>
    void MoveToObjectByLevelName(string levelName, float duration = 0)
    {
        var index = 0;
        var scrollList = shopDialog.scrollList;

        scrollList.transform.Translate(scrollList.GetComponent<BoxCollider>().size.x, 0f, 0f);
        scrollList.ScrollToItem(index, duration * 2);
        iTween.MoveTo(scrollList.gameObject, iTween.Hash("position", scrollList.transform.parent.position, "time", duration, "easetype", iTween.EaseType.easeOutQuad));

    }
	/// <summary>
	/// A product without regions is never shown. For example, if the first unbought region is R1, a
	/// product whose regions start with R1 passes, and one starting with R2 does not.
	/// </summary>
	protected bool GetCurrentRegionsForSale(ShopStand product) {
		if (product.regions == null || product.regions.Length == 0) {
			return false;
		}

		var firstRegionName = getFirstUnbuyingRegion();

		if (!string.IsNullOrEmpty(firstRegionName)) {
			return product.regions[0] == firstRegionName;
		}

		return false;
	}

	/// <summary>
	/// Returns an empty string when the list is null or empty, which makes the predicate reject
	/// every product.
	/// </summary>
	private string getFirstUnbuyingRegion() {
		string firstRegionName = string.Empty;
		
		GameObjectsLibrary.RegionMeta[] regionsForSale = TheGame.instance.GetAllUnbuyingRegions();
		
		if (regionsForSale != null && regionsForSale.Length > 0) {
			firstRegionName = regionsForSale[0].regionName;
		}

		return firstRegionName;
	}

	/// <summary>
	/// Subscribed before each refresh. Whichever result arrives first removes both handlers, so no
	/// stale handler survives to the next refresh.
	/// </summary>
	private void onBeforeRefresh() {
        shopDialog.onProductsLoad += OnProductsLoad;
		shopDialog.onProductsLoadFail += onProductsLoadFail;
	}

	private void OnProductsLoad() {
		shopDialog.onProductsLoadFail -= onProductsLoadFail;
        shopDialog.onProductsLoad -= OnProductsLoad;
		transform.FindChild("MapsScroller").rotation = Quaternion.Euler(90, 0, 0);
        // Both branches give 0.5 s.
        MoveToObjectByLevelName(_tempScrollToLevel, _tempScrollToLevel == string.Empty ? 0.5f : 0.5f);

        var scrollList = shopDialog.scrollList;

        // A lone item is placed at the list's local origin.
        if (scrollList.Count == 1)
        {
            scrollList.GetItem(0).transform.localPosition = Vector3.zero;
        }

	}

	/// <summary>
	/// Waits 0.5 s, checks the connection, and on success counts an initial restore in the
	/// statistics before restoring.
	/// </summary>
	private IEnumerator firstRestore() {
		yield return new WaitForSeconds(0.5f);
		
		var internetChecker = new InternetChecker(TheGame.httpClient);
		
		internetChecker.CheckConnection((answer) => {
			HomeThreadHelper.execute(obj => {
				if(answer){
					StatisticsController.instance.addOtherCounter(StatisticsController.Counters.InitialRestore, 1);
					Restore();
				}
			});
		});
	}

	private void onProductsLoadFail() {
		shopDialog.onProductsLoadFail -= onProductsLoadFail;
        shopDialog.onProductsLoad -= OnProductsLoad;
		var messageDialog = Dialog_Message.OpenNewDialog("[Shop/Message/TitleAppleProblem]", "[Shop/Message/DescriptionAppleProblem]", Dialog_Message.ButtonMode.Close);
		
		if (messageDialog != null) {
			// Closing this error dialog starts play.
			messageDialog.onClose += messageDialogClose;
		}
	}

	private void messageDialogClose() {
		GUI_MainScene.instance.Play();
	}

	private void Restore() {
		var internetChecker = new InternetChecker(TheGame.httpClient);
		
		internetChecker.CheckConnection((answer) => {
			HomeThreadHelper.execute(obj => {
				if(answer){
					// Input stays blocked until RestoreComplete, which also removes itself from
					// onRestored.
					shopDialog.disableUserInput();
					shopDialog.shop.onRestored += RestoreComplete;
					shopDialog.shop.Restore();
				}else{
					Dialog_Message.OpenNewDialog("[Shop/Message/TitleAppleProblem]", "[Shop/Message/DescriptionAppleProblem]", Dialog_Message.ButtonMode.Close);
				}
			});
		});
	}
	
	private void RestoreComplete() {
		shopDialog.enableUserInput();
		shopDialog.shop.onRestored -= RestoreComplete;

		OnProductPurchase();
	}

	/// <summary>
	/// Editor context-menu action that clears the bought regions and saves storage.
	/// </summary>
	[ContextMenu("Remove levels")]
	void RemoveLevels() {
		StatisticsController.instance.sharedData.BuyingRegions.Clear();
		StatisticsController.instance.saveStorage();
	}
	
	public void addSoulsButton(){
		if(TheGame.store.storeIsAvailable()){
			BackButton.instance.isEnable = false;
			soulsShopDialog = GUI_ShopDialog_Souls.instance;
			// Detaches this dialog's shop while the souls shop is open, so only that shop handles
			// store events. soulsWindowClosed reattaches it and re-checks the regions.
			shopDialog.DetachFromShop();
			soulsShopDialog.onClosed += soulsWindowClosed;
			soulsShopDialog.Show(true);
		}else{
			var messageDialog = Dialog_Message.OpenNewDialog("[Message/Android/Title]", "[Message/Android/PlayMarketError]", Dialog_Message.ButtonMode.Close);
		}
	}
	
	private void soulsWindowClosed(){
		soulsShopDialog.onClosed -= soulsWindowClosed;
		shopDialog.AttachToShop();
		OnProductPurchase();
	}
}

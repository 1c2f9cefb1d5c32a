/*
 * Runs a store product list. SetUp must come first because it creates the ShopController that
 * every other method uses. AttachToShop and DetachFromShop add and remove the payment handlers.
 * RefreshStands blocks input and requests products, and a one-shot handler fills the scroll list
 * with stands of the requested type. Blocking input shows an activity indicator, disables the back
 * button and fades the screen. Each purchase outcome, and any primary mouse press in Update, lifts
 * the block again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUI_ShopDialog : MonoBehaviour {
	public UIScrollList scrollList;
	public Action onProductsLoad;
	public Action onProductsLoadFail;
	public Action onBeforeRefresh;
	public Func<ShopStand, bool> showProductPredicate;

	/// <summary>
	/// Chosen in SetUp. It filters both GetStandsByType and the type check in RefreshStandsList.
	/// </summary>
	protected StandType requestedProductsType;

	/// <summary>
	/// When false, disableUserInput returns at once, so nothing is ever blocked.
	/// </summary>
	public bool isInputDisabled = true;
	public ShopController shop;
	
	/// <summary>
	/// Set by disableUserInput and cleared by enableUserInput. Update reads it to lift the block on
	/// a press.
	/// </summary>
	bool windowIsDisable = false;

	public void SetUp(StandType _requestedProductsType, PurchaseProcessor purchaseProcessor) {
		requestedProductsType = _requestedProductsType;
		shop = new ShopController(TheGame.store, purchaseProcessor);
	}

	public void AttachToShop() {
		shop.AttachToStore();
		shop.onPaymentVerified += HandlePaymentVerified;
		shop.onPaymentVerifiedFailed += HandlePaymentVerifiedFail;
		shop.onPurchaseFail += HandlePurchaseFail;
		shop.onPurchaseCancel += HandlePurchaseCancel;
	}

	public void DetachFromShop() {
		shop.DetachFromStore();

		shop.onPaymentVerified -= HandlePaymentVerified;
		
		shop.onPaymentVerifiedFailed -= HandlePaymentVerifiedFail;

		shop.onPurchaseFail -= HandlePurchaseFail;

		shop.onPurchaseCancel -= HandlePurchaseCancel;
	}

	public void RefreshStands() {
		// Only logs, then carries on with the request.
		if(scrollList == null)
		{
	        Debug.LogError("ScrollList is empty!");
		}

		if (onBeforeRefresh != null) {
			onBeforeRefresh();
		}

		disableUserInput();
		// The handler removes itself on its first callback, so each refresh consumes exactly one
		// list response.
		shop.onProductsListReceive += HandleShopProductListRequest;
        shop.RequestProductsFromStore();
    }

	/// <summary>
	/// Rebuilds the list from scratch. A product is kept when its type matches and the predicate,
	/// if set, returns true. A null predicate keeps every matching product.
	/// </summary>
	protected virtual void RefreshStandsList(List<ShopStand> products) {
		ClearList();
		
		for (var i = 0; i < products.Count; i++) {
			if (products[i].type == requestedProductsType) {
				if (showProductPredicate != null && !showProductPredicate(products[i])) {
					continue;
				}
				
				var productCell = GUI_ShopStand.CreateStand(products[i], shop, this);
				
                scrollList.AddItem(productCell.gameObject);
            }
        }
    }

	public void ClearList() {
		if (scrollList != null) {
			scrollList.ClearList(true);
		}
	}

	public void disableUserInput(bool setActivIndicator = true){
		if(!isInputDisabled)
			return;

		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator();
		windowIsDisable = true;
		BackButton.instance.isEnable = false;
		Fader.instance.FadeIn(0.1f, 0.3f, iTween.EaseType.linear, true);
	}

	public void enableUserInput(){
		windowIsDisable = false;
		Handheld.StopActivityIndicator();
		BackButton.instance.isEnable = true;
		Fader.instance.FadeOut(0.1f);
	}

	private void HandleShopProductListRequest(bool isSuccess) {
		shop.onProductsListReceive -= HandleShopProductListRequest;
		// Input is re-enabled before the success or failure branch, so a failed load never leaves
		// the screen blocked.
		enableUserInput();

		if (isSuccess) {
			RefreshStandsList(shop.GetStandsByType(requestedProductsType));

			if (onProductsLoad != null) {
				onProductsLoad();
			}

		} else if (onProductsLoadFail != null) {
			onProductsLoadFail();
		}
	}

	private void HandlePaymentVerified() {
		enableUserInput();
	}

	private void HandlePaymentVerifiedFail(bool recoverable) {
		enableUserInput();

		// The recoverable flag picks between two message pairs.
		if (recoverable) {
			Dialog_Message.OpenNewDialog("[Shop/Message/TitleConnectProblem]", "[Shop/Message/DescriptionConnectProblem]", Dialog_Message.ButtonMode.Close);
		} else {
			Dialog_Message.OpenNewDialog("[Shop/Message/TitlePirates]", "[Shop/Message/DescriptionPirates]", Dialog_Message.ButtonMode.Close);
		}
	}

	private void HandlePurchaseFail() {
		enableUserInput();
		
		Dialog_Message.OpenNewDialog("[Shop/Message/TitleAppleProblem]", "[Shop/Message/DescriptionAppleProblem]", Dialog_Message.ButtonMode.Close);
	}

	private void HandlePurchaseCancel() {
		enableUserInput();
	}

	void Update () {
		// Any primary press while blocked ends the block, even if the store has not answered yet.
		if(Input.GetMouseButton(0)){
			if(windowIsDisable){
				enableUserInput();
			}
		}
	}
}

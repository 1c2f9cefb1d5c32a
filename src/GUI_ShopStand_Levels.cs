/*
 * Shows a level-pack product with a localized title and description, images chosen by the
 * product's internal id, a store price and a souls price. Buying with souls opens the product's
 * regions directly, without the store.
 */
using UnityEngine;

public class GUI_ShopStand_Levels : GUI_ShopStand {
	public PackedSprite[] images;
	private GUI_NinePath_Button soulsButton_;
	
	private GUI_NinePath_Button soulsButton {
		get {
			if (soulsButton_ == null) {
				soulsButton_ = Utils.bindObject<GUI_NinePath_Button>("BuyButtonSouls", transform);
			}
			
			return soulsButton_;
		}
	}
	
	public override void UpdateStand() {
        // The localization keys are built from identInternal.
        GetComponent<MissionParser>().setString(new string[] {string.Format("[InGameShop/{0}/Title]", product.identInternal), string.Format("[InGameShop/{0}/Description]", product.identInternal)});
		// Each image is active only if it has an animation named after identInternal, so one
		// prefab can serve several products.
		if (images != null) {
			for (var i = 0; i < images.Length; i++) {
				var anim = images[i].GetAnim(product.identInternal);
				
				if (anim != null) {
					images[i].gameObject.SetActive(true);
					images[i].PlayAnim(anim);
				} else {
					images[i].gameObject.SetActive(false);
				}
			}
		}
		
		buyButton.label = shop.GetPrice(product.ident);
		buyButton.updateButton();
			
		// Enabled only when the souls balance covers the price. For example, 300 souls against a
		// price of 500 gives a disabled button.
		soulsButton.buttonEnable = StatisticsController.instance.Souls >= product.souls;
		soulsButton.label = product.souls.ToString();
		soulsButton.updateButton();
		soulsButton.onClick += buyForSouls;
	}
	
	private void buyForSouls(){
		var pRegs = product.regions;
		// Adds only regions not already in the opened list, so no region is added twice.
		for(var i = 0; i < pRegs.Length; i++){
			if(!StatisticsController.instance.containValueInList(StatisticsController.Lists.RegionsOpened, pRegs[i])){
				StatisticsController.instance.addToList(StatisticsController.Lists.RegionsOpened, pRegs[i]);
			}
		}
		StatisticsController.instance.Souls -= product.souls;
		StatisticsController.instance.saveStorage();
		// After saving, the levels dialog on the parent re-checks the regions, which can start
		// play.
		parentDialog.GetComponent<GUI_ShopDialog_Levels>().OnProductPurchase();
	}
	
	protected override GameObject GetBuyButton() {
		return transform.FindChild("BuyButton").gameObject;
	}
	
	protected override void BuyButtonClick() {
		// Blocks the dialog's input until one of its purchase handlers re-enables it.
		parentDialog.disableUserInput(false);
		shop.Purchase(product.ident);
	}
}

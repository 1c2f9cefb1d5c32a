/*
 * Shows the single discounted souls offer that GUI_ShopDialogSoulsDiscount binds. A purchase
 * starts only after a connection check and a store-availability check. While the purchase is
 * pending, a spinner icon shows and the button is disabled with an empty label.
 */
using System;
using UnityEngine;

public class GUI_ShopStand_SoulsDiscount : GUI_ShopStand {
	private PackedSprite standIcon_;

	private PackedSprite standIcon {
        get {
            if (standIcon_ == null) {
                standIcon_ = Utils.bindObject<PackedSprite>("TwistingSouls_Small", transform);
            }

            return standIcon_;
        }
    }
    
    public override void UpdateStand(){
		// Every UpdateStand call returns the stand to its idle look: spinner hidden, button
		// enabled.
		standIcon.gameObject.SetActive(false);
		
		buyButton.buttonEnable = true;
		// Removing before adding keeps exactly one handler even when UpdateStand runs repeatedly.
		// This matters because this stand is wired here and not through CreateStand.
		buyButton.onClick -= BuyButtonClick;
		buyButton.onClick += BuyButtonClick;
		buyButton.label = shop.GetPrice(product.ident);
		buyButton.updateButton();
	}
	
	protected override void BuyButtonClick() {
		var internetChecker = new InternetChecker(TheGame.httpClient);
		
		internetChecker.CheckConnection((answer) => {
			HomeThreadHelper.execute(obj => {
				if(answer){
					if (TheGame.store.storeIsAvailable()) {
						standIcon.gameObject.SetActive(true);
						
						// The button stays disabled with an empty label until the next
						// UpdateStand.
						buyButton.buttonEnable = false;
						buyButton.setLabel(String.Empty);
						shop.Purchase(product.ident);
					} else {
						var messageDialog = Dialog_Message.OpenNewDialog("[Message/Android/Title]", "[Message/Android/PlayMarketError]", Dialog_Message.ButtonMode.Close);
					}
				}else{
					var messageDialog = Dialog_Message.OpenNewDialog("[Shop/Message/TitleAppleProblem]", "[Shop/Message/DescriptionAppleProblem]", Dialog_Message.ButtonMode.Close);
				}
			});
		});
	}

	protected override GameObject GetBuyButton()
	{
		return transform.FindChild("Button_Buy").gameObject;
	}
}

/*
 * Shows a souls pack: an icon animation chosen by the internal id, the store price, the souls
 * amount and an optional best-offer badge. Buying blocks the parent dialog and starts a store
 * purchase.
 */
using UnityEngine;

public class GUI_ShopStand_Souls : GUI_ShopStand {
	private PackedSprite standIcon_;
	private SpriteText soulsAmount_;
	private PackedSprite bestOffer_;

	/// <summary>
	/// Each child component is found by name once and then cached.
	/// </summary>
	private PackedSprite standIcon {
        get {
            if (standIcon_ == null) {
                standIcon_ = Utils.bindObject<PackedSprite>("Icon", transform.FindChild("IconBack"));
            }

            return standIcon_;
        }
    }

	private SpriteText soulsAmount {
        get {
            if (soulsAmount_ == null) {
                soulsAmount_ = Utils.bindObject<SpriteText>("Amount", transform.FindChild("SoulCount"));
            }

            return soulsAmount_;
        }
    }

	private PackedSprite bestOffer {
        get {
            if (bestOffer_ == null) {
                bestOffer_ = Utils.bindObject<PackedSprite>("BestOffer", transform);
            }

            return bestOffer_;
        }
    }
    
    public override void UpdateStand(){
		var anim = standIcon.GetAnim(product.identInternal);
		// With no matching animation, the icon keeps whatever it shows already.
		if(anim != null){
			standIcon.PlayAnim(anim);
		}
		
		buyButton.label = shop.GetPrice(product.ident);
		buyButton.updateButton();
		
		// The custom format inserts a space between digit groups, so 12500 becomes "12 500".
		soulsAmount.Text = product.souls.ToString("### ###");
	}

	/// <summary>
	/// Shows or hides the badge for this stand.
	/// </summary>
	public void SetBestOffer(bool isBestOffer) {
		bestOffer.gameObject.SetActive(isBestOffer);
	}

	protected override void BuyButtonClick() {
		parentDialog.disableUserInput(false);
		shop.Purchase(product.ident);
	}

	protected override GameObject GetBuyButton()
	{
		return transform.FindChild("Button_Buy").gameObject;
	}
}

/*
 * Base for one product cell. CreateStand loads the prefab for the product's type from Resources
 * and binds the subclass component. It then sets the shop, parent dialog and product, draws the
 * cell with UpdateStand and wires the buy button to BuyButtonClick. Subclasses supply the button
 * object, the drawing and the purchase action.
 */
using System;
using UnityEngine;

public enum StandType {
	Souls = 0,
	Levels,
}

public abstract class GUI_ShopStand : MonoBehaviour {
	public const string StandResourcePath = "";

	/// <summary>
	/// A type without a case returns an empty path.
	/// </summary>
	public static string GetResourcePath(StandType pType) {
		string path = String.Empty;

		switch (pType) 
		{
		case StandType.Souls:
			path = "GUI/Shop/ShopStand_Souls";
			break;
		case StandType.Levels:
			path = "GUI/Dialogs/Menu_ShopStand_Levels";
			break;
		}
			
		return path;
	}
	
	public ShopController shop { get; set; }
	public ShopStand product { get; set; }
	
	protected GUI_ShopDialog parentDialog;

	private GUI_NinePath_Button buyButton_;

	protected abstract GameObject GetBuyButton();
	
	/// <summary>
	/// Looked up through GetBuyButton on first access and cached after that.
	/// </summary>
	public GUI_NinePath_Button buyButton {
		get {
			if (buyButton_ == null) {
				buyButton_ = Utils.bindObject<GUI_NinePath_Button>(GetBuyButton());
			}

			return buyButton_;
		}
	}
	
	public static GUI_ShopStand CreateStand(ShopStand product, ShopController shop, GUI_ShopDialog parentDialog) {
		var gameObject = Instantiate(Resources.Load(GetResourcePath(product.type))) as GameObject;
        var result = Utils.bindObject<GUI_ShopStand>(gameObject);
		
		result.shop = shop;
		result.parentDialog = parentDialog;
        result.product = product;

        // UpdateStand runs after shop and product are set, since subclasses read both, and before
        // the click is wired.
        result.UpdateStand();
		
		result.buyButton.onClick += result.BuyButtonClick;
		
		return result;
	}
	
	public abstract void UpdateStand();
		
	protected abstract void BuyButtonClick();
}

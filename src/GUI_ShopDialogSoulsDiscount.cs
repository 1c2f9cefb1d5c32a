/*
 * Binds each product of the requested type that passes the predicate to the one preassigned stand
 * instead of creating cells. When several products match, the last one stays shown.
 */
using System.Collections.Generic;

public class GUI_ShopDialogSoulsDiscount : GUI_ShopDialog {
	public GUI_ShopStand stand;

	protected override void RefreshStandsList(List<ShopStand> products) {
		for (var i = 0; i < products.Count; i++) {
			if (products[i].type == requestedProductsType) {
				if (showProductPredicate != null && !showProductPredicate(products[i])) {
					continue;
				}

				stand.shop = shop;
				stand.product = products[i];

				stand.UpdateStand();
			}
		}
	}
}

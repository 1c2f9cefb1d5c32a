/*
 * Shows a shop dialog limited to discount products once its materials have loaded. Show hides the
 * object and waits for the MaterialLoader's onLoad, then asyncOpen shows the window without
 * animation, attaches the shop, filters products, subscribes to shop purchase events and turns off
 * camera input and the back button. Hide undoes each of those steps before hiding. A verified
 * purchase records a statistic and closes; any failure or cancel re-enables the Buy button and
 * refreshes the stands.
 */
using UnityEngine;

public class Window_DiscountDialog : Window
{
	const string resourcePath = "GUI/Dialogs/Menu_DiscountDialog";

	private GUI_ShopDialogSoulsDiscount shopDialog_;
	private PackedSprite standIcon_;

	public static Window_DiscountDialog Create()
	{
		var dialog = Instantiate(Resources.Load<GameObject>(resourcePath)) as GameObject;
		return dialog.GetComponent<Window_DiscountDialog>();
	}

	GUI_ShopDialogSoulsDiscount shopDialog
	{
		// Lazily fetched on first use and set up once for soul stands with a new
		// PurchaseProcessor; later uses reuse that instance.
		get
		{
			if (shopDialog_ != null)
				return shopDialog_;
			shopDialog_ = GetComponent<GUI_ShopDialogSoulsDiscount>();
			shopDialog_.SetUp(StandType.Souls, new PurchaseProcessor());
			return shopDialog_;
		}
	}

	PackedSprite standIcon
	{
		get
		{
			if (standIcon_ != null)
				return standIcon_; 
			
			standIcon_ = Utils.bindObject<PackedSprite>("TwistingSouls_Small", this.transform);
			return standIcon_;
		}
	}

	protected override void Start()
	{
		base.Start();
		transform.FindChild("Button_Cancel").GetComponent<GUI_NinePath_Button>().onClick += CancelButtonClose;
		// Buy starts disabled here and is re-enabled by the failure handlers.
		transform.FindChild("Button_Buy").GetComponent<GUI_NinePath_Button>().buttonEnable = false;
	}

	public override void Show(bool withAnimate = true)
	{
		BackButton.instance.isEnable = false;
		gameObject.SetActive(false);
		MaterialLoader loader = GetComponent<MaterialLoader>();
		if (loader != null)
		{
			// Removing before adding keeps one subscription if Show runs more than once; the
			// dialog opens only when a MaterialLoader on this object reports onLoad.
			loader.onLoad -= asyncOpen;
			loader.onLoad += asyncOpen;
			loader.load();
		}
	}
	
	void asyncOpen()
	{
		base.Show(false);
		shopDialog.AttachToShop();
		shopDialog.showProductPredicate = GetDiscountProduct;
		shopDialog.shop.onPaymentVerified += OnProductPurchase;
		shopDialog.shop.onPaymentVerifiedFailed += OnProductVerifyFail;
		shopDialog.shop.onPurchaseCancel += OnProductPurchaseFail;
		shopDialog.shop.onPurchaseFail += OnProductPurchaseFail;
		Camera.main.GetComponent<InputController>().isInput = false;
		shopDialog.RefreshStands();
	}

	protected bool GetDiscountProduct(ShopStand product)
	{
		// Case-insensitive, so an ident such as "Souls_Discount_1" matches.
		return product.ident.ToLower().Contains("discount");
	}

	private void CancelButtonClose()
	{
		this.Hide(false);
	}

	public override void Hide(bool withAnimate)
	{
		// Reverses each step of asyncOpen; the window always hides without animation whatever
		// withAnimate asks.
		BackButton.instance.isEnable = true;
		Camera.main.GetComponent<InputController>().isInput = true;
		shopDialog.DetachFromShop();
		shopDialog.shop.onPaymentVerified -= OnProductPurchase;
		shopDialog.shop.onPaymentVerifiedFailed -= OnProductVerifyFail;
		shopDialog.shop.onPurchaseCancel -= OnProductPurchaseFail;
		shopDialog.shop.onPurchaseFail -= OnProductPurchaseFail;
		base.Hide(false);
	}

	private void OnProductPurchase()
	{
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.DiscountBuy, 1);
		this.Hide(false);
	}

	void OnProductVerifyFail(bool recoverable)
	{
		transform.FindChild("Button_Buy").GetComponent<GUI_NinePath_Button>().buttonEnable = true;
		// The small twisting souls icon is found by name under this window on first use and hidden
		// after a failed or cancelled purchase.
		standIcon.gameObject.SetActive(false);
		shopDialog.RefreshStands();
	}

	void OnProductPurchaseFail()
	{
		transform.FindChild("Button_Buy").GetComponent<GUI_NinePath_Button>().buttonEnable = true;
		standIcon.gameObject.SetActive(false);
		shopDialog.RefreshStands();
	}
}

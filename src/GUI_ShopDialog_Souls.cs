/*
 * A shop window that lists soul packs through the GUI_ShopDialog component on the same object.
 * Show locks camera input, excludes discount and tapjoy products, attaches to the shop and waits
 * for the MaterialLoader. asyncOpen then shows the window, clears old list items and requests the
 * stands. Whichever load callback fires unhooks both callbacks and subscribes the back button. On
 * failure a message dialog appears, and closing it hides the shop. Hide undoes the back
 * subscription, the shop attachment and the input lock, and disableMenu unloads materials and
 * clears isShown.
 */
using UnityEngine;

public class GUI_ShopDialog_Souls : Window
{
	private bool tapjoyIsShowed { get; set; }

	private const string dialogPath = "GUI/Dialogs/Menu_Shop";
	private const string shopStandPath = "GUI/Shop/ShopStand";
	private const string shopStandsListPath = "Shop/shop";

	public GameObject tapJoyStand;

	/// <summary>
	/// Created from the prefab on first access. Unity's null check also treats a destroyed instance
	/// as null, so the window is recreated after destruction.
	/// </summary>
	private static GUI_ShopDialog_Souls instance_;
	public static GUI_ShopDialog_Souls instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = (Instantiate(Resources.Load(dialogPath)) as GameObject).GetComponent<GUI_ShopDialog_Souls>();
			}
			
			return instance_;
		}
	}
	
	private GUI_ShopDialog shopDialog_;
	/// <summary>
	/// SetUp runs only once, on first access, with the Souls stand type and a new
	/// PurchaseProcessor.
	/// </summary>
	private GUI_ShopDialog shopDialog
	{
		get
		{
			if (shopDialog_ == null)
			{
				shopDialog_ = GetComponent<GUI_ShopDialog>();
				shopDialog_.SetUp(StandType.Souls, new PurchaseProcessor());
			}
			
			return shopDialog_;
		}
	}
	
	protected override void Start()
	{		
		base.Start();
		
		GUI_NinePath_Button close = Utils.bindObject<GUI_NinePath_Button>("CloseButton", transform);
		close.onClick +=
		delegate
		{
			Hide(true);
		};
	}

	private bool withAnim = true;
	
	public override void Show(bool withAnimate)
	{
		// Further Show calls are ignored until disableMenu clears isShown.
		if (isShown)
			return;
		
		isShown = true;
		
		// Kept because base.Show runs later in asyncOpen, once materials have loaded.
		withAnim = withAnimate;
		
		gameObject.SetActive(false);
		
		if (Camera.main != null && Camera.main.GetComponent<InputController>() != null)
		{
			Camera.main.GetComponent<InputController>().isInput = false;
		}

		shopDialog.showProductPredicate = getSoulsPack;
		shopDialog.AttachToShop();
		MaterialLoader loader = GetComponent<MaterialLoader>();
		if (loader != null)
		{
			loader.onLoad -= asyncOpen;
			loader.onLoad += asyncOpen;
			loader.load();
		}
	}
	
	/// <summary>
	/// Matches ignore case, so "Souls_Discount_2" or "TapJoyOffer" are hidden and "souls_pack_3" is
	/// shown.
	/// </summary>
	private bool getSoulsPack(ShopStand product)
	{
		return !product.ident.ToLower().Contains("discount") &&
			  !product.ident.ToLower().Contains("tapjoy");
	}
	
	private void asyncOpen()
	{
		base.Show(withAnim);
		
		shopDialog.ClearList();
		
		UIScrollList scrollList = shopDialog.scrollList;
		UIListItemContainer[] items = scrollList.GetComponentsInChildren<UIListItemContainer>();
		// Destroys any list containers still under the scroll list, working from the last one.
		// DestroyImmediate removes them now rather than at the end of the frame.
		for (int i = items.Length - 1; i >= 0; --i)
		{
			DestroyImmediate(items[i].gameObject);
		}

		tapjoyIsShowed = false;

		// Added on each open and removed by whichever callback fires, so handlers do not pile up
		// across opens.
		shopDialog.onProductsLoad += productsLoad;
		shopDialog.onProductsLoadFail += productsLoadFail;

		shopDialog.RefreshStands();

		Utils.bindObject<GUI_NinePath_Button>("CloseButton", transform).updateCurrentCam();
	}

	private System.Collections.IEnumerator showed()
	{
		yield return new WaitForSeconds(4f);

		tapJoyShowed(false);
	}

	/// <summary>
	/// The back-button subscription is dropped first, then shop attachment and input are restored
	/// before the base hide.
	/// </summary>
	public override void Hide(bool withAnimate)
	{		
		BackButton.instance.Unsubscribe();
		
		shopDialog.DetachFromShop();
		
		if (Camera.main != null && Camera.main.GetComponent<InputController>() != null)
		{
			Camera.main.GetComponent<InputController>().isInput = true;
		}
		
		base.Hide(withAnimate);
	}

	private void HideEscape()
	{
		Hide(true);
	}

	protected override void disableMenu()
	{
		base.disableMenu();
		
		MaterialLoader loader = GetComponent<MaterialLoader>();
		if (loader != null)
		{
			loader.unload();
		}
		
		// The only place isShown is reset, which re-enables Show.
		isShown = false;
	}

	private void tapJoyShowed(bool isShowed)
	{
	}

	private void productsLoad()
	{
		// The back key closes the shop only once loading has finished or failed.
		BackButton.instance.Subscribe(HideEscape);

		shopDialog.onProductsLoad -= productsLoad;
		shopDialog.onProductsLoadFail -= productsLoadFail;

		UIScrollList scrollList = shopDialog.scrollList;

		if (scrollList != null)
		{
			for (int i = 0; i < scrollList.Count; ++i)
			{
				GUI_ShopStand_Souls stand = scrollList.GetItem(i).gameObject.GetComponent<GUI_ShopStand_Souls>();
				if (stand != null)
				{
					// Only the last item is marked as best offer; with 4 items, index 3 gets true
					// and the rest false.
					stand.SetBestOffer(i == scrollList.Count - 1);
				}
			}
		}

		tapJoyShowed(false);
	}
	
	private void onOfferSoulsEarned(int souls)
	{
	}

	private void productsLoadFail()
	{
		BackButton.instance.Subscribe(HideEscape);

		shopDialog.onProductsLoad -= productsLoad;
		shopDialog.onProductsLoadFail -= productsLoadFail;

		Dialog_Message dialog = Dialog_Message.OpenNewDialog("[Shop/Message/TitleAppleProblem]", "[Shop/Message/DescriptionAppleProblem]", Dialog_Message.ButtonMode.Close);
		
		// OpenNewDialog returns null while another message is open, and then nothing hides the
		// shop here.
		if (dialog != null)
		{
			dialog.onClose += messageDialogClose;
		}
	}

	private void messageDialogClose()
	{
		Hide(true);
	}
}

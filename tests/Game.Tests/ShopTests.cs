using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The shop: products from the billing stand-in, purchases checked by the game server's stand-in, grants by
// PurchaseProcessor; the souls shop and the map's region shop as the menu opens them.
public class ShopTests
{
	// A new start of the main menu (with the game server) in a build of that type.
	static GUI_MainScene Start(string gameType = BuildConfiguration.GameTypePaid, bool keepPurchases = false)
	{
		GameTest.StartServer();
		if (!keepPurchases)
			GoogleIAB.TestOnly_Reset();
		var menu = MenuTests.Menu();
		TheGame.buildConfiguration.gameType = gameType;
		TheGame.buildConfiguration.bundle = "org.Example.Game";   // a build's bundle id prefixes the stand idents
		return menu;
	}

	// Runs frames while the game server answers (it answers in real time).
	static void Await(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 10)
		{
			Frames.Run(1);
			Thread.Sleep(1);
		}
		Assert.True(done());
	}

	static bool Sent(string statEvent)
	{
		return PandaServer.statEvents.Any(e => e.fields.ContainsKey("event") && e.fields["event"] == statEvent);
	}

	static T[] Stands<T>(UIScrollList list) where T : GUI_ShopStand
	{
		return Enumerable.Range(0, list.Count).Select(i => list.GetItem(i).gameObject.GetComponent<T>()).ToArray();
	}

	// The souls shop as an add-souls button opens it (the map panel's, or the region shop's).
	static GUI_ShopStand_Souls OpenSoulsShop(Action addSoulsButton)
	{
		addSoulsButton();
		UIScrollList list = GUI_ShopDialog_Souls.instance.GetComponent<GUI_ShopDialog>().scrollList;
		Await(() => list.Count > 0);
		return Stands<GUI_ShopStand_Souls>(list).Single();
	}

	static GUI_ShopStand_Souls OpenSoulsShop()
	{
		Start();
		return OpenSoulsShop(UnityEngine.Object.FindObjectOfType<StarsAndSoulsPanel>().addSoulsButton);
	}

	// The map's shop button: the scene's shop screen (mapShopObjs) with its maps page (the region dialog, its
	// scroll list and restore button) and the page's tab.
	static GUI_ShopDialog_Levels OpenRegionShop(GUI_MainScene menu)
	{
		var screen = menu.mapShopObjs;
		MenuTests.Loader(screen, "Shop");
		var maps = Child(screen, "Maps");
		maps.AddComponent<GUI_ShopDialog>().scrollList = Child(Child(maps, "MapsScroller"), "ScrollList", typeof(UIScrollList), typeof(BoxCollider)).GetComponent<UIScrollList>();
		var dialog = maps.AddComponent<GUI_ShopDialog_Levels>();
		dialog.restoreButton = Child(maps, "RestoreButton", typeof(GUI_NinePath_Button)).GetComponent<GUI_NinePath_Button>();
		var shop = screen.AddComponent<GUI_InGameShop>();
		shop.maps = maps;
		shop.mapsButton = Child(screen, "MapsButton");
		Child(shop.mapsButton, "ActiveButton", typeof(GUI_NinePath_Button));
		Child(shop.mapsButton, "DisabledButton", typeof(GUI_NinePath_Panel));

		menu.Shop();
		Await(() => maps.GetComponent<GUI_ShopDialog>().scrollList.Count > 0);
		return dialog;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		return MenuTests.Child(parent, name, components);
	}

	static StatisticsController stats { get { return StatisticsController.instance; } }

	[Fact]
	public void SoulsShopListsItsPackAndAnUnpaidPurchaseFailsGrantingNothing()
	{
		Start();
		GUI_ShopStand_Souls stand = OpenSoulsShop();
		// The discount pack is the discount dialog's; the price is the store's.
		Assert.Equal("1000souls", stand.product.identInternal);
		Assert.Equal(TheGame.store.productById(stand.product.ident).formattedPrice, stand.buyButton.label);

		GameTest.Click(stand.buyButton);
		Await(() => Sent("payments:inappFail") && UnityEngine.Object.FindObjectOfType<Dialog_Message>() != null);
		Assert.Equal(0, stats.Souls);
		Assert.Empty(stats.sharedData.BuyingRegions);
	}

	[Fact]
	public void ACompletedPurchaseGrantsItsSoulsOnceVerifiedAndIsConsumed()
	{
		Start();
		GUI_ShopStand_Souls stand = OpenSoulsShop();
		GoogleIAB.TestOnly_CompleteNextPurchase();
		GameTest.Click(stand.buyButton);
		Assert.Equal(0, stats.Souls);   // nothing before the server has verified it

		Await(() => Sent("payments:revenue.inapp"));
		Frames.Run(10);
		Assert.Equal(1000, stats.Souls);
		Assert.Equal(1000, stats.getCounterValue(StatisticsController.Counters.SoulGainForInApp));

		// Consumed, so the pack can be bought again.
		GoogleIAB.TestOnly_CompleteNextPurchase();
		GameTest.Click(stand.buyButton);
		Await(() => stats.Souls != 1000);
		Frames.Run(10);
		Assert.Equal(2000, stats.Souls);
	}

	// The discount offer, as the map opens it: its stand sells the discount pack at the store's price. An unpaid
	// purchase leaves it open, a completed one grants the pack, is counted and closes it.
	[Fact]
	public void TheDiscountOfferSellsItsPackAndClosesOnceItIsBought()
	{
		Start();
		var window = Window_DiscountDialog.Create();
		window.Show();
		var stand = window.GetComponent<GUI_ShopStand_SoulsDiscount>();
		Await(() => stand.product != null);
		Assert.Equal("SoulsDiscount", stand.product.identInternal);
		Assert.Equal(TheGame.store.productById(stand.product.ident).formattedPrice, stand.buyButton.label);
		Assert.True(stand.buyButton.buttonEnable);
		Assert.False(Camera.main.GetComponent<InputController>().isInput);

		// What the buy button does once a web request has found the network (a request these tests cannot make).
		stand.shop.Purchase(stand.product.ident);
		Await(() => Sent("payments:inappFail") && UnityEngine.Object.FindObjectOfType<Dialog_Message>() != null);
		Assert.True(window.gameObject.activeSelf && stand.buyButton.buttonEnable);
		Assert.Equal(0, stats.Souls);

		GoogleIAB.TestOnly_CompleteNextPurchase();
		stand.shop.Purchase(stand.product.ident);
		Await(() => !window.gameObject.activeSelf);
		Assert.Equal(5000, stats.Souls);
		Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.DiscountBuy));
		Assert.True(Camera.main.GetComponent<InputController>().isInput);
	}

	[Fact]
	public void AForgedPurchaseIsRefusedAsPiracyAndGrantsNothing()
	{
		Start();
		GUI_ShopStand_Souls stand = OpenSoulsShop();
		GoogleIAB.TestOnly_CompleteNextPurchaseUnsigned();
		GameTest.Click(stand.buyButton);
		Await(() => Sent("payments:inappPirates"));
		Frames.Run(10);
		Assert.Equal(0, stats.Souls);
		Assert.False(Sent("payments:revenue.inapp"));
	}

	[Fact]
	public void ABoughtRegionOpensWithoutSoulsAndIsRestoredOnANewInstall()
	{
		GUI_ShopDialog_Levels dialog = OpenRegionShop(Start(BuildConfiguration.GameTypeShareware));
		GUI_ShopStand_Levels stand = Stands<GUI_ShopStand_Levels>(dialog.GetComponent<GUI_ShopDialog>().scrollList).Single();
		Assert.Equal(new[] { "Desert" }, stand.product.regions);
		Assert.Equal("OpentheDesertanditsthreemissionsnow.", string.Concat(stand.transform.Find("Description").GetComponentsInChildren<SpriteText>().Select(t => t.Text)).Replace(" ", ""));
		GoogleIAB.TestOnly_CompleteNextPurchase();
		GameTest.Click(stand.buyButton);
		Await(() => TheGame.instance.RegionIsUnlock("Desert"));
		Frames.Run(10);
		Assert.Equal(0, stats.Souls);   // the stand's souls are its price in souls, not a gift

		// A new install: the data is gone, the purchase stays with the store account.
		var menu = Start(BuildConfiguration.GameTypeShareware, keepPurchases: true);
		Assert.False(TheGame.instance.RegionIsUnlock("Desert"));
		dialog = OpenRegionShop(menu);
		bool restored = false;
		dialog.GetComponent<GUI_ShopDialog>().shop.onRestored += () => restored = true;
		dialog.GetComponent<GUI_ShopDialog>().shop.Restore();   // what the restore button does once the network answers
		Await(() => restored);
		Assert.Equal(new[] { "Desert" }, stats.sharedData.BuyingRegions);
		Assert.Equal(0, stats.Souls);
	}

	// Too few souls: the stand's souls button is disabled and a tap buys nothing. The shop's add-souls button opens
	// the souls shop; once a pack is bought and that shop closed, the stand takes the souls.
	[Fact]
	public void ARegionBoughtForSoulsOpensAndCostsItsPrice()
	{
		var menu = Start(BuildConfiguration.GameTypeShareware);
		stats.Souls = 2500;
		GUI_ShopDialog_Levels dialog = OpenRegionShop(menu);
		UIScrollList list = dialog.GetComponent<GUI_ShopDialog>().scrollList;
		Func<GUI_NinePath_Button> soulsButton = () => Stands<GUI_ShopStand_Levels>(list).Single().transform.Find("BuyButtonSouls").GetComponent<GUI_NinePath_Button>();
		Assert.False(soulsButton().buttonEnable);
		GameTest.Click(soulsButton());
		Assert.Equal(2500, stats.Souls);
		Assert.False(TheGame.instance.RegionIsUnlock("Desert"));

		GUI_ShopStand_Souls pack = OpenSoulsShop(dialog.addSoulsButton);
		GoogleIAB.TestOnly_CompleteNextPurchase();
		GameTest.Click(pack.buyButton);
		Await(() => stats.Souls == 3500);
		GameTest.Click(GUI_ShopDialog_Souls.instance.transform.Find("CloseButton"));
		Await(() => list.Count == 1 && soulsButton().buttonEnable);

		GameTest.Click(soulsButton());
		Assert.Equal(500, stats.Souls);
		Assert.True(stats.containValueInList(StatisticsController.Lists.RegionsOpened, "Desert"));
		Assert.True(TheGame.instance.RegionIsUnlock("Desert"));
		// The shop moves on to the next region for sale (Frostland, which no stand sells).
		Frames.RunFor(2);
		Assert.Equal(0, list.Count);
	}
}

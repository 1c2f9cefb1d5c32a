using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The shop: products from the billing stand-in, purchases checked by the game server's stand-in, grants by
// PurchaseProcessor; the souls shop and the map's region shop as the menu opens them.
public class ShopTests
{
	// A new start of the main menu with the scene objects the shop uses, as the engine makes them from the scene.
	static void Start(string gameType = BuildConfiguration.GameTypePaid, bool keepPurchases = false)
	{
		GameTest.StartServer();
		string data = GameTest.Restart(typeof(TheGame), typeof(StatisticsController), typeof(ProfilesManager), typeof(Achievements),
			typeof(HomeThreadHelper), typeof(ShopController), typeof(GUI_ShopDialog_Souls), typeof(Dialog_Message), typeof(Fader),
			typeof(BackButton), typeof(AsyncLoader), typeof(GoogleIABManager));
		if (!keepPurchases)
			GoogleIAB.TestOnly_Reset();
		TheGame.buildConfiguration.gameType = gameType;
		TheGame.buildConfiguration.bundle = "org.Example.Game";   // a build's bundle id prefixes the stand idents
		// The package archive the textures load from: no atlases in it, art stays blank.
		string package = Path.Combine(data, "package.apk");
		using (ZipFile.Open(package, ZipArchiveMode.Create)) { }
		Environment.SetEnvironmentVariable("GAME_APP_DATA_PATH", package);
		GameTest.Make("HomeThreadHelper", typeof(HomeThreadHelper));
		GameTest.Make("AsyncLoader", typeof(ExecutionManager), typeof(AsyncLoader));
		GameTest.Make("GUI_Camera", typeof(Camera)).tag = "GUICamera";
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

	static GUI_ShopStand_Souls OpenSoulsShop()
	{
		GUI_ShopDialog_Souls.instance.Show(true);
		UIScrollList list = GUI_ShopDialog_Souls.instance.GetComponent<GUI_ShopDialog>().scrollList;
		Await(() => list.Count > 0);
		return Stands<GUI_ShopStand_Souls>(list).Single();
	}

	// The map's shop objects (mapShopObjs' maps page): the region dialog, its scroll list and restore button.
	static GUI_ShopDialog_Levels OpenRegionShop()
	{
		var maps = new GameObject("Maps");
		var scroller = new GameObject("MapsScroller");
		scroller.transform.parent = maps.transform;
		GameTest.Make("ScrollList", typeof(UIScrollList), typeof(BoxCollider)).transform.parent = scroller.transform;
		GameTest.Make("RestoreButton", typeof(GUI_NinePath_Button)).transform.parent = maps.transform;
		maps.AddComponent<GUI_ShopDialog>().scrollList = scroller.GetComponentInChildren<UIScrollList>();
		var dialog = maps.AddComponent<GUI_ShopDialog_Levels>();
		dialog.restoreButton = maps.GetComponentInChildren<GUI_NinePath_Button>();
		dialog.Show(string.Empty);
		Await(() => maps.GetComponent<GUI_ShopDialog>().scrollList.Count > 0);
		return dialog;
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
		Start(BuildConfiguration.GameTypeShareware);
		GUI_ShopDialog_Levels dialog = OpenRegionShop();
		GUI_ShopStand_Levels stand = Stands<GUI_ShopStand_Levels>(dialog.GetComponent<GUI_ShopDialog>().scrollList).Single();
		Assert.Equal(new[] { "Desert" }, stand.product.regions);
		GoogleIAB.TestOnly_CompleteNextPurchase();
		GameTest.Click(stand.buyButton);
		Await(() => TheGame.instance.RegionIsUnlock("Desert"));
		Frames.Run(10);
		Assert.Equal(0, stats.Souls);   // the stand's souls are its price in souls, not a gift

		// A new install: the data is gone, the purchase stays with the store account.
		Start(BuildConfiguration.GameTypeShareware, keepPurchases: true);
		Assert.False(TheGame.instance.RegionIsUnlock("Desert"));
		dialog = OpenRegionShop();
		bool restored = false;
		dialog.GetComponent<GUI_ShopDialog>().shop.onRestored += () => restored = true;
		dialog.GetComponent<GUI_ShopDialog>().shop.Restore();   // what the restore button does once the network answers
		Await(() => restored);
		Assert.Equal(new[] { "Desert" }, stats.sharedData.BuyingRegions);
		Assert.Equal(0, stats.Souls);
	}

	[Fact]
	public void ARegionBoughtForSoulsOpensAndCostsItsPrice()
	{
		Start(BuildConfiguration.GameTypeShareware);
		stats.Souls = 3500;
		GUI_ShopDialog_Levels dialog = OpenRegionShop();
		UIScrollList list = dialog.GetComponent<GUI_ShopDialog>().scrollList;
		GUI_ShopStand_Levels stand = Stands<GUI_ShopStand_Levels>(list).Single();
		GUI_NinePath_Button soulsButton = stand.transform.FindChild("BuyButtonSouls").GetComponent<GUI_NinePath_Button>();
		Assert.True(soulsButton.buttonEnable);

		GameTest.Click(soulsButton);
		Assert.Equal(500, stats.Souls);
		Assert.True(stats.containValueInList(StatisticsController.Lists.RegionsOpened, "Desert"));
		Assert.True(TheGame.instance.RegionIsUnlock("Desert"));
		// The shop moves on to the next region for sale (Frostland, which no stand sells).
		Frames.RunFor(2);
		Assert.Equal(0, list.Count);
	}
}

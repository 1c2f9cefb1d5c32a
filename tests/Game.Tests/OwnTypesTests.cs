/*
 * Most tests begin with GameTest.Restart, which resets the listed statics, and then drive game
 * objects frame by frame through Frames.Run. The Stat and store tests also start a local server
 * with GameTest.StartServer; its PandaServer.statEvents list is shared across tests and keeps
 * filling, so results are filtered by event name. Work that finishes asynchronously is awaited
 * with SpinWait.SpinUntil, which gives up after 5000 ms.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

// The game's own types (serializer registry, ObjectWithState, pools, Stat, payment verification, PurchaseProcessor)
// as the game's code joins them.
public class OwnTypesTests
{
	[Fact]
	public void ServiceSerializerRoundTripsLeadersAndReadsPaymentAnswersWithTheirData()
	{
		// The round trip checks that an int field stays a number and a string that looks numeric
		// ("3") stays a string.
		var serializer = PandaServiceFactory.createSerializer();
		var sent = new Leaders { leaders = new[] { new LevelLeader { level = 4, leader_id = "fb7", total = "3" } } };

		var leader = serializer.deserialize<Leaders>(serializer.serialize(sent)).leaders.Single();
		Assert.Equal(4, leader.level);
		Assert.Equal("fb7", leader.leader_id);
		Assert.Equal("3", leader.total);

		// The payment answer's serializer also reads the receipt that "data" holds as text.
		var answer = serializer.deserialize<PaymentVerificationResponse>(
			"{\"ok\":1,\"data\":\"{\\\"status\\\":0,\\\"receipt\\\":{\\\"product_id\\\":\\\"12.souls_small\\\"}}\"}");
		Assert.Equal(1, answer.ok);
		Assert.Equal("12.souls_small", answer.dataObject.receipt.product_id);
	}

	// As a tower prefab holds it: the script, a "RotatableSprite" SuperSprite made of a sprite with a clip per state
	// and direction, and a "MuzzlePosition" with a muzzle per direction.
	static TowerBase makeTower()
	{
		// Each direction 1 to 8 has one clip per state, named state plus direction, so state
		// "Idle" facing direction 3 plays "Idle_3". Idle loops forever (loopCycles -1), while
		// Attack has no loop count set.
		var clips = new List<UVAnimation>();
		for (int d = 1; d <= 8; d++)
		{
			clips.Add(new UVAnimation { name = "Idle_" + d, frameCount = 6, framerate = 30, loopCycles = -1 });
			clips.Add(new UVAnimation { name = "Attack_" + d, frameCount = 4, framerate = 30 });
		}
		var sprite = GameTest.Make("Sprite", typeof(PackedSprite));
		sprite.GetComponent<PackedSprite>().animations = clips.ToArray();
		var rotatable = new GameObject("RotatableSprite");
		sprite.transform.parent = rotatable.transform;
		rotatable.AddComponent<SuperSprite>();

		var tower = GameTest.Make("Tower", typeof(TowerBase)).GetComponent<TowerBase>();
		rotatable.transform.parent = tower.transform;
		tower.muzzlePosition = GameTest.Make("MuzzlePosition", typeof(MuzzlePositions)).GetComponent<MuzzlePositions>();
		tower.muzzlePosition.transform.parent = tower.transform;
		// Direction d's muzzle sits at x = d, so the muzzle's local position after a shot shows
		// which direction fired: direction 3 gives (3, 0, 0).
		tower.muzzlePosition.positions = Enumerable.Range(1, 8).Select(d => new MuzzlePositions.MuzzlePosition { position = new Vector3(d, 0, 0) }).ToArray();
		// Only the Attack state carries an event: Fire on frame 2.
		tower.animationParameters = new[] {
			new ObjectWithState.AnimationParameters { state = TowerBase.TowerState_Idle, animationName = "Idle" },
			new ObjectWithState.AnimationParameters { state = TowerBase.TowerState_Attack, animationName = "Attack",
				animationEvents = new[] { new ObjectWithState.AnimationEvent { frame = 2, action = ObjectWithState.EventTypes.Fire } } } };
		return tower;
	}

	[Fact]
	public void TowerPlaysTheClipOfItsStateTowardItsTargetAndFiresOnTheEventFrame()
	{
		GameTest.Restart();
		var tower = makeTower();
		// Without a level its Start (which faces the first spawn point) and its target search stay off.
		tower.enabled = false;
		// The tower is placed away from the origin so that LookAt(Vector3.zero) has a direction to
		// face; the test expects direction 3.
		tower.transform.position = new Vector3(0, 0, -10);
		var frames = new List<int>();
		tower.onFrameChanged += (sprite, frame) => frames.Add(frame);

		tower.changeState(TowerBase.TowerState_Idle);
		Assert.Equal("Idle_1", tower.sprite.GetCurAnim().name);
		Frames.Run(2);
		tower.LookAt(Vector3.zero);
		Assert.Equal("Idle_3", tower.sprite.GetCurAnim().name);
		Assert.Equal(2, tower.sprite.GetCurrentAnimationFrame());

		tower.changeState(TowerBase.TowerState_Attack);
		Assert.Equal(TowerBase.TowerState_Attack, tower.State);
		Assert.Equal("Attack_3", tower.sprite.GetCurAnim().name);
		// Clearing here keeps only the Attack clip's frame changes, so the two frames that follow
		// give exactly 1 and 2.
		frames.Clear();
		Frames.Run(1);
		// After one frame only frame 1 has played, so the muzzle has not moved yet.
		Assert.Equal(Vector3.zero, tower.muzzlePosition.transform.localPosition);
		Frames.Run(1);
		Assert.Equal(new[] { 1, 2 }, frames);
		// The Fire event of frame 2 shot toward the target, from the muzzle of direction 3.
		Assert.Equal(new Vector3(3, 0, 0), tower.muzzlePosition.transform.localPosition);
	}

	[Fact]
	public void PoolTakesBackAMenuButtonAndHandsItOutAgainWithoutItsOldListener()
	{
		GameTest.Restart(typeof(PoolsAggregator));
		var pool = PoolsAggregator.instance.rallyPointPool;
		var menu = new GameObject("BuildMenu");
		var button = pool.getGameObject().GetComponent<GuiBuildMenuButton>();
		button.transform.parent = menu.transform;
		int clicks = 0;
		button.onClick += b => clicks++;
		Frames.Run(1);

		// Recycling deactivates the button. Destroy is deferred to the end of the frame, and the
		// frame run afterwards lets it happen; the same object coming back below shows that
		// recycling took it out of the destroyed menu.
		pool.recycleAllGameObject();
		Assert.False(button.gameObject.activeSelf);
		Object.Destroy(menu);
		Frames.Run(1);

		var again = pool.getGameObject();
		Assert.Same(button.gameObject, again);
		Assert.True(again.activeSelf);
		again.GetComponent<UIButton>().SimulateClick();
		// Zero clicks means the listener added before recycling is gone from the object handed out
		// again.
		Assert.Equal(0, clicks);
	}

	[Fact]
	public void StatPostsEventFieldsToTheServerAndHoldsDelayedOnesUntilSent()
	{
		GameTest.Restart(typeof(TheGame), typeof(Stat));
		GameTest.StartServer();
		var culture = CultureInfo.CurrentCulture;
		// German formatting would write 0.5 as "0,5", so the expected "0.5" below checks that Stat
		// formats fields the same way whatever the current culture is.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			// The delayed event is only held here. sendAsynth = false makes the second event post
			// before the call returns, so the assertion right after it can see it.
			Stat.instance.sendEventWithDelay(new StatEvent("rewind.use", 3, 2, StatEvent.groupCurrentSouls(120), 0.5f, 4, 25, true));
			Stat.instance.sendEvent(new StatEvent("session.start") { sendAsynth = false });
			// Only this test's events count: an earlier test's asynchronous events may still arrive.
			Assert.Equal(new[] { "session.start" }, PandaServer.statEvents.Select(e => e.fields["event"]).Where(e => e == "session.start" || e == "rewind.use"));

			Stat.instance.sendDelayedEvents();
			// The wait allows for the delayed event reaching the server after sendDelayedEvents
			// has returned.
			Assert.True(SpinWait.SpinUntil(() => PandaServer.statEvents.Any(e => e.fields["event"] == "rewind.use"), 5000));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		var sent = PandaServer.statEvents.Single(e => e.fields["event"] == "rewind.use");
		Assert.Equal("/stat", sent.path);
		// The 120 current souls are sent as the group "100-249", and the flag true is sent as "1".
		Assert.Equal(new[] { "rewind.use", "3", "2", "100-249", "0.5", "4", "25", "1" },
			new[] { "event", "level", "param1", "param2", "param3", "param4", "value", "flag" }.Select(f => sent.fields[f]));
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, sent.fields["device"]);
	}

	[Fact]
	public void PurchaseMadeOnThePlayStoreIsVerifiedByTheGameServer()
	{
		GameTest.Restart(typeof(TheGame), typeof(GoogleIAB), typeof(GoogleIABManager));
		GameTest.StartServer();
		var store = new StoreFactory().create();
		string verified = null, transaction = null;
		bool? recoverable = null;
		store.onPaymentVerified = (id, t) => { transaction = t; verified = id; };
		store.onPaymentVerificationFailed = (t, r) => recoverable = r;

		// Makes the next purchase complete without a real store.
		GoogleIAB.TestOnly_CompleteNextPurchase();
		store.purchase("12.Souls_Small");

		// Either callback ends the wait. recoverable staying null means the failure callback never
		// ran.
		Assert.True(SpinWait.SpinUntil(() => verified != null || recoverable != null, 5000));
		Assert.Null(recoverable);
		// The product was bought as "12.Souls_Small" and comes back verified in lower case.
		Assert.Equal("12.souls_small", verified);
		Assert.Contains("\"orderId\"", transaction);
	}

	[Fact]
	public void PurchaseProcessorGrantsAStandsSoulsAndRegionsAndSavesThem()
	{
		var statics = new[] { typeof(TheGame), typeof(StatisticsController), typeof(ProfilesManager), typeof(Achievements) };
		GameTest.Restart(statics);
		// Souls are read after the restart, so any starting souls are not counted as part of the
		// purchase.
		int souls = StatisticsController.instance.Souls;
		var processor = new PurchaseProcessor();

		processor.ProceedPurchase(new ShopStand { ident = "12.souls_pack", souls = 500, regions = new[] { "Desert" } }, false);
		processor.ProceedPurchase(null, false);
		// A restore hands back the regions; its souls were spent when bought.
		processor.ProceedPurchase(new ShopStand { ident = "12.bundle", souls = 300, regions = new[] { "Desert", "Jungle" } }, true);

		// Resetting the statics reloads the saved data, so the checks below test what was saved.
		// Only the first purchase's 500 souls count, because the restore adds none. "Desert",
		// granted twice, is listed once.
		GameTest.ResetStatics(statics);
		Assert.Equal(souls + 500, StatisticsController.instance.Souls);
		Assert.Equal(500, StatisticsController.instance.getCounterValue(StatisticsController.Counters.SoulGainForInApp));
		Assert.Equal(new[] { "Desert", "Jungle" }, StatisticsController.instance.sharedData.BuyingRegions);
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// Leaderboards on the game server stand-in, Google Play sign-in, Facebook and analytics.
public class SocialTests
{
	// A new start with the game server running and the scene objects that pump main-thread callbacks
	// and scheduled retries; the player's last Facebook login left "fb1" as its id and in the friends cache.
	static void StartGame(bool serverUp = true)
	{
		GameTest.Restart(typeof(TheGame), typeof(StatisticsController), typeof(ProfilesManager), typeof(HomeThreadHelper),
			typeof(Stat), typeof(VALRORIOSocial), typeof(FacebookManager), typeof(GPGManager), typeof(GUI_LeaderboardDialog), typeof(Dialog_Message),
			typeof(AsyncLoader), typeof(BackButton));
		if (serverUp) GameTest.StartServer(); else PandaServer.Stop();
		GameTest.Make("HomeThreadHelper", typeof(HomeThreadHelper));
		GameTest.Make("GameSchedulerHelper", typeof(GameSchedulerHelper));
		GameTest.Make("GUI Camera", typeof(Camera)).tag = "GUICamera";
		// The package archive the game reads its art from (none of it here).
		var apk = Path.Combine(Application.persistentDataPath, "game.apk");
		System.IO.Compression.ZipFile.Open(apk, System.IO.Compression.ZipArchiveMode.Create).Dispose();
		Environment.SetEnvironmentVariable("GAME_APP_DATA_PATH", apk);
		GameTest.Make("AsyncLoader", typeof(AsyncLoader));
		StatisticsController.instance.sharedData.facebookUserId = "fb1";
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Data"));
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "Data", "FacebookFriends.json"), "{\"me\":{\"id\":\"fb1\",\"name\":\"Me\"},\"friends\":[{\"id\":\"fb2\",\"name\":\"Friend\"}]}");
	}

	// Runs frames until done() or until that much time has passed on the clock (the server answers in real time).
	static bool Wait(Func<bool> done, double seconds = 10)
	{
		var until = DateTime.Now.AddSeconds(seconds);
		while (!done() && DateTime.Now < until)
		{
			Frames.Run(1);
			Thread.Sleep(2);
		}
		return done();
	}

	// The services start as the main menu's InitTheGame starts them, registration with the server among them.
	static ILeaderboardModel StartServices()
	{
		GameTest.Make("InitTheGame", typeof(InitTheGame));
		Frames.Run(1);
		return TheGame.leaderboard.getLeaderboard(LeaderboardAggregator.Network.Facebook);
	}

	// Another player on the same server: a Facebook friend with scores of their own.
	static void FriendScores(params int[] levelAndScore)
	{
		var friend = new PandaServiceFactory().create();
		friend.register(new PandaRegistrationContext() { deviceId = "friend-device", facebookId = "fb2" });
		int answered = 0;
		for (int i = 0; i < levelAndScore.Length; i += 2)
			friend.setScoreForLevel(levelAndScore[i], levelAndScore[i + 1], true, e => Interlocked.Increment(ref answered));
		Assert.True(Wait(() => answered == levelAndScore.Length / 2));
	}

	static List<FriendScore> TopScores(ILeaderboardModel model, int level)
	{
		List<FriendScore> top = null;
		model.requestScoreForLevel(level, (scores, me, change) => top = scores);
		Assert.True(Wait(() => top != null));
		return top;
	}

	[Fact]
	public void LevelScorePostedIsReadBackAsTopScore()
	{
		StartGame();
		var model = StartServices();
		FriendScores(4, 2);
		string error = "none yet";
		model.setScoreForLevel(4, 3, true, e => error = e);
		Assert.True(Wait(() => error != "none yet"));
		Assert.Null(error);

		var top = TopScores(model, 4);
		Assert.Equal(new[] { "fb1:3", "fb2:2" }, top.Select(s => s.friend.id + ":" + s.score));
		Assert.Equal("Me", top[0].friend.name);
		PandaServer.Stop();
	}

	// A port of its own: while it is closed, no other test run on this machine answers in its place.
	static int FreePort()
	{
		var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	[Fact]
	public void ScoreCallMadeBeforeRegistrationRunsOnceTheRetriedRegistrationGetsItsToken()
	{
		StartGame(serverUp: false);
		int port = FreePort();
		TheGame.buildConfiguration.pandaServer = "127.0.0.1:" + port;
		var model = StartServices();
		string error = "none yet";
		model.setScoreForLevel(2, 3, true, e => error = e);
		Wait(() => false, 1);
		Assert.Equal("none yet", error);

		PandaServer.Start(port);
		Assert.True(Wait(() => error != "none yet", 15));
		Assert.Null(error);
		Assert.Equal(3, TopScores(model, 2).Single().score);
		PandaServer.Stop();
	}

	// The game server refuses every call (503): a score call made while the registration waited reports the refusal.
	[Fact]
	public void ScoreCallReportsTheRefusalWhenTheRegistrationFails()
	{
		StartGame(serverUp: false);
		int port = FreePort();
		var server = new System.Net.HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		ThreadPool.QueueUserWorkItem(_ => { try { while (true) { var call = server.GetContext(); call.Response.StatusCode = 503; call.Response.Close(); } } catch (Exception) { } });
		TheGame.buildConfiguration.pandaServer = "127.0.0.1:" + port;
		string error = "none yet";
		StartServices().setScoreForLevel(2, 3, true, e => error = e);
		Assert.True(Wait(() => error != "none yet"));
		Assert.StartsWith("503:", error);
		server.Close();
	}

	[Fact]
	public void LeadersOfSeveralLevelsAreCachedForTheirOwnNetwork()
	{
		StartGame();
		var model = StartServices();
		FriendScores(1, 3, 2, 1);
		int answered = 0;
		model.setScoreForLevel(1, 2, true, e => answered++);
		model.setScoreForLevel(2, 3, true, e => answered++);
		Assert.True(Wait(() => answered == 2));

		List<LevelLeader> leaders = null;
		model.requestLeaders(l => leaders = l);
		Assert.True(Wait(() => leaders != null));
		Assert.Equal(new[] { "1:fb2:2", "2:fb1:2" }, leaders.Select(l => l.level + ":" + l.leader_id + ":" + l.total));

		// What the next start reads from the caches: the Facebook leaders, and none for Game Center.
		Func<SocialNetwork, PandaScoreSource> source = network => new PandaScoreSource(network, TheGame.writableTextStorage, TheGame.defaultSerializationAggregator, TheGame.pandaService);
		Assert.Equal(2, source(SocialNetwork.Facebook).getLeaders().Count());
		Assert.Empty(source(SocialNetwork.Gamecenter).getLeaders());
		PandaServer.Stop();
	}

	// The main menu's "Common" object, its Start (which builds the whole menu) left out.
	static GUI_MainScene MainMenu()
	{
		var common = GameTest.Make("Common", typeof(GUI_MainScene));
		common.SetActive(false);
		return common.GetComponent<GUI_MainScene>();
	}

	[Fact]
	public void TwoFailedFacebookLoginsLeaveThePlayerLoggedOut()
	{
		StartGame();
		VALRORIOSocial.init();
		int failed = 0;
		VALRORIOSocial.onLoginError += () => failed++;
		var menu = MainMenu();
		menu.onFacebookGroup();
		menu.onFacebookGroup();
		Assert.Equal(2, failed);
		Assert.False(VALRORIOSocial.isLogin());
		PandaServer.Stop();
	}

	[Fact]
	public void FailedPlayGamesSignInReachesTheMainMenu()
	{
		StartGame();
		MainMenu().onGooglePlay();
		Assert.False(TheGame.gameService.IsAvaliable);
		Assert.Null(TheGame.gameService.onAuthenticateFailed);
		Assert.True(Wait(() => UnityEngine.Object.FindObjectOfType<Dialog_Message>() != null));
		var dialog = UnityEngine.Object.FindObjectOfType<Dialog_Message>();
		Assert.Equal("[Message/Android/PlayGameError]", typeof(Dialog_Message).GetField("description", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog));
		PandaServer.Stop();
	}

	// A won level (the level set-up of the level tests): one Peasant, killed.
	static void WinLevel()
	{
		GameTest.StartServer();
		GameTest.ResetStatics(typeof(Stat), typeof(GUI_LeaderboardDialog), typeof(Dialog_Message));
		LevelScene.Open("Level_2_1", 20, null, new LevelScene.WaveSpec(1, 10, LevelScene.Peasant));
		LevelScene.RunUntil(() => LevelScene.Enemies().Length == 1, 30);
		LevelScene.Enemies()[0].kill();
		Assert.True(TheGame.instance.levelComplete);
	}

	static List<string> Events()
	{
		return PandaServer.statEvents.Select(e => e.fields["event"]).ToList();
	}

	[Fact]
	public void LevelWinSendsItsEventsAndTheSessionItsTime()
	{
		WinLevel();
		Assert.True(Wait(() => Events().Contains("level.win.rewind")));
		var win = PandaServer.statEvents.Single(e => e.fields["event"] == "level.win").fields;
		Assert.Equal(new[] { "4", "20", "1", "3" }, new[] { win["level"], win["param1"], win["param3"], win["param4"] });
		Assert.Contains("level.start", Events());
		Assert.Contains("session.start", Events());

		Thread.Sleep(1100);
		Frames.ApplicationPause(true);
		Assert.Equal("session.end", Events().Last());
		Assert.True(StatisticsController.instance.getCounterValue(StatisticsController.Counters.TimeSpendCommon) >= 1);
		PandaServer.Stop();
	}

	static void AssertSignedOut(GUI_LeadersWindow window)
	{
		Assert.True(Wait(() => !window.waitIcon.activeSelf));
		Assert.False(window.tableGO.activeSelf);
		Assert.True(window.shouldLoginGO.activeSelf || window.unconnectionGO.activeSelf);
	}

	// A nine-path button hears its taps through a raycast, which the engine stand-in has not: the tap raises its onClick.
	static Delegate OnClick(GameObject button)
	{
		return (Delegate)typeof(GUI_NinePath_Button).GetField("onClick", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button.GetComponent<GUI_NinePath_Button>());
	}

	[Fact]
	public void WonLevelShowsItsStarsAndItsLeaderboardWithThePlayerSignedOut()
	{
		WinLevel();
		Menu_Victory victory = null;
		Assert.True(Wait(() => (victory = UnityEngine.Object.FindObjectOfType<Menu_Victory>()) != null && OnClick(victory.transform.Find("LeadersButton").gameObject) != null));
		Assert.True(Wait(() => !victory.twistingSouls.activeSelf));
		// Signed out of every leaderboard, the leader line gives the player's stars on the level (3 of its 15).
		Assert.Equal("Your:17@0,0 stars:17@51,0 on:17@110.5,0 this:17@144.5,0 mission::17@195.5,0 3/15:17@280.5,0",
			LanguageTests.Layout(victory.leaderLabel.gameObject));

		OnClick(victory.transform.Find("LeadersButton").gameObject).DynamicInvoke();
		var dialog = GUI_LeaderboardDialog.instance;
		Assert.True(Wait(() => dialog.facebookWindow.gameObject.activeSelf));
		Assert.Equal("Dry Wells", dialog.transform.Find("MissionName").GetComponent<SpriteText>().Text);
		AssertSignedOut(dialog.facebookWindow);

		OnClick(dialog.googleplayButton.transform.Find("ActiveButton").gameObject).DynamicInvoke();
		Assert.False(dialog.facebookWindow.gameObject.activeSelf);
		AssertSignedOut(dialog.googleplayWindow);

		dialog.transform.Find("ExitSceneButton").GetComponent<UIButton>().SimulateClick();
		Assert.True(Wait(() => !dialog.gameObject.activeSelf));
		PandaServer.Stop();
	}
}

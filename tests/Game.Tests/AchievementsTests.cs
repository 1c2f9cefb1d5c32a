/*
 * Drives achievements through the statistics counters of a fresh game and checks what they award
 * and what the screens show. NewGame restarts the game with the statistics, profiles, achievements
 * and main-thread helper, then adds the GUI camera and loaders the window and pages need. The
 * first two tests feed counters and read back the earned list, souls and counters. The third wires
 * the achievements and statistics pages by hand, runs frames and compares the texts the pages put
 * out.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementsTests
{
	// A new game with the main menu's GUI camera, texture loader and main-thread pump, which the
	// achievement window and the pages need.
	internal static StatisticsController NewGame()
	{
		var path = GameTest.Restart(typeof(StatisticsController), typeof(ProfilesManager), typeof(Achievements), typeof(HomeThreadHelper));
		// On Android the data path is the package archive, where the texture loader looks for textures.
		var apk = Path.Combine(path, "game.apk");
		// The empty archive is created and closed at once, so the file exists without a handle
		// left open on it.
		ZipFile.Open(apk, ZipArchiveMode.Create).Dispose();
		Environment.SetEnvironmentVariable("GAME_APP_DATA_PATH", apk);
		var cam = GameTest.Make("GUI_Camera", typeof(Camera));
		cam.tag = "GUICamera";
		cam.camera.orthographicSize = 384;
		GameTest.Make("AsyncLoader", typeof(ExecutionManager), typeof(AsyncLoader));
		GameTest.Make("HomeThreadHelper", typeof(HomeThreadHelper));
		return StatisticsController.instance;
	}

	[Fact]
	public void ACounterPassingTwoCountsEarnsBothOnceWithTheirSoulsAndTheWindowShowsThemInTurn()
	{
		var stats = NewGame();
		// The first call takes the kill counter from 0 to 1000, past both thresholds, so both
		// achievements are earned together. The second call takes it to 1005, which must earn
		// neither of them again.
		stats.addOtherCounter(StatisticsController.Counters.EnemyDie, 1000);
		stats.addOtherCounter(StatisticsController.Counters.EnemyDie, 5);

		Assert.Equal(new[] { "Kill100Enemies", "Kill1000Enemies" }, stats.getValuesFromList(StatisticsController.Lists.Achievements));
		// The window below shows 2 souls for Hunter and 5 for Slayer, so the total is 7, and
		// SoulGainForAchievements holds the same sum.
		Assert.Equal(2 + 5, stats.Souls);
		Assert.Equal(2, stats.getCounterValue(StatisticsController.Counters.AchievementsCount));
		Assert.Equal(7, stats.getCounterValue(StatisticsController.Counters.SoulGainForAchievements));

		var window = GameObject.Find("AchievementWindow(Clone)");
		var title = window.transform.Find("Title").GetComponent<SpriteText>();
		var souls = window.transform.Find("SoulsCount").GetComponent<SpriteText>();
		// The window shows one earned achievement at a time, the first in turn before the second,
		// so each title is waited for before its souls are read.
		MenuTests.RunUntil(() => title.Text == "Hunter", 20);
		Assert.Equal("2", souls.Text);
		MenuTests.RunUntil(() => title.Text == "Slayer", 20);
		Assert.Equal("5", souls.Text);
	}

	[Fact]
	public void AnAchievementIsEarnedOnceOnlyForItsGameTypeAndOnlyWhenItsCountIsReached()
	{
		var stats = NewGame();
		Achievements.instance.ToList().Add(new Achievements.Achievement { ident = "SharewareWin", stat_name = "Wins", stat_count = 1, award_souls = 3, gameType = "shareware" });
		stats.addOtherCounter(StatisticsController.Counters.Wins, 1);
		// Neither the win nor completing that achievement by name may earn it, and 99 kills stay
		// one short of Kill100Enemies's count of 100 (the 37/100 below).
		Achievements.instance.completeAchieve("SharewareWin");
		stats.addOtherCounter(StatisticsController.Counters.EnemyDie, 99);
		Assert.Empty(stats.getValuesFromList(StatisticsController.Lists.Achievements));
		Assert.Equal(0, stats.Souls);

		// 99 + 1 = 100 reaches the count, so Kill100Enemies is earned now.
		stats.addOtherCounter(StatisticsController.Counters.EnemyDie, 1);
		Assert.Equal(new[] { "Kill100Enemies" }, stats.getValuesFromList(StatisticsController.Lists.Achievements));
		// Completing it again by name and one more kill still leave a single entry and its 2
		// souls, which SoulGain also shows.
		Achievements.instance.completeAchieve("Kill100Enemies");
		stats.addOtherCounter(StatisticsController.Counters.EnemyDie, 1);
		Assert.Single(stats.getValuesFromList(StatisticsController.Lists.Achievements));
		Assert.Equal(2, stats.Souls);
		Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.AchievementsCount));
		Assert.Equal(2, stats.getCounterValue(StatisticsController.Counters.SoulGain));
	}

	/// <summary>
	/// A tab as GUI_StatAchievController is given it: a named child holding an active button and a
	/// disabled panel.
	/// </summary>
	static GameObject Tab(GameObject page, string name)
	{
		var tab = GameTest.Child(page, name);
		GameTest.Child(tab, "ActiveButton", typeof(GUI_NinePath_Button));
		GameTest.Child(tab, "DisabledButton", typeof(GUI_NinePath_Panel));
		return tab;
	}

	// The texts a parser or a label put under obj, spaces left out.
	static string Shown(Transform obj)
	{
		// Joins every label under obj and drops the spaces, so the assertions need not know how
		// the texts are split into labels or spaced.
		return string.Concat(obj.GetComponentsInChildren<SpriteText>().Select(t => t.Text)).Replace(" ", "");
	}

	[Fact]
	public void ThePagesShowTheAchievementsWithProgressAndTheProfileCounters()
	{
		var stats = NewGame();
		// These feed the statistics row checked at the end. 3725 seconds is 3600 + 125, which
		// shows as 1 hour 2 minutes. Gold is 40 + 15 = 55. The three monster kills give the "3"
		// shown, not the 37 counted here.
		stats.addOtherCounter(StatisticsController.Counters.EnemyDie, 37);
		stats.addOtherCounter(StatisticsController.Counters.TimeSpendCommon, 3725);
		stats.addOtherCounter(StatisticsController.Counters.GoldGainFromMonster, 40);
		stats.addOtherCounter(StatisticsController.Counters.GoldGainFromSell, 15);
		foreach (var enemy in new[] { "Peasant", "Peasant", "Berserker" })
			stats.addMonsterKill(enemy);
		Achievements.instance.completeAchieve("WinWithoutTowers");          // 5 souls

		// The page as the main menu holds it: tabs, the achievements list and the statistics rows.
		var page = new GameObject("StatObjs");
		// The page is built inactive and switched on at the end of the wiring, so its components
		// start with their fields already set.
		page.SetActive(false);
		var achieve = GameTest.Child(page, "Achievements", typeof(GUI_AchieveController));
		var list = GameTest.Child(achieve, "Scroll", typeof(UIScrollList)).GetComponent<UIScrollList>();
		achieve.GetComponent<GUI_AchieveController>().statScroll = list;
		achieve.GetComponent<GUI_AchieveController>().achieveLineGO = Resources.Load("Achievements/AchieveLine") as GameObject;
		var stat = GameTest.Child(page, "Statistics");
		stat.SetActive(false);
		var rows = GameTest.Child(stat, "Scroll", typeof(UIScrollList)).GetComponent<UIScrollList>();
		stat.AddComponent<GUI_StatParser>().curTextFormat.textGO = "GUI/Statistics/StatText";
		var statPage = stat.AddComponent<GUI_StatController>();
		statPage.scroll = rows;
		statPage.titleGO = Resources.Load("GUI/Statistics/StatTitle") as GameObject;
		statPage.rowGO = Resources.Load("GUI/Statistics/StatRow") as GameObject;
		statPage.statStrings = new[] {
			new GUI_StatController.StatisticOutput { text = "Common", type = GUI_StatController.StatisticOutput.OutputType.Title },
			new GUI_StatController.StatisticOutput { text = "Kills" }, new GUI_StatController.StatisticOutput { text = "Gold" },
			new GUI_StatController.StatisticOutput { text = "Time" }, new GUI_StatController.StatisticOutput { text = "Souls" } };
		var tabs = page.AddComponent<GUI_StatAchievController>();
		tabs.achieveWindow = achieve;
		tabs.statWindow = stat;
		tabs.achieveButton = Tab(page, "AchieveTab");
		tabs.statisticButton = Tab(page, "StatTab");
		page.SetActive(true);
		Frames.Run(3);

		var titles = list.GetComponentsInChildren<SpriteText>().Where(t => t.name == "Title").ToList();
		// Two achievements share a row, rounded up; for example, 9 achievements fill (9 + 1) / 2 =
		// 5 rows.
		Assert.Equal((Achievements.instance.Count + 1) / 2, list.Count);
		var kills = titles.Single(t => t.Text == "Hunter").transform.parent;
		Assert.Equal("37/100", Shown(kills.Find("ProgressBar_Back")));
		Assert.Equal("Kill100enemies.", Shown(kills.Find("Description")));
		var won = titles.Single(t => t.Text == "Bare hands").transform.parent;
		// An achievement that has been earned shows no progress bar.
		Assert.False(won.Find("ProgressBar_Back").gameObject.activeSelf);

		// Clicking the statistics tab must hide the achievements window.
		GameTest.Click(tabs.statisticButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>());
		Frames.Run(1);
		Assert.False(achieve.activeSelf);
		// The shipped table's rows: a title, then names and counters two to a row.
		Func<int, string, string> cell = (i, column) => Shown(rows.GetItem(i).transform.Find(column));
		var time = TheGame.localization.getLocalizedString("1 [Stat/Hours] 2 [Stat/Minutes]").Replace(" ", "");
		Assert.Equal(new[] { "Overall", "Enemieskilled3", "Goldearned55", "Timeplayed" + time, "Soulsearned5" }, new[] { Shown(rows.GetItem(0).transform),
			cell(1, "LeftCollumn"), cell(1, "RightCollumn"), cell(2, "LeftCollumn"), cell(2, "RightCollumn") });
	}
}

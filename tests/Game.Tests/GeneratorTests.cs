using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GameGenerator;
using UnityEngine;
using Xunit;
using static LevelScene;

// The mission briefing's modes and the generated waves of the Softcore modes above 0.
public class GeneratorTests : IDisposable
{
	public void Dispose() { Close(); }

	// The main menu scene's objects the briefing goes through: "Common" (GUI_MainScene, its Start, which builds the
	// whole menu, left out) and the map ("MapObjs") with the buttons and panels its controller moves aside.
	static GUI_MainScene MainMenu()
	{
		GameTest.Restart(typeof(TheGame), typeof(StatisticsController), typeof(ProfilesManager), typeof(SkillTreeController),
			typeof(GUI_MainScene), typeof(GUI_MainMapController), typeof(BackButton), typeof(AudioManager), typeof(Fader), typeof(GameSettings));
		Application.LoadLevel(TheGame.MainMenuName);
		GameTest.Make("Main Camera", typeof(Camera)).tag = "MainCamera";
		GameTest.Make("Music", typeof(AudioSource));
		var map = GameTest.Make("MapObjs", typeof(GUI_MainMapController));
		Func<GameObject, string, Type[], GameObject> child = (parent, name, types) =>
		{
			var go = GameTest.Make(name, types);
			go.transform.parent = parent.transform;
			return go;
		};
		var gui = child(map, "GUI", Type.EmptyTypes);
		foreach (var name in new[] { "ButtonLibrary", "ButtonProgress", "ButtonUpgrade", "ButtonLeaders", "Panel", "ButtonPrev", "ButtonOpt", "ButtonShop" })
			child(gui, name, Type.EmptyTypes);
		var scene = child(map, "GUI_MainScene", Type.EmptyTypes);
		child(scene, "PlayButton", Type.EmptyTypes);
		child(scene, "Credits", new[] { typeof(GUI_NinePath_Button) });
		var social = child(scene, "Social", Type.EmptyTypes);
		child(social, "SocialTwitter", new[] { typeof(ScreenPlacement) });
		child(social, "SocialLike", new[] { typeof(ScreenPlacement) });
		child(map, "MissionSelect", Type.EmptyTypes);
		child(map, "Logo", new[] { typeof(PackedSprite) });
		var common = GameTest.Make("Common", typeof(GUI_MainScene)).GetComponent<GUI_MainScene>();
		common.enabled = false;
		common.mapObjs = map;
		return common;
	}

	// A new profile's saves run on ProfilesManager's worker thread, which serializes the profile: a change made
	// meanwhile makes that save fail. Waits until the saves queued so far are done.
	static StatisticsController SavedProfile()
	{
		var stat = StatisticsController.instance;
		var queue = (AsyncTaskQueue)typeof(ProfilesManager).GetField("taskQueue_", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		var done = new System.Threading.ManualResetEventSlim();
		queue.executeAsyncTask(o => done.Set(), null);
		Assert.True(done.Wait(5000));
		return stat;
	}

	static string[] Icons(Window_Mission window)
	{
		return window.modePanels.Select(p => p.icon.GetCurAnim().name).ToArray();
	}

	[Fact]
	public void BriefingOffersTheModesThePlayerHasEarnedMarkedByTheirWeightAgainstHisSkillAndStartsTheChosenOne()
	{
		var errors = Errors(() =>
		{
			var menu = MainMenu();
			var stats = SavedProfile();
			stats.addCompletedLevel("Level_2_1", 3, 0);
			// The player's towers and skills: 4 towers of the first chapter, whose opened page has 2 of its 6 skills
			// at their top level (6 of 18): difficulty 4 x 1/3.
			foreach (var tower in new[] { "GunTower_lvl1", "GrenadierTower_lvl1", "SniperTower_lvl1", "SpamerTower_lvl1" })
				stats.addToList(StatisticsController.Lists.Towers, tower);
			for (int i = 0; i < 3; i++)
			{
				stats.addSkillLevel("guntower_damage");
				stats.addSkillLevel("guntower_radius");
			}
			stats.addToList(StatisticsController.Lists.Popups, "NewMode");   // the new mode's hint seen before
			Frames.Run(2);
			// The level's map icon: its button's parent is named after the level.
			var button = GameTest.Make("Button", typeof(UIButton)).GetComponent<UIButton>();
			button.transform.parent = GameTest.Make("Level_2_1").transform;

			menu.OpenBriefing(button);
			var window = menu.missionDialog;
			Assert.True(window.isShowed);
			// The level's title, and its description wrapped at the briefing's width (250).
			Assert.Equal("Dry Wells", window.transform.Find("Title").GetComponent<SpriteText>().Text);
			Assert.Equal("The:17@0,0 desert:17@42.5,0 tribes:17@110.5,0 march:17@178.5,0 on:17@0,-17.85 the:17@34,-17.85 wells.:17@76.5,-17.85 "
				+ "Hold:17@144.5,-17.85 them:17@195.5,-17.85 back.:17@0,-35.7", LanguageTests.Layout(window.transform.Find("Description").gameObject));
			// Weights against the heaviest mode of all levels (6000) on a scale of 24: the level's own difficulty 300
			// gives 1.2 (easy), mode 1's waves 420 give 1.68 (hard); mode 2 waits for a star in mode 1, Hardcore for
			// one on Level_1_3.
			Assert.Equal(new[] { "Easy", "Hard", "Lock", "Lock", "Lock" }, Icons(window));
			Assert.Equal(new[] { true, true, false, false, false }, window.modePanels.Select(p => p.button.buttonEnable));

			window.Close();
			stats.addCompletedLevel("Level_1_3", 1, 0);
			menu.OpenBriefing(button);
			Assert.Equal("Hardcore", Icons(window)[4]);

			GameTest.Click(window.modePanels[1].button);
			Assert.Equal(1, GameSettings.modeSettings.modeId);
			Assert.Equal("Level_2_1", TheGame.sceneToLoad);
		});
		Assert.Empty(errors);
	}

	[Fact]
	public void IntroWindowOpensOnTheMapAndItsWatchButtonPlaysTheMovie()
	{
		var errors = Errors(() =>
		{
			var menu = MainMenu();
			Frames.Run(2);
			menu.VideoIntro();
			var window = menu.missionDialogIntro;
			Assert.True(window.isShowed);
			Frames.Run(1);

			bool played = false;
			VideoPlayer.instance.onPlayEnd += () => played = true;
			GameTest.Click(window.transform.Find("WatchButton"));
			Assert.False(window.isShowed);
			RunUntil(() => played, 2);
		});
		Assert.Empty(errors);
	}

	static readonly Dictionary<string, int> weights = new Dictionary<string, int> { { "Peasant", 30 }, { "Berserker", 90 } };

	[Fact]
	public void Mode1PlaysWavesGeneratedFromTheLevelsFilesWithItsMoney()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, null, new WaveSpec(5, 10, Peasant));
			GameSettings.modeSettings = TheGame.gameModeSettings[1];
			Load("Level_2_1");
			var manager = WavesManager.instance;
			Assert.Equal(150, GameSettings.instance.money);
			var waves = manager.waves;
			Assert.Equal(new[] { "Wave_1", "Wave_2", "Wave_3" }, waves.Select(w => w.name));
			Assert.Equal(waves, manager.GetComponentsInChildren<Wave>());   // the scene's wave is gone
			// Wave 1 (weight 60) may only have villagers (the northmen come from wave 2 on): their one group that
			// fits, 2 Peasants (60), on the level's one spawn point; it starts after 60 s, and each later one 30 s
			// (at least) after the one before (2 units x 1 s x 3) and pays 30 for an early start.
			var first = waves[0].divisions.Single();
			var peasant = TheGame.instance.objectsLibrary.getObjectByPath(Peasant);
			Assert.Equal(new[] { peasant, peasant }, first.units);
			Assert.Equal(GameObject.Find("SpawnPoint_1").GetComponent<SpawnPoint>(), first.spawnPoint);
			Assert.Equal(1f, first.spawnInterval);
			Assert.Equal(new[] { 60f, 30f }, waves.Take(2).Select(w => w.timeToStart));
			Assert.Equal(new[] { 0, 30, 30 }, waves.Select(w => w.waveCost));
			// The other waves' groups are drawn at random, within the waves' weights 150 and 210.
			var load = waves.Select(w => w.divisions.Single().units.Sum(u => weights[u.name])).ToArray();
			Assert.InRange(load[1], 60, 150);
			Assert.InRange(load[2], 60, 210);

			// Wave 2 starts at 90 s: until then only wave 1's units come (dressed on the loader's worker thread, which
			// is given real time too).
			MenuTests.RunUntil(() => Enemies().Length == 2, 80);
			Assert.All(Enemies(), e => Assert.StartsWith("Peasant", e.name));
		});
		Assert.Empty(errors);
	}

	// With the wave-time skill at level 1 (0.9) the generated waves come sooner, as the level's own would: wave 1 after
	// 54 s and wave 2 27 s later.
	[Fact]
	public void GeneratedWavesComeSoonerWithTheWaveTimeSkill()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => StatisticsController.instance.skills["player_wavetime"] = 1, new WaveSpec(5, 10, Peasant));
			GameSettings.modeSettings = TheGame.gameModeSettings[1];
			Load("Level_2_1");
			Assert.Equal(new[] { 54f, 27f }, WavesManager.instance.waves.Take(2).Select(w => (float)Math.Round(w.timeToStart, 3)));
		});
		Assert.Empty(errors);
	}

	// The briefing offers Veteran on any level with a star in Normal: on Level_1_4 its five waves come from the
	// level's files, on the level's spawn point, and are played out.
	[Fact]
	public void Mode1OnAnotherLevelPlaysItsGeneratedWaves()
	{
		var errors = Errors(() =>
		{
			Open("Level_1_4", 100, null, new WaveSpec(5, 10, Peasant));
			GameSettings.modeSettings = TheGame.gameModeSettings[1];
			Load("Level_1_4");
			var manager = WavesManager.instance;
			Assert.Equal(150, GameSettings.instance.money);
			Assert.Equal(5, manager.waves.Length);
			var spawn = GameObject.Find("SpawnPoint_1").GetComponent<SpawnPoint>();
			Assert.All(manager.waves.SelectMany(w => w.divisions), d => Assert.Equal(spawn, d.spawnPoint));

			// The player calls each wave with the spawn point's wave button, which shows once the wave before has sent
			// all its units (dressed on the loader's worker thread, given real time too).
			var button = GameObject.Find("GUI_Startwave").transform.Find("Startwave_Button(Clone)_SpawnPoint_1");
			for (int i = 0; i < 5; i++)
			{
				MenuTests.RunUntil(() => button.gameObject.activeSelf, 60);
				button.GetComponentInChildren<UIButton>().SimulateClick();
			}
			Assert.Equal(WavesManager.StateType.NoMoreWaves, manager.State);
			MenuTests.RunUntil(() => manager.waves[4].leftWaveUnits == 0, 60);
			Assert.NotEmpty(Enemies());
		});
		Assert.Empty(errors);
	}

	// The generator writes each social group's weight as an expression with its relation (0.5) and has the
	// Evaluator read it back: a culture that writes a decimal comma must not break it.
	[Fact]
	public void GeneratedWavesDoNotDependOnTheCulturesNumberFormat()
	{
		GameTest.Restart(typeof(TheGame));
		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			var level = new GameGeneratorFactory().create().generateLevel("Level_2_1", 1);
			Assert.Equal(3, level.waves.Count);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	// A mode's weight (the briefing's difficulty mark) is the sum of its waves' weights in its two-digit folder, and 0
	// without them; a mode with its waves but no level file (Level_2_1's Hardcore) is not generated.
	[Fact]
	public void ModeWeightSumsItsWavesAndAModeWithoutItsLevelFileGeneratesNothing()
	{
		GameTest.Restart(typeof(TheGame));
		Assert.Equal(180 + 300 + 420 + 540, TheGame.gameGeneratorParameters.getModeWeight("Level_2_1", 3));
		Assert.Equal(0, TheGame.gameGeneratorParameters.getModeWeight("Level_2_1", 5));   // no waves file: no weight
		var log = new List<string>();
		Application.LogCallback listen = (m, s, t) => log.Add(m);
		Application.logMessageReceived += listen;
		try { Assert.Null(new GameGeneratorFactory().create().generateLevel("Level_2_1", 4)); }
		finally { Application.logMessageReceived -= listen; }
		Assert.Contains("Can't get the level description!", log);
	}

	// The level files' priorities are expressions over the wave's index and count that may call the game's functions
	// next to NCalc's own.
	[Fact]
	public void EvaluatorComputesAnExpressionWithTheGamesFunctions()
	{
		var evaluator = new Evaluator();
		evaluator.addFunction("twice", args => 2 * Convert.ToSingle(args[0]));
		evaluator.addFunction("half", args => Convert.ToSingle(args[0]) / 2);
		var wave = new Dictionary<string, object> { { "waveIndex", 3 }, { "wavesCount", 5 } };
		Assert.Equal(6f + 2.5f + 5f, evaluator.evaluate("twice(waveIndex) + half(wavesCount) + Max(waveIndex, wavesCount)", wave));
	}
}

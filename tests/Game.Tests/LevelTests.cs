using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;

public class LevelTests : IDisposable
{
	public void Dispose() { Close(); }

	static GameSettings settings { get { return GameSettings.instance; } }
	static StatisticsController stats { get { return StatisticsController.instance; } }

	// A first win completes achievements; their banner loads its art on a worker thread and shows on a later
	// frame: wait for it, so that its call does not land in the next test.
	static void AchievementShown()
	{
		RunUntil(() => GameObject.Find("SoulsCount") != null && GameObject.Find("SoulsCount").GetComponent<SpriteText>().Text != "", 5);
	}

	// What the next process finds on disk.
	static StatisticsController Reloaded()
	{
		GameTest.ResetStatics(typeof(StatisticsController), typeof(ProfilesManager));
		return StatisticsController.instance;
	}

	// A button of the level's end dialog, once its counters have run and its buttons answer taps.
	static void Press<T>(string button) where T : WindowWithCounter
	{
		T dialog = null;
		RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<T>()) != null, 10);
		var nine = dialog.transform.Find(button).GetComponent<GUI_NinePath_Button>();
		var onClick = typeof(GUI_NinePath_Button).GetField("onClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		RunUntil(() => onClick.GetValue(nine) != null, 10);
		GameTest.Click(nine);
	}

	// The level is loaded again through the loader scene.
	static void Reloading(int health)
	{
		RunUntil(() => Application.loadedLevelName == "SceneLoader", 3);
		RunUntil(() => Application.loadedLevelName == "Level_2_1" && settings != null && settings.health == health, 1);
	}

	[Fact]
	public void LevelIsPlayedToVictoryWithStarsAndSoulsSaved()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, null, new WaveSpec(5, 10, Peasant, Peasant), new WaveSpec(10, 10, Peasant, Berserker));
			Assert.Equal(100, settings.money);

			RunUntil(() => Enemies().Length == 1, 60);
			Enemies()[0].kill();
			Assert.Equal(105, settings.money);                       // a Peasant's reward
			RunUntil(() => settings.health < 20, 60);
			Assert.Equal(19, settings.health);                       // the second Peasant got through
			Assert.False(TheGame.instance.levelComplete);

			RunUntil(() => Enemies().Length == 2, 60);
			Enemies()[0].kill();
			Assert.False(TheGame.instance.levelComplete);
			Enemies()[0].kill();
			Assert.Equal(122, settings.money);
			Assert.True(TheGame.instance.levelComplete);
			Assert.Equal(3, TheGame.lastMissionStarsCount);
			AchievementShown();

			Press<Menu_Victory>("NextButton");
			RunUntil(() => Application.loadedLevelName == TheGame.MainMenuName, 3);
		});
		Assert.Empty(errors);

		var saved = Reloaded();
		Assert.Equal(3, saved.levelStars("Level_2_1", 0));
		// kills 3 x 5/10, gold 122 x 5/100, health 19 x 2, stars 100 + 250 + 500, first win bonus 50, and achievements
		Assert.Equal(1 + 6 + 38 + 850 + 50 + settings.achievementsSoulsOnThisLevel[1], saved.Souls);
		Assert.Equal(3, saved.getCounterValue(StatisticsController.Counters.EnemyDie));
		Assert.Equal(1, saved.getCounterValue(StatisticsController.Counters.LiveSpend));
		Assert.Equal(1, saved.getCounterValue(StatisticsController.Counters.Wins));
		Assert.Equal(-3f, saved.easyPlayPoints);
	}

	// The wave button (GUI_Startwave) starts the wave early and pays 1 + waveCost x time left / time to start;
	// a wave that starts on its timer pays nothing, and only later waves count as early starts.
	[Fact]
	public void EarlyWaveStartPaysForTheTimeLeft()
	{
		Open("Level_2_1", 20, null, new WaveSpec(20, 30, Peasant), new WaveSpec(4, 30, Peasant));
		Frames.RunFor(5);
		var button = GameObject.Find("Startwave_Button(Clone)_SpawnPoint_1").GetComponentInChildren<UIButton>();
		button.SimulateClick();
		Assert.Equal(100 + 1 + 22, settings.money);                   // 15 s of 20 left: 1 + floor(30 x 0.75)
		RunUntil(() => Enemies().Length == 1, 0.1f);
		Assert.Equal(23, stats.getCounterValue(StatisticsController.Counters.GoldGainFromPrewave));
		Assert.Equal(0, stats.getCounterValue(StatisticsController.Counters.PrewaveCount));

		RunUntil(() => WavesManager.instance.State == WavesManager.StateType.NoMoreWaves, 60);
		Assert.Equal(123, settings.money);
	}

	// Health lost is the enemy's power; at exactly 0 the level is lost: time stops, the defeat dialog opens,
	// half souls are paid and the adaptive points move towards easier.
	[Fact]
	public void LevelIsLostWhenHealthReachesZero()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 3, null, new WaveSpec(1, 0, Peasant, Berserker));
			RunUntil(() => settings.health < 3, 60);
			Assert.Equal(2, settings.health);
			Assert.False(TheGame.instance.levelComplete);

			RunUntil(() => settings.health < 2, 60);
			Assert.Equal(0, settings.health);
			Assert.True(TheGame.instance.levelComplete);
			Assert.True(TheGame.pause);
			Assert.Equal(0f, Time.timeScale);
			RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(Menu_Defeat)) != null, 5);
		});
		Assert.Empty(errors);

		var saved = Reloaded();
		Assert.Null(saved.levelStars("Level_2_1", 0));
		Assert.Equal(2, saved.Souls);                                        // gold 100 x 5/100 x 0.5
		Assert.Equal(1, saved.getCounterValue(StatisticsController.Counters.Loss));
		Assert.Equal(2f, saved.easyPlayPoints);
	}

	static void WinWithOneKill()
	{
		RunUntil(() => Enemies().Length == 1, 60);
		Enemies()[0].kill();
		Assert.True(TheGame.instance.levelComplete);
	}

	// The award table: 1 health for a star, 10 for two, 18 for three.
	[Theory]
	[InlineData(18, 3)]
	[InlineData(17, 2)]
	[InlineData(10, 2)]
	[InlineData(9, 1)]
	public void StarsFollowTheHealthLeft(int health, int stars)
	{
		Open("Level_2_1", health, null, new WaveSpec(1, 0, Peasant));
		WinWithOneKill();
		AchievementShown();
		Assert.Equal(stars, TheGame.lastMissionStarsCount);
		Assert.Equal(stars, Reloaded().levelStars("Level_2_1", 0));
	}

	// A repeat win (the victory dialog's Restart) pays no souls for stars held before and half the mode's bonus; the
	// best stars stay.
	[Fact]
	public void RepeatWinPaysLessThanTheFirst()
	{
		Open("Level_2_1", 20, null, new WaveSpec(1, 0, Peasant));
		WinWithOneKill();
		AchievementShown();
		int achievements = settings.achievementsSoulsOnThisLevel[1];
		Assert.Equal(0 + 5 + 40 + 850 + 50 + achievements, stats.Souls);   // kills 1 x 5/10, gold 105 x 5/100, health 20 x 2

		maxHealth = 9;
		Press<Menu_Victory>("RestartButton");
		Reloading(9);
		WinWithOneKill();
		Assert.Equal(1, TheGame.lastMissionStarsCount);
		Assert.Equal(0, settings.achievementsSoulsOnThisLevel[1]);
		Assert.Equal(945 + achievements + 0 + 5 + 18 + 0 + 25, stats.Souls);
		Assert.Equal(3, Reloaded().levelStars("Level_2_1", 0));
	}

	static float[] SoundVolumes()
	{
		var volumes = new System.Collections.Generic.List<float>();
		PoolsAggregator.instance.soundsPool.applyToAll(x => volumes.Add(x.GetComponent<AudioSource>().volume), true);
		return volumes.Distinct().ToArray();
	}

	// The speed button's boost doubles the time scale; back pauses: time stops, input is off, the sounds fade out
	// and the pause dialog opens. Its Resume brings them back at the chosen speed; its Quit, confirmed, loads the main
	// menu through the loader scene at normal speed.
	[Fact]
	public void PauseStopsTimeAndBoostSpeedsItUp()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, null, new WaveSpec(1, 0, Peasant), new WaveSpec(60, 0, Peasant));
			RunUntil(() => Enemies().Length == 1, 60);
			var enemy = Enemies()[0];
			GUI_Info.instance.transform.Find("Wave/Boost/Last").GetComponent<UIButton>().SimulateClick();
			Frames.RunFor(0.6f);
			Assert.Equal(2f, Time.timeScale);
			float x = enemy.transform.position.x;
			Frames.RunFor(1);
			Assert.InRange(enemy.transform.position.x - x, 39f, 41f);         // speed 20, two seconds a second

			Assert.Equal(new[] { 1f }, SoundVolumes());
			Func<Transform> pauseMenu = () =>
			{
				Menu_Pause dialog = null;
				RunUntil(() => (dialog = (Menu_Pause)UnityEngine.Object.FindObjectOfType(typeof(Menu_Pause))) != null, 3);
				return dialog.transform;
			};
			Input.SimulateKeyDown(KeyCode.Escape);
			RunUntil(() => SoundVolumes().SequenceEqual(new[] { 0f }), 1);
			var menu = pauseMenu();
			Assert.True(TheGame.pause);
			Assert.Equal(0f, Time.timeScale);
			x = enemy.transform.position.x;
			Frames.RunFor(1);
			Assert.Equal(x, enemy.transform.position.x);
			Assert.False(((InputController)UnityEngine.Object.FindObjectOfType(typeof(InputController))).enabled);

			GameTest.Click(menu.Find("ResumeButton"));
			Assert.False(TheGame.pause);
			Assert.Equal(2f, Time.timeScale);
			Assert.True(((InputController)UnityEngine.Object.FindObjectOfType(typeof(InputController))).enabled);
			Frames.RunFor(1);
			Assert.Equal(new[] { 1f }, SoundVolumes());

			Input.SimulateKeyDown(KeyCode.Escape);
			GameTest.Click(pauseMenu().Find("QuitButton"));
			Frames.Run(1);
			GameTest.Click(((Menu_Notification)UnityEngine.Object.FindObjectOfType(typeof(Menu_Notification))).transform.Find("QuitButton"));
			Assert.Equal(1f, Time.timeScale);
			RunUntil(() => Application.loadedLevelName == TheGame.MainMenuName, 3);
		});
		Assert.Empty(errors);
	}

	// Adaptive play: a defeat adds 2 points, a restart (the defeat dialog's) 1; at 3, half the normal width, the
	// next play is Easy, with the least damage help. The restart loads the level again through the loader scene,
	// unpaused.
	[Fact]
	public void DefeatAndRestartMakeTheNextLevelEasier()
	{
		Open("Level_2_1", 1, null, new WaveSpec(1, 0, Peasant));
		Assert.Equal(EasyPlay.Mode.Normal, EasyPlay.instance.mode);
		RunUntil(() => TheGame.instance.levelComplete, 60);
		Assert.Equal(0, settings.health);

		Press<Menu_Defeat>("RestartButton");
		Assert.Equal(3f, stats.easyPlayPoints);
		Reloading(1);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(EasyPlay.Mode.Easy, EasyPlay.instance.mode);
		Assert.Equal(0.1f, EasyPlay.instance.minDamage, 3);
	}

	// Skills at level 2: start gold x1.2, rewards x1.1 rounded down, 4 more health in Softcore only. Hardcore
	// offers the towers the player has had (the profile's list), counts its levels from 21 and pays its own
	// souls.
	[Fact]
	public void SkillsAndModeSetTheStartAndTheSouls()
	{
		Open("Level_2_1", 20, null, new WaveSpec(1, 0, Berserker));
		foreach (var skill in new[] { "player_startgold", "player_reward", "player_additionalhealth" })
			stats.skills[skill] = 2;
		stats.addToList(StatisticsController.Lists.Towers, "GunTower_lvl2");
		Load("Level_2_1");
		Assert.Equal(24, settings.health);
		Assert.Equal(120, settings.money);
		Assert.Equal(4, settings.levelIndex);
		Assert.Equal(new[] { "GunTower_lvl1" }, settings.availableTowers.Select(t => t.name));
		RunUntil(() => Enemies().Length == 1, 60);
		Enemies()[0].kill();
		Assert.Equal(133, settings.money);
		AchievementShown();

		GameSettings.modeSettings = TheGame.gameModeSettings[4];
		Load("Level_2_1");
		Assert.Equal("Settings_Hardcore", settings.name);
		Assert.Equal(20, settings.health);
		Assert.Equal(120, settings.money);
		Assert.Equal(24, settings.levelIndex);
		Assert.Equal(new[] { "GunTower_lvl1", "GunTower_lvl2" }, settings.availableTowers.Select(t => t.name));
		int souls = stats.Souls;
		RunUntil(() => Enemies().Length == 1, 60);
		Enemies()[0].kill();
		// Hardcore pays no stars: kills 1 x 5/10, gold 133 x 5/100, health 20 x 2 x 2, and its achievements
		Assert.Equal(souls + 0 + 6 + 80 + settings.achievementsSoulsOnThisLevel[1], stats.Souls);
		Assert.Equal(3, stats.levelStars("Level_2_1", 4));
		Assert.True(stats.containValueInList(StatisticsController.Lists.HardcoreMaps, "Level_2_1"));
	}

	// The debug object's panel at the map's centre, on the GUI camera: its money button, the first, at the screen's
	// centre, gives 1000 gold.
	[Fact]
	public void DebugPanelMoneyButtonGivesGold()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => Make("Debug", null, typeof(GameHelper)), new WaveSpec(100, 0, Peasant));
			UnitsTests.GuiClick(700, 420);
			Assert.Equal(100 + 1000, settings.money);
		});
		Assert.Empty(errors);
	}

	// An effect's looping sound (the shipped SnowRoad clip) goes back to the pool when DestroyThisTimed ends the effect;
	// the one-shot that gets it next ends and goes back too.
	[Fact]
	public void PooledSoundOnceLoopedPlaysAOneShotOnce()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => Make("Effect", go =>
			{
				go.GetComponent<DestroyThisTimed>().lifetime = 1;
				go.GetComponent<SoundPlayer>().sound = "landmarksSFX/SnowRoad";
				go.GetComponent<SoundPlayer>().loop = true;
				go.GetComponent<SoundPlayer>().playOnAwake = true;
			}, typeof(DestroyThisTimed), typeof(SoundPlayer)), new WaveSpec(100, 0, Peasant));
			var sound = GameObject.Find("Effect").GetComponentInChildren<PlayingSound>().gameObject;
			RunUntil(() => !sound.activeSelf, 2);
			while (!sound.activeSelf)
				AudioManager.instance.playSound("landmarksSFX/SnowRoad", null, false);
			RunUntil(() => !sound.activeSelf, 1);
		});
		Assert.Empty(errors);
	}
}

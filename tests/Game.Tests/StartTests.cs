using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	// A fresh start; while run() goes, each scene loaded is recorded and the SceneLoader scene gets its script, as the engine would.
	static List<string> Scenes(Action run)
	{
		GameTest.Restart(typeof(TheGame), typeof(Fader), typeof(AudioManager), typeof(VideoPlayer), typeof(StatisticsController), typeof(ProfilesManager));
		var scenes = new List<string>();
		Action<string> loading = scene =>
		{
			scenes.Add(scene);
			if (scene == "SceneLoader") GameTest.Make("SceneLoader", typeof(SceneLoader));
		};
		Frames.SceneLoading += loading;
		try { run(); }
		finally { Frames.SceneLoading -= loading; }
		return scenes;
	}

	[Fact]
	public void LoadLevelFadesThroughSceneLoaderToTheSceneAtNormalSpeed()
	{
		var scenes = Scenes(() =>
		{
			TheGame.gameSpeed = 3;
			TheGame.LoadLevel(TheGame.MainMenuName);
			Assert.Equal(1, TheGame.gameSpeed);
			Assert.Equal(1, Time.timeScale);

			Frames.RunFor(0.9f);
			Assert.Equal("", Application.loadedLevelName);   // the Fader's one-second fade to black runs first
			LevelScene.RunUntil(() => Application.loadedLevelName == TheGame.MainMenuName, 0.5f);
		});
		Assert.Equal(new[] { "SceneLoader", "MainMenu" }, scenes);
	}

	[Fact]
	public void BootstrapGoesOnToIntroVideo()
	{
		var scenes = Scenes(() =>
		{
			GameTest.Make("AndroidBootstrap", typeof(AndroidBootstrap));
			Frames.Run(2);
		});
		Assert.Equal(new[] { "IntroVideo" }, scenes);
	}

	[Fact]
	public void IntroVideoEndLoadsMainMenuThroughLoadLevel()
	{
		var scenes = Scenes(() =>
		{
			GameTest.Make("VideoScene", typeof(VideoScene));
			LevelScene.RunUntil(() => Application.loadedLevelName == TheGame.MainMenuName, 5);
		});
		Assert.Equal(TheGame.MainMenuName, TheGame.sceneToLoad);
		Assert.Equal(new[] { "SceneLoader", "MainMenu" }, scenes);
	}

	// A build with the "limittime" flag, past its date: LoadLevel shows the expiry message instead of changing the scene,
	// and its quit button closes it.
	[Fact]
	public void LoadLevelPastTheTimeLimitShowsTheExpiryMessageAndTheSceneStays()
	{
		var scenes = Scenes(() =>
		{
			// The build's flags resource, in a resources folder of its own: Flags reads it once, on first use.
			var res = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(res);
			File.WriteAllText(Path.Combine(res, "flags"), "limittime");
			Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", res);
			try { GameTest.ResetStatics(typeof(Flags)); Assert.True(Flags.instance.checkFlag(Flags.GameFlags.limittime)); }
			finally { Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", null); }

			try
			{
				TheGame.LoadLevel(TheGame.MainMenuName);
				Frames.RunFor(2);
				var dialog = GameObject.Find(GameHasExpired.DialogName);
				Assert.NotNull(dialog.GetComponent<GameHasExpired>());
				GameTest.Click(dialog.transform.Find("QuitButton"));
				Frames.Run(1);
				Assert.Null(GameObject.Find(GameHasExpired.DialogName));
			}
			finally { GameTest.ResetStatics(typeof(Flags)); }
		});
		Assert.Empty(scenes);
		Assert.Null(TheGame.sceneToLoad);
	}
}

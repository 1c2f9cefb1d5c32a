using System;
using System.Collections.Generic;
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
			Assert.True(Frames.RunUntil(() => Application.loadedLevelName == TheGame.MainMenuName, 0.5f));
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
			Assert.True(Frames.RunUntil(() => Application.loadedLevelName == TheGame.MainMenuName, 5));
		});
		Assert.Equal(TheGame.MainMenuName, TheGame.sceneToLoad);
		Assert.Equal(new[] { "SceneLoader", "MainMenu" }, scenes);
	}
}

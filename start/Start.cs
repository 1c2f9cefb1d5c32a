// The start: does what the engine does with the game's scenes (loads the boot scene, makes each loaded scene's
// scripts as the code names them), runs frames until the main menu's services have started, then a few seconds more.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

static class Start
{
	static int Main()
	{
		// A data folder of its own (Application.persistentDataPath), set before anything reads it.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "game-data"));
		PandaServer.Start(47800);   // the game server's stand-in, where the shipped configuration points the game

		int errors = 0;
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors++; };
		Frames.SceneLoading += scene =>
		{
			Console.WriteLine("=== scene " + scene);
			Type script = scene == "Bootstrap" ? typeof(AndroidBootstrap) : scene == "IntroVideo" ? typeof(VideoScene)
				: scene == "SceneLoader" ? typeof(SceneLoader) : scene == TheGame.MainMenuName ? typeof(InitTheGame) : null;
			if (script != null) new GameObject(script.Name).AddComponent(script);
			// Every scene holds these two: they run the main-thread callbacks and the game's scheduler.
			new GameObject("HomeThreadHelper").AddComponent<HomeThreadHelper>();
			new GameObject("GameSchedulerHelper").AddComponent<GameSchedulerHelper>();
		};
		Application.LoadLevel("Bootstrap");

		// InitTheGame.initServices ends with the store created (TheGame.store) and AppsFlyer told of the launch.
		FieldInfo store = typeof(TheGame).GetField("store_", BindingFlags.NonPublic | BindingFlags.Static);
		bool started = Frames.RunUntil(Paced(() => Application.loadedLevelName == TheGame.MainMenuName && store.GetValue(null) != null), 60);
		Console.WriteLine(started ? "=== main menu services started" : "=== main menu services did not start");
		Frames.RunUntil(Paced(() => false), 3);
		Console.WriteLine("=== end, script errors: " + errors);
		PandaServer.Stop();
		// The process ends as the app's does: the game's worker threads (AsyncTaskQueue) never stop by themselves.
		Environment.Exit(started && errors == 0 ? 0 : 1);
		return 0;
	}

	// Frames at the engine's pace: each frame's step of real time passes, so the server's answers arrive as they would.
	static Func<bool> Paced(Func<bool> done)
	{
		return () => { Thread.Sleep((int)(Frames.step * 1000)); return done(); };
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A level scene's objects as the engine makes them from the scene file: each object inactive while its
// components get the fields the scene sets, then activated (Awake, OnEnable), Start on the first frame.
// Open loads the level (Application.LoadLevel, as SceneLoader does) and builds the cameras, "Settings" and
// "WavesManager" ("Settings_Hardcore", "WavesManager_Hardcore" in Hardcore) with its Wave and Division
// children and a spawn point with waypoints, "UnitsLayer", "Placeholders", "AsyncLoader", "Tips", and the HUD
// objects the play path calls (the speed and upgrade buttons and the speed icon among them). Units come from the
// ObjectLibrary's prefabs.
static class LevelScene
{
	// Runs frames until done; the test fails if it is not done within the seconds. The saves queued before (a won or
	// lost level's) run out first.
	internal static void RunUntil(Func<bool> done, float seconds = 10)
	{
		GameTest.RunOutTaskQueues();
		Xunit.Assert.True(Frames.RunUntil(done, seconds));
	}

	// One wave: seconds before it starts, its early-start gold, and the library paths of its units
	// (one division on the spawn point, one unit every spawnInterval seconds).
	public class WaveSpec
	{
		public float timeToStart;
		public int waveCost;
		public string[] units;
		public float spawnInterval = 1;
		public WaveSpec(float timeToStart, int waveCost, params string[] units)
		{
			this.timeToStart = timeToStart;
			this.waveCost = waveCost;
			this.units = units;
		}
	}

	public const string Peasant = "Objects/Enemies/Peasant/Peasant";
	public const string Berserker = "Objects/Enemies/Berserker/Berserker";
	public const string Paladin = "Objects/Enemies/Paladin/Paladin";

	// The path: spawn at the first waypoint, walk 100 units to the last.
	public static readonly Vector3[] Path = { new Vector3(0, 0, 0), new Vector3(80, 0, 0), new Vector3(80, 0, 20) };

	public static int maxHealth;
	public static WaveSpec[] waves;
	// More scene objects a later set-up adds (towers, landmarks...), made after the ones here.
	public static Action extras;

	// Statics of the game classes a level touches, as a new process has them.
	public static readonly Type[] Singletons =
	{
		typeof(TheGame), typeof(StatisticsController), typeof(ProfilesManager), typeof(Achievements),
		typeof(SkillTreeController), typeof(GameSettings), typeof(WavesManager), typeof(UnitsLayer),
		typeof(Placeholders), typeof(PoolsAggregator), typeof(DepthCorrectionFast), typeof(Awards), typeof(EasyPlay),
		typeof(AIParameters), typeof(GUI_InGame), typeof(GUI_Info), typeof(GUI_Startwave), typeof(GUI_Abilities),
		typeof(Abilities), typeof(GUI_TipsPanel), typeof(GUI_BuildMenu), typeof(Tips), typeof(AsyncLoader),
		typeof(TimewrapEffect), typeof(AudioManager), typeof(Fader), typeof(TimeTracking), typeof(ProfileWatcher),
		typeof(BackButton), typeof(HomeThreadHelper),
		typeof(NavigationSystem), typeof(ArtilleryTower),
		typeof(InputController), typeof(Zoom).GetNestedType("scrollTranslate", System.Reflection.BindingFlags.NonPublic),
	};

	// While a level test runs, each level scene loaded gets its objects and the SceneLoader scene its script.
	static void OnSceneLoading(string scene)
	{
		if (scene == "SceneLoader")
			GameTest.Make("SceneLoader", typeof(SceneLoader));
		else if (scene.StartsWith("Level_"))
			Build();
	}

	// Ends the level test (call it from the test class's Dispose): later scene loads get nothing from here.
	public static void Close()
	{
		Frames.SceneLoading -= OnSceneLoading;
		waves = null;
		extras = null;
	}

	// A fresh start (new data folder, the singletons as a new process has them, Normal mode), then the level
	// with this health and these waves; the first frame runs the scene's Start calls.
	public static void Open(string level, int health, Action moreObjects, params WaveSpec[] levelWaves)
	{
		Close();
		Frames.SceneLoading += OnSceneLoading;
		var data = GameTest.Restart(Singletons);
		// The package archive the game reads its assets from (none of them here).
		var apk = System.IO.Path.Combine(data, "game.apk");
		System.IO.Compression.ZipFile.Open(apk, System.IO.Compression.ZipArchiveMode.Create).Dispose();
		Environment.SetEnvironmentVariable("GAME_APP_DATA_PATH", apk);
		GameSettings.modeSettings = TheGame.gameModeSettings[0];
		maxHealth = health;
		extras = moreObjects;
		waves = levelWaves;
		Load(level);
	}

	// Loads the level scene again (as SceneLoader does, without the fade), keeping the player's data. The saves the
	// scene and the test have queued run out before its first frame, and those of that frame before the test goes on.
	public static void Load(string level)
	{
		Application.LoadLevel(level);
		GameTest.RunOutTaskQueues();
		Frames.Run(1);
		GameTest.RunOutTaskQueues();
	}

	public static EnemyBase[] Enemies()
	{
		return UnitsLayer.instance.GetUnits(UnitsLayer.liveEnemies).Cast<EnemyBase>().ToArray();
	}

	public static GameObject Make(string name, Action<GameObject> setup, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		foreach (var c in components)
			go.AddComponent(c);
		if (setup != null)
			setup(go);
		go.SetActive(true);
		return go;
	}

	static GameObject Child(GameObject parent, string name, Vector3 position, params Type[] components)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.position = position;
		foreach (var c in components)
			go.AddComponent(c);
		return go;
	}

	// Both cameras look down on the map (x right, z up the screen), 800 units high.
	static void View(GameObject camera, string tag)
	{
		camera.tag = tag;
		camera.transform.position = new Vector3(0, 500, 0);
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		camera.GetComponent<Camera>().orthographicSize = 400;
	}

	static SpriteText Label(GameObject parent, string name)
	{
		return Child(parent, name, Vector3.zero, typeof(SpriteText)).GetComponent<SpriteText>();
	}

	static void Build()
	{
		// The mode type's own objects (a scene holds both kinds; the other kind turns itself off in Start).
		string mode = GameSettings.modeSettings.modeType == "Softcore" ? "" : "_Hardcore";
		Make("HomeThreadHelper", null, typeof(HomeThreadHelper));
		Make("GameSchedulerHelper", null, typeof(GameSchedulerHelper));
		Make("Main_Camera_Prod", go => View(go, "MainCamera"), typeof(Camera), typeof(Zoom), typeof(InputController));
		Make("GUI_Camera", go =>
		{
			View(go, "GUICamera");
			go.GetComponent<UIManager>().uiCameras = new[] { new EZCameraSettings { camera = go.camera, mask = LayerMask.GetMask("GUI") } };
		}, typeof(Camera), typeof(UIManager));
		Make("Settings" + mode, go =>
		{
			var s = go.GetComponent<GameSettings>();
			s.maxHealth = maxHealth;
			s.moneyAtTheBeginnig = 100;
			s.availableTowers = new[] { TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>("Objects/Towers/GunTower/GunTower_lvl1") };
		}, typeof(GameSettings));

		var spawn = Make("SpawnPoint_1", go =>
		{
			go.GetComponent<SpawnPoint>().waypoints = Path.Select((p, i) => Child(go, "Waypoint_" + (i + 1), p).transform).ToArray();
		}, typeof(SpawnPoint)).GetComponent<SpawnPoint>();

		Make("WavesManager" + mode, go =>
		{
			spawn.transform.parent = go.transform;         // generated waves look their spawn points up here
			go.GetComponent<WavesManager>().waves = waves.Select((spec, i) =>
			{
				var wave = Child(go, "Wave_" + (i + 1), Vector3.zero, typeof(Wave)).GetComponent<Wave>();
				wave.timeToStart = spec.timeToStart;
				wave.waveCost = spec.waveCost;
				var division = Child(wave.gameObject, "Division_1", Vector3.zero, typeof(Division)).GetComponent<Division>();
				division.spawnPoint = spawn;
				division.spawnInterval = spec.spawnInterval;
				division.units = spec.units.Select(p => TheGame.instance.objectsLibrary.getObjectByPath(p)).ToArray();
				wave.divisions = new[] { division };
				return wave;
			}).ToArray();
		}, typeof(WavesManager));

		Make("UnitsLayer", go => go.GetComponent<UnitsLayer>().inivisibleUnitsPosition = Child(go, "InvisibleUnits", new Vector3(-1000, 0, -1000)).transform, typeof(UnitsLayer));
		Make("Placeholders", null, typeof(Placeholders));
		Make("AsyncLoader", null, typeof(AsyncLoader), typeof(ExecutionManager));
		Make("Tips", null, typeof(Tips));
		Make("GUI_Info", go =>
		{
			var info = go.GetComponent<GUI_Info>();
			info.labelHp = Label(go, "Label_HP").gameObject;
			info.labelGold = Label(go, "Label_Gold").gameObject;
			info.labelWave = Label(go, "Label_Wave").gameObject;
			Child(go, "Stats_HP", Vector3.zero);
			Child(go, "Stats_Gold", Vector3.zero);
			var wave = Child(go, "Wave", Vector3.zero);
			foreach (var n in new[] { "Pause", "Rewind", "Boost", "Panel_Wave" })
				Child(wave, n, Vector3.zero);
			foreach (var look in new[] { "Last", "Normal" })          // the speed button's two looks
			{
				var boost = Child(wave.transform.Find("Boost").gameObject, look, Vector3.zero, typeof(UIButton)).GetComponent<UIButton>();
				boost.scriptWithMethodToInvoke = info;
				boost.methodToInvoke = "Boost";
			}
			Child(wave.transform.Find("Boost").gameObject, "Icons", Vector3.zero, typeof(PackedSprite));    // and its speed icon
			wave.AddComponent<GUI_WavePanel>();
		}, typeof(GUI_Info));
		Make("Abilities", null, typeof(Abilities));
		Make("GUI_Abilities", null, typeof(GUI_Abilities));
		Make("GUI_Tips", null, typeof(GUI_TipsPanel));
		Make("GUI_BuildMenu", go =>
		{
			// The menu circle, range circle and hint window the scene gives it (prefabs there).
			var menu = go.GetComponent<GUI_BuildMenu>();
			menu.menuCircle = (GameObject)Resources.Load("GUI/BuildMenu/MenuCircle");
			menu.towerRangeCircle = (GameObject)Resources.Load("GUI/BuildMenu/RangeCircle");
			menu.towersHintWindow = (GameObject)Resources.Load("GUI/BuildMenu/TowerHint");
			// Taps go through its raycasts: menu buttons on "GUI", build spots, towers and landmarks on the map.
			menu.uiLayerMask = LayerMask.GetMask("GUI");
			menu.placeholderLayerMask = LayerMask.GetMask("Placeholder");
			menu.towerLayerMask = LayerMask.GetMask("Tower");
			menu.landmarkLayerMask = LayerMask.GetMask("Landmark");
		}, typeof(GUI_BuildMenu));
		Make("GUI_InGame", go =>
		{
			// The in-game GUI's art, which it loads before it shows (and turns the build menu on).
			var loader = go.GetComponent<MaterialLoader>();
			loader.materialLoaderEnabled = true;
			loader.materials = new[] { new Material(Shader.Find("Unlit/Transparent")) { name = "GUI_InGame" } };
		}, typeof(GUI_InGame), typeof(MaterialLoader));
		Make("GUI_Startwave", null, typeof(GUI_Startwave));
		Make("ButtonUpgrade", go =>
		{
			// The pause menu's upgrade button, which opens the skill tree.
			go.GetComponent<UIButton>().scriptWithMethodToInvoke = GameObject.Find("GUI_InGame").GetComponent<GUI_InGame>();
			go.GetComponent<UIButton>().methodToInvoke = "showSkilltree";
		}, typeof(GUI_Upgrade), typeof(UIButton));
		GameTest.RunOutTaskQueues();          // the new player's first save, before a test's own writes
		if (extras != null)
			extras();
	}

	// Logged errors and exceptions while the action runs.
	public static List<string> Errors(Action action)
	{
		var errors = new List<string>();
		Application.LogCallback log = (m, s, t) => { if (t == LogType.Error || t == LogType.Exception) errors.Add(m + "\n" + s); };
		Application.logMessageReceived += log;
		try { action(); }
		finally { Application.logMessageReceived -= log; }
		return errors;
	}
}

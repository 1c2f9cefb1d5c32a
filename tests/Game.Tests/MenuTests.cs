using System;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The main menu's settings, library and credits.
public class MenuTests
{
	// A fresh start (in English) in the main menu scene with the objects these jobs look up: the package archive
	// textures load from (empty), the loader and main-thread helper, the GUI camera, the music, and "Common" with
	// GUI_MainScene, whose Start (the whole menu: map, skill tree, leaderboards, profiles) is not run here.
	internal static GUI_MainScene Menu()
	{
		string data;
		using (new LanguageTests.Culture("en-US"))
			data = GameTest.Restart(typeof(TheGame), typeof(StatisticsController), typeof(ProfilesManager), typeof(AudioManager),
				typeof(BackButton), typeof(AsyncLoader), typeof(HomeThreadHelper), typeof(GUI_MainScene), typeof(PoolsAggregator),
				typeof(Fader), typeof(GameSettings));
		var apk = System.IO.Path.Combine(data, "game.apk");
		ZipFile.Open(apk, ZipArchiveMode.Create).Dispose();
		Environment.SetEnvironmentVariable("GAME_APP_DATA_PATH", apk);
		Application.LoadLevel("MainMenu");
		GameTest.Make("HomeThreadHelper", typeof(HomeThreadHelper));
		GameTest.Make("AsyncLoader", typeof(AsyncLoader), typeof(ExecutionManager));
		GameTest.Make("GUI_Camera", typeof(Camera)).tag = "GUICamera";
		GameTest.Make("Music", typeof(AudioSource));
		var menu = GameTest.Make("Common", typeof(GUI_MainScene)).GetComponent<GUI_MainScene>();
		menu.enabled = false;
		// The screens it switches between, hidden but the map (a test fills in the one it opens).
		menu.mapObjs = GameTest.Make("MapObjs");
		menu.libObjs = Hidden("Library");
		menu.statObjs = Hidden("Statistics");
		menu.creditsObjs = Hidden("Credits");
		menu.mapShopObjs = Hidden("Shop");
		return menu;
	}

	// Runs frames until done, giving the loader's worker thread time as well.
	internal static void RunUntil(Func<bool> done, float seconds = 10)
	{
		Assert.True(Frames.RunUntil(() => { Thread.Sleep(1); return done(); }, seconds));
	}

	[Fact]
	public void VolumesAreSavedOnOkayAndRestoredOnCancel()
	{
		var menu = Menu();
		menu.Options();                                  // Start makes the dialog before the button can be pressed
		var dialog = UnityEngine.Object.FindObjectOfType<Menu_Pause>().transform;
		Frames.Run(1);
		menu.Options();
		RunUntil(() => dialog.gameObject.activeSelf);
		var music = dialog.Find("Music_Check/Music_Slider").GetComponent<UISlider>();
		var healthBars = dialog.Find("HelthBar_Check/HelthBar_Slider").GetComponent<UISlider>();
		Assert.Equal(0.5f, music.Value);
		Assert.Equal(1, dialog.Find("Sound_Check/Sound_Slider").GetComponent<UISlider>().Value);

		music.Value = 0.2f;
		Assert.Equal(0.2f, GameObject.Find("Music").GetComponent<AudioSource>().volume);
		dialog.Find("Sound_Check/SoundOff_Button").GetComponent<UIButton>().SimulateClick();
		Assert.True(dialog.Find("Sound_Check/SoundOn_Button").GetComponent<UIButton>().controlIsEnabled);
		Assert.False(dialog.Find("Sound_Check/SoundOff_Button").GetComponent<UIButton>().controlIsEnabled);
		healthBars.SimulateInput(POINTER_INFO.INPUT_EVENT.TAP);
		Frames.RunFor(1);
		Assert.Equal(0, healthBars.Value);
		GameTest.Click(dialog.Find("OkayButton"));
		Assert.False(dialog.gameObject.activeSelf);

		GameTest.ResetStatics(typeof(StatisticsController), typeof(ProfilesManager));     // what the next start reads
		var saved = StatisticsController.instance.sharedData;
		Assert.Equal(new object[] { 0.2f, 0f, false }, new object[] { saved.musicVolume, saved.sfxVolume, saved.enableHealthBar });

		menu.Options();
		RunUntil(() => dialog.gameObject.activeSelf);
		dialog.Find("Music_Check/MusicOn_Button").GetComponent<UIButton>().SimulateClick();
		Assert.Equal(1, AudioManager.instance.musicVolume);
		GameTest.Click(dialog.Find("CancelButton"));
		Assert.Equal(0.2f, AudioManager.instance.musicVolume);
		Assert.Equal(0.2f, GameObject.Find("Music").GetComponent<AudioSource>().volume);
		Assert.Equal(0.2f, StatisticsController.instance.sharedData.musicVolume);
	}

	static GameObject Hidden(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	[Fact]
	public void LibraryShowsOnlyTheEnemiesSeenAndTheTipsOpened()
	{
		var menu = Menu();
		StatisticsController.instance.addToList(StatisticsController.Lists.Enemies, "Berserker");
		StatisticsController.instance.addToList(StatisticsController.Lists.Tips, "Tip_Gold");
		// The scene's library screen, hidden until the Library button: its pages, tabs and the prefabs they use.
		var library = menu.libObjs;
		var loader = library.AddComponent<MaterialLoader>();
		loader.materialLoaderEnabled = true;
		loader.materials = new[] { new Material((Shader)null) { name = "Library" } };
		var controller = library.AddComponent<LibraryController>();
		controller.enemies = Child(library, "Enemies");
		controller.towers = Child(library, "Towers");
		controller.hints = Child(library, "Hints");
		controller.enemiesButton = Child(library, "EnemiesButton");
		controller.towersButton = Child(library, "TowersButton");
		controller.hintsButton = Child(library, "HintsButton");
		foreach (var tab in new[] { controller.enemiesButton, controller.towersButton, controller.hintsButton })
		{
			Child(tab, "ActiveButton", typeof(GUI_NinePath_Button));
			Child(tab, "DisabledButton", typeof(GUI_NinePath_Panel));
		}
		foreach (var name in new[] { "EnemiesListScroll", "HidePanelTop", "HidePanelBottom" })
			Child(controller.enemies, name, name == "EnemiesListScroll" ? new[] { typeof(UIScrollList) } : new Type[0]);
		var enemies = controller.enemies.AddComponent<GUI_EnemiesList>();
		enemies.smallAvatarGO = (GameObject)Resources.Load("GUI/Library/EnemyAvatar");
		enemies.enemyDescriptionObject = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("GUI/Library/TipDescription"))).GetComponent<GUI_TipsParser>();
		enemies.enemyDescriptionObject.transform.parent = controller.enemies.transform;
		var hints = controller.hints.AddComponent<GUI_HintsList>();
		hints.tipsList = ((GameObject)Resources.Load("Tips/Tips")).GetComponent<Tips>();
		hints.scroll = Child(controller.hints, "HintsScroll", typeof(UIScrollList)).GetComponent<UIScrollList>();
		hints.tipParserObj = (GameObject)Resources.Load("GUI/Library/TipDescription");

		menu.Library();
		RunUntil(() => library.activeSelf);
		var avatars = library.GetComponentsInChildren<GUI_AvatarSelector>();
		Assert.Equal(new[] { false, true }, avatars.Select(a => a.isActive));                  // Peasant, Berserker
		Assert.Equal(new[] { false, true }, avatars.Select(a => a.isSelect));
		Assert.Equal(new[] { "", "Berserker_small" }, avatars.Select(a => a.avatar.GetComponentsInChildren<PackedSprite>().Select(p => p.GetCurAnim().name).SingleOrDefault() ?? ""));
		var description = enemies.enemyDescriptionObject.transform;
		Assert.Equal("Berserker", description.Find("Title").GetComponent<SpriteText>().Text);
		Assert.Equal("Berserker", description.Find("AvatarBrd").GetComponentInChildren<PackedSprite>().GetCurAnim().name);
		Assert.Equal("Health::17@0,0 80:17@76.5,0 Armour::17@0,-17.85 medium:17@76.5,-17.85", LanguageTests.Layout(description.Find("Stat").gameObject));

		Frames.Run(3);                                   // the tabs start, and the enemies page is set as the default
		GameTest.Click(controller.hintsButton.transform.Find("ActiveButton"));
		Frames.Run(1);
		Assert.Equal(new[] { "Gold" }, hints.scroll.GetComponentsInChildren<LocalText>().Select(t => t.GetComponent<SpriteText>().Text));
	}

	[Fact]
	public void CreditsScrollToTheirLastLineAndEndOnTheMap()
	{
		var menu = Menu();
		// The map screen, whose controller's own start and opening are other jobs.
		menu.mapObjs.AddComponent<GUI_MainMapController>().enabled = false;
		// The scene's credits screen: its lines, the lowest 60 below the top.
		var credits = menu.creditsObjs;
		var lines = Child(credits, "CreditsStrings");
		Child(lines, "Programming").transform.localPosition = new Vector3(0, 0, -30);
		Child(lines, "Thanks").transform.localPosition = new Vector3(0, 0, -60);
		credits.AddComponent<GUI_Credits>();

		menu.Credits();
		RunUntil(() => credits.activeSelf);
		RunUntil(() => Fader.instance.onCompleteParameter == (object)menu.mapObjs, 2.5f + 60 / 20f + 0.5f);   // delay, then 20 a second
		Assert.Equal(60, lines.transform.position.z, 3);
		Frames.RunFor(1.5f);
		Assert.Equal(credits, typeof(GUI_MainMapController).GetField("prevOpenObj", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu.mapObjs.GetComponent<GUI_MainMapController>()));
	}
}

using System;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The main menu's settings, library and credits.
public class MenuTests
{
	// A fresh start (in English) in the main menu scene with the objects its jobs look up: the package archive
	// textures load from (empty), the loader and main-thread helper, the cameras, the music, the social buttons,
	// the map ("MapObjs") with the buttons and panels its controller moves, the other screens hidden, and "Common"
	// with GUI_MainScene, whose Start builds the menu and shows the title screen.
	internal static GUI_MainScene Menu(bool sameData = false, Action<GUI_MainScene> moreObjects = null)
	{
		var statics = new[] { typeof(TheGame), typeof(StatisticsController), typeof(ProfilesManager), typeof(AudioManager),
			typeof(BackButton), typeof(AsyncLoader), typeof(HomeThreadHelper), typeof(GUI_MainScene), typeof(PoolsAggregator),
			typeof(Fader), typeof(GameSettings), typeof(GUI_MainMapController), typeof(GUI_SKTDialog), typeof(SkTBook),
			typeof(SkTSymbol), typeof(SkillTreeController), typeof(GUI_LeaderboardDialog), typeof(Dialog_Message), typeof(VideoPlayer),
			typeof(Achievements), typeof(RecommendationSkillChecker), typeof(ShopController), typeof(GUI_ShopDialog_Souls),
			typeof(GoogleIABManager) };
		using (new LanguageTests.Culture("en-US"))
			if (sameData)                                // a new start on the same data folder
			{
				Frames.Reset();
				GameTest.ResetStatics(statics);
			}
			else
			{
				var apk = System.IO.Path.Combine(GameTest.Restart(statics), "game.apk");
				ZipFile.Open(apk, ZipArchiveMode.Create).Dispose();
				Environment.SetEnvironmentVariable("GAME_APP_DATA_PATH", apk);
			}
		Application.LoadLevel("MainMenu");
		GameTest.Make("HomeThreadHelper", typeof(HomeThreadHelper));
		GameTest.Make("AsyncLoader", typeof(AsyncLoader), typeof(ExecutionManager));
		GameTest.Make("GUI_Camera", typeof(Camera)).tag = "GUICamera";
		GameTest.Make("Main Camera", typeof(Camera), typeof(Zoom), typeof(InputController)).tag = "MainCamera";
		GameTest.Make("Music", typeof(AudioSource));
		foreach (var name in new[] { "SocialGC", "SociaGPGS", "SociaGPGSAchieve", "SociaAGC" })
			GameTest.Make(name);
		var map = Hidden("MapObjs");
		var controller = map.AddComponent<GUI_MainMapController>();
		controller.iconMaterial = new Material((Shader)null);
		controller.hellMaterial = new Material((Shader)null);
		controller.showStarEffect = new GameObject[2];
		Loader(map, "Map");
		map.SetActive(true);
		var gui = Child(map, "GUI");
		foreach (var name in new[] { "ButtonLibrary", "ButtonProgress", "ButtonUpgrade", "ButtonLeaders", "ButtonPrev", "ButtonOpt", "ButtonShop" })
			Child(gui, name);
		Child(gui, "Panel", typeof(StarsAndSoulsPanel));                 // the stars and souls, with the add-souls button
		var title = Child(map, "GUI_MainScene");
		Child(title, "PlayButton");
		Child(title, "Credits", typeof(GUI_NinePath_Button));
		var social = Child(title, "Social");
		Child(social, "SocialFB");
		Child(social, "SocialTwitter", typeof(ScreenPlacement));
		Child(social, "SocialLike", typeof(ScreenPlacement));
		Child(map, "MissionSelect");
		Child(map, "Logo", typeof(PackedSprite));
		Child(map, "VolcanoInside", typeof(PackedSprite));
		var common = new GameObject("Common");
		common.SetActive(false);
		var menu = common.AddComponent<GUI_MainScene>();
		menu.mapObjs = menu.defaultObj = map;
		menu.libObjs = Hidden("Library");
		menu.statObjs = Hidden("Statistics");
		menu.creditsObjs = Hidden("Credits");
		menu.mapShopObjs = Hidden("Shop");
		if (moreObjects != null)
			moreObjects(menu);                          // what a test's scene holds beyond these
		common.SetActive(true);
		RunUntil(() => controller.isMainScreen || controller.isMapScreen);
		return menu;
	}

	// The art a screen loads before it shows (blank).
	internal static void Loader(GameObject screen, string name)
	{
		var loader = screen.AddComponent<MaterialLoader>();
		loader.materialLoaderEnabled = true;
		loader.materials = new[] { new Material((Shader)null) { name = name } };
	}

	// Runs frames until done, giving the loader's worker thread time as well.
	internal static void RunUntil(Func<bool> done, float seconds = 10)
	{
		Assert.True(Frames.RunUntil(() => { Thread.Sleep(1); return done(); }, seconds));
	}

	// The options button: the dialog Start made opens once its art has loaded.
	static Transform Options(GUI_MainScene menu)
	{
		menu.Options();
		Menu_Pause dialog = null;
		RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<Menu_Pause>()) != null);
		return dialog.transform;
	}

	// Two screens whose loaders share one material: the second hears it is in only when the first's load has ended.
	[Fact]
	public void SecondLoaderOfAMaterialHearsOfItWhenTheLoadEnds()
	{
		Menu();
		var screen = GameTest.Make("First");
		Loader(screen, "Shared");
		var first = screen.GetComponent<MaterialLoader>();
		var second = GameTest.Make("Second").AddComponent<MaterialLoader>();
		second.materialLoaderEnabled = true;
		second.materials = first.materials;
		bool firstLoaded = false, secondLoaded = false;
		first.onLoad += () => firstLoaded = true;
		second.onLoad += () => secondLoaded = true;
		first.load();
		second.load();
		Assert.False(secondLoaded);
		RunUntil(() => firstLoaded);
		Assert.True(secondLoaded);
	}

	[Fact]
	public void VolumesAreSavedOnOkayAndRestoredOnCancelOrBack()
	{
		var menu = Menu();
		var input = Camera.main.GetComponent<InputController>();
		var dialog = Options(menu);
		Assert.False(input.isInput);                     // the map stays still behind it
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
		Assert.True(input.isInput);

		// Back while it is open cancels, as its Cancel button does.
		Options(menu);
		dialog.Find("Music_Check/MusicOn_Button").GetComponent<UIButton>().SimulateClick();
		Assert.Equal(1, AudioManager.instance.musicVolume);
		Input.SimulateKeyDown(KeyCode.Escape);
		Frames.Run(2);
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal(0.2f, GameObject.Find("Music").GetComponent<AudioSource>().volume);

		// What the next start reads.
		dialog = Options(Menu(sameData: true));
		Assert.Equal(new[] { 0.2f, 0, 0 }, new[] { "Music_Check/Music_Slider", "Sound_Check/Sound_Slider", "HelthBar_Check/HelthBar_Slider" }
			.Select(s => dialog.Find(s).GetComponent<UISlider>().Value));
		Assert.Equal(0.2f, GameObject.Find("Music").GetComponent<AudioSource>().volume);
	}

	// On the title screen, back asks whether to quit: Cancel stays, Yes saves and quits.
	[Fact]
	public void BackOnTheTitleScreenAsksAndQuitsOnYes()
	{
		Menu();
		var quit = false;
		Application.LogCallback log = (m, s, t) => quit |= m == "Application.Quit";
		Application.logMessageReceived += log;
		try
		{
			Func<Dialog_Message> ask = () =>
			{
				Input.SimulateKeyDown(KeyCode.Escape);
				Dialog_Message message = null;
				RunUntil(() => (message = UnityEngine.Object.FindObjectOfType<Dialog_Message>()) != null && message.gameObject.activeSelf);
				return message;
			};
			GameTest.Click(ask().transform.Find("CancelButton"));
			Frames.Run(2);
			Assert.Null(UnityEngine.Object.FindObjectOfType<Dialog_Message>());
			Assert.False(quit);

			StatisticsController.instance.Souls = 7;
			GameTest.Click(ask().transform.Find("YesButton"));
			Assert.True(quit);
		}
		finally { Application.logMessageReceived -= log; }
		GameTest.ResetStatics(typeof(StatisticsController), typeof(ProfilesManager));
		Assert.Equal(7, StatisticsController.instance.Souls);
	}

	static GameObject Hidden(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	internal static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	// The scene's library screen: its pages and their tabs.
	internal static LibraryController LibraryScreen(GUI_MainScene menu)
	{
		var library = menu.libObjs;
		Loader(library, "Library");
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
		return controller;
	}

	[Fact]
	public void LibraryShowsOnlyTheEnemiesSeenAndTheTipsOpened()
	{
		var menu = Menu();
		StatisticsController.instance.addToList(StatisticsController.Lists.Enemies, "Berserker");
		StatisticsController.instance.addToList(StatisticsController.Lists.Tips, "Tip_Gold");
		// The scene's library screen, hidden until the Library button: its pages, tabs and the prefabs they use.
		var controller = LibraryScreen(menu);
		var library = menu.libObjs;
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
	public void CreditsScrollToTheirLastLineAndCloseBackToTheTitle()
	{
		var menu = Menu();
		// The scene's credits screen: its lines, the lowest 60 below the top.
		var credits = menu.creditsObjs;
		var lines = Child(credits, "CreditsStrings");
		Child(lines, "Programming").transform.localPosition = new Vector3(0, 0, -30);
		Child(lines, "Thanks").transform.localPosition = new Vector3(0, 0, -60);
		credits.AddComponent<GUI_Credits>();

		menu.Credits();
		RunUntil(() => credits.activeSelf);
		Assert.False(menu.mapObjs.activeSelf);
		RunUntil(() => Fader.instance.onCompleteParameter == (object)menu.mapObjs, 2.5f + 60 / 20f + 0.5f);   // delay, then 20 a second
		Assert.Equal(60, lines.transform.position.z, 3);
		RunUntil(() => menu.mapObjs.activeSelf && !credits.activeSelf, 2);
		Assert.True(menu.mapObjs.GetComponent<GUI_MainMapController>().isMainScreen);
	}
}

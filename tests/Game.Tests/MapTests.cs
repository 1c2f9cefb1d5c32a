using System;
using UnityEngine;
using Xunit;
using static LevelScene;

// The world map's reveal after a mission and its tutorial.
public class MapTests
{
	// A scene object with its children and components, set up before it wakes, as the scene file makes it.
	static GameObject Scene(GameObject parent, string name, Action<GameObject> children, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.parent = parent.transform;
		if (children != null)
			children(go);
		foreach (var type in components)
			go.AddComponent(type);
		go.SetActive(true);
		return go;
	}

	static GameObject Scene(GameObject parent, string name, params Type[] components)
	{
		return Scene(parent, name, null, components);
	}

	// A mission's icon on the map: its button (opening the briefing through "Common"), lock, stars and photo.
	static void Icon(GameObject missions, string level, GUI_MainScene menu)
	{
		Scene(missions, level, go =>
		{
			Scene(go, "Button", b =>
			{
				Scene(b, "Icon", typeof(PackedSprite));
				Scene(b, "Desaturate", typeof(PackedSprite));
			}, typeof(UIButton)).GetComponent<UIButton>().scriptWithMethodToInvoke = menu;
			Scene(go, "Hardcore", typeof(PackedSprite));
			Scene(go, "Lock", typeof(PackedSprite));
			Scene(go, "StarPanel", p =>
			{
				Scene(p, "Star", typeof(PackedSprite));
				Scene(p, "label", typeof(SpriteText));
			}, typeof(PackedSprite));
			Scene(go, "Photo", p =>
			{
				Scene(p, "Image", i => i.AddComponent<MeshRenderer>().material = new Material((Shader)null));
				Scene(p, "Border", typeof(PackedSprite));
			});
		}, typeof(GUI_MapIcon));
	}

	// Back on the map after the first win of the first mission: its stars come with the first win's tip (the menu
	// paused until its button), the next mission is revealed and takes a tap, the buttons are presented (the skill
	// tree's tip, the panel's popup), and the back key goes to the main screen.
	[Fact]
	public void FirstWinRevealsTheNextMissionAndPresentsTheButtons()
	{
		var errors = Errors(() =>
		{
			GameTest.ResetStatics(typeof(Tips), typeof(PopupList), typeof(GUI_MapIcon));
			StatisticsController stats = null;
			var menu = MenuTests.Menu(false, scene =>
			{
				// What the first visit of the map and the first win left: the map seen, its first mission open and won.
				stats = StatisticsController.instance;
				stats.addOtherCounter(StatisticsController.Counters.MainMapOpenCount, 1);
				stats.addToList(StatisticsController.Lists.OpenedMaps, "Level_1_2");
				stats.addToList(StatisticsController.Lists.OpenedMaps, "Level_1_2_Unlock");
				stats.addCompletedLevel("Level_1_2", 3, 0);
				TheGame.firstLaunch = false;
				TheGame.lastMissionStarsCount = 3;
				// The first two missions' icons, the upgrade button's face, and the popup of the map's tutorial.
				var map = scene.mapObjs;
				var missions = map.transform.Find("MissionSelect").gameObject;
				Icon(missions, "Level_1_2", scene);
				Icon(missions, "Level_1_3", scene);
				Scene(map.transform.Find("GUI/ButtonUpgrade").gameObject, "Back", typeof(UIButton));
				Scene(null, "PopupList", go => go.AddComponent<PopupList>().popups = new[] { new PopupList.PopupDescription
				{
					popupId = "Training_7", objectiveGO = map.transform.Find("GUI/Panel").gameObject, popupPos = PopupList.PopupPosition.Left,
					textFormat = new HintParser.TextFormat { textGO = "GUI/Text/TextLine" }, additionalEffectSetting = new PopupList.EffectSetting()
				} });
			});
			var map = GUI_MainMapController.instance;
			var tip = TipsTests.OpenedTip();
			Assert.True(TheGame.pause);
			Assert.Equal("Well done", tip.transform.Find("Title").GetComponent<SpriteText>().Text);
			var next = GameObject.Find("MissionSelect").transform.Find("Level_1_3").GetComponent<GUI_MapIcon>();
			GameTest.Click(tip.transform.Find("TipButton"));

			MenuTests.RunUntil(() => GameObject.Find("Panel").GetComponentInChildren<GUI_PopupParser>() != null);    // Training_7
			var button = next.transform.Find("Button").GetComponent<UIButton>();
			Assert.Equal("True True True True", next.isShowed + " " + next.isUnlock + " " + button.gameObject.activeInHierarchy + " " + button.controlIsEnabled);
			Assert.Equal(3, GameObject.Find("Level_1_2").GetComponent<GUI_MapIcon>().starsCount);
			Assert.Equal(2, stats.getCounterValue(StatisticsController.Counters.MenuTraining));
			Assert.Equal("Skill tree", TipsTests.OpenedTip().transform.Find("Title").GetComponent<SpriteText>().Text);

			button.SimulateClick();
			Assert.True(menu.missionDialog.isShowed);
			menu.missionDialog.Close();
			Input.SimulateKeyDown(KeyCode.Escape);
			Frames.Run(2);
			Assert.True(map.isMainScreen);
		});
		Assert.Empty(errors);
	}

	// Back on the map after a win that is not the player's first (Level_1_3's first, its tip shown): the next
	// mission is revealed, and its icon takes a tap once the map gives the input back.
	[Fact]
	public void LaterWinRevealsTheNextMissionAndItTakesATap()
	{
		var errors = Errors(() =>
		{
			GameTest.ResetStatics(typeof(Tips), typeof(PopupList), typeof(GUI_MapIcon));
			var menu = MenuTests.Menu(false, scene =>
			{
				// What the earlier visits and wins left: Level_1_2 won with its stars shown, Level_1_3 open and now won.
				var stats = StatisticsController.instance;
				stats.addOtherCounter(StatisticsController.Counters.MainMapOpenCount, 2);
				foreach (var opened in new[] { "Level_1_2", "Level_1_2_Unlock", "Level_1_3", "Level_1_3_Unlock" })
					stats.addToList(StatisticsController.Lists.OpenedMaps, opened);
				stats.addCompletedLevel("Level_1_2", 3, 0);
				stats.addOtherCounter("Level_1_2_ShowedStars", 3);
				stats.addCompletedLevel("Level_1_3", 2, 0);
				TheGame.firstLaunch = false;
				TheGame.lastMissionStarsCount = 2;
				var missions = scene.mapObjs.transform.Find("MissionSelect").gameObject;
				foreach (var level in new[] { "Level_1_2", "Level_1_3", "Level_1_4" })
					Icon(missions, level, scene);
			});
			GameTest.Click(TipsTests.OpenedTip().transform.Find("TipButton"));
			var next = GameObject.Find("MissionSelect").transform.Find("Level_1_4").GetComponent<GUI_MapIcon>();
			var button = next.transform.Find("Button").GetComponent<UIButton>();
			MenuTests.RunUntil(() => button.gameObject.activeInHierarchy);
			Assert.True(next.isShowed && next.isUnlock && button.controlIsEnabled);
			button.SimulateClick();
			Assert.True(menu.missionDialog.isShowed);
		});
		Assert.Empty(errors);
	}

	// In the shareware build a mission opens once the one before it has the stars it asks for (5), not one more:
	// Level_1_2 won with 3 stars and then 2 in another mode opens Level_1_3.
	[Fact]
	public void SharewareMissionOpensWithTheStarsItAsksFor()
	{
		var errors = Errors(() =>
		{
			GameTest.ResetStatics(typeof(Tips), typeof(PopupList), typeof(GUI_MapIcon));
			MenuTests.Menu(false, scene =>
			{
				TheGame.buildConfiguration.gameType = BuildConfiguration.GameTypeShareware;
				var stats = StatisticsController.instance;
				stats.addOtherCounter(StatisticsController.Counters.MainMapOpenCount, 2);
				foreach (var opened in new[] { "Level_1_2", "Level_1_2_Unlock" })
					stats.addToList(StatisticsController.Lists.OpenedMaps, opened);
				stats.addCompletedLevel("Level_1_2", 3, 0);
				stats.addCompletedLevel("Level_1_2", 2, 1);
				stats.addOtherCounter("Level_1_2_ShowedStars", 5);
				TheGame.firstLaunch = false;
				var missions = scene.mapObjs.transform.Find("MissionSelect").gameObject;
				foreach (var level in new[] { "Level_1_2", "Level_1_3" })
					Icon(missions, level, scene);
			});
			var next = GameObject.Find("MissionSelect").transform.Find("Level_1_3").GetComponent<GUI_MapIcon>();
			MenuTests.RunUntil(() => next.isShowed && next.isUnlock);
		});
		Assert.Empty(errors);
	}
}

using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;

// Issue 9: towers built, upgraded and sold through the build menu; abilities; landmarks; rewind.
public class TowersTests : IDisposable
{
	public void Dispose() { Close(); }

	const string Gun1 = "Objects/Towers/GunTower/GunTower_lvl1", Gun2 = "Objects/Towers/GunTower/GunTower_lvl2",
		Gun3 = "Objects/Towers/GunTower/GunTower_lvl3";
	static readonly Vector3 Spot = new Vector3(40, 0, 40);

	static GameSettings settings { get { return GameSettings.instance; } }
	static StatisticsController stats { get { return StatisticsController.instance; } }
	static Placeholder spot { get { return GameObject.Find("Placeholder_1").GetComponent<Placeholder>(); } }

	static void RunUntil(Func<bool> done, float seconds = 10)
	{
		Assert.True(Frames.RunUntil(done, seconds));
	}

	// The level's own objects for these jobs: all gun towers on offer, one build spot beside the path.
	static void Scene()
	{
		GameObject.Find("Settings").GetComponent<GameSettings>().availableTowers =
			new[] { Gun1, Gun2, Gun3 }.Select(p => TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>(p)).ToArray();
		var spot = new GameObject("Placeholder_1");
		spot.SetActive(false);
		spot.layer = LayerMask.NameToLayer("Placeholder");
		spot.transform.parent = GameObject.Find("Placeholders").transform;
		spot.transform.position = Spot;
		spot.AddComponent<Placeholder>();
		spot.AddComponent<BoxCollider>().size = new Vector3(40, 10, 40);
		var order = spot.AddComponent<BuildOrder>();
		order.isPlaceholder = true;
		order.towersToBuild = new[] { TheGame.instance.objectsLibrary.getObjectByPath(Gun1) };
		spot.SetActive(true);
	}

	// A tap on the map at that point, as the player's finger makes it.
	static void Tap(Vector3 point)
	{
		Input.SimulateMousePosition(Camera.main.WorldToScreenPoint(point));
		UIManager.instance.SimulatePointer(POINTER_INFO.INPUT_EVENT.TAP, null);
		Frames.RunFor(0.6f);                                             // the menu grows to full size
	}

	static GUI_Build_Landmark_MenuButton[] Buttons()
	{
		return GUI_BuildMenu.instance.getButtons().Select(b => b.GetComponent<GUI_Build_Landmark_MenuButton>()).ToArray();
	}

	static GUI_Build_Landmark_MenuButton TowerButton(string name)
	{
		return Buttons().Single(b => b.userData != null && b.userData.name == name);
	}

	static GUI_Build_Landmark_MenuButton SellButton()
	{
		return Buttons().Single(b => b.buttonType == GUI_Build_Landmark_MenuButton.ButtonType.Sell || b.userData == null);
	}

	// A tap on a menu button: the finger over it (seen by the GUI camera), on its visible face.
	static void Click(GUI_Build_Landmark_MenuButton button)
	{
		var camera = GameObject.FindGameObjectWithTag("GUICamera").GetComponent<Camera>();
		Input.SimulateMousePosition(camera.WorldToScreenPoint(button.transform.position));
		button.GetComponentInChildren<UIButton>().SimulateClick();
	}

	// Both taps of a build menu button on the spot: the first previews, the second builds.
	static void Build(string tower)
	{
		Tap(Spot);
		Click(TowerButton(tower.Substring(tower.LastIndexOf('/') + 1)));
		Click(TowerButton(tower.Substring(tower.LastIndexOf('/') + 1)));
		Frames.RunFor(1.6f);                                             // the new tower fades in
	}

	[Fact]
	public void TowerIsBuiltUpgradedAndSoldForItsPrices()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Scene, new WaveSpec(60, 0, Peasant));
			Frames.RunFor(1.5f);
			Assert.Equal(100, settings.money);
			Tap(Spot);
			var button = TowerButton("GunTower_lvl1");
			Assert.Equal(70, button.cost);
			Click(button);                                               // preview: nothing built, nothing paid
			Assert.Null(spot.tower);
			Assert.Equal(100, settings.money);
			Assert.Equal(GUI_Build_Landmark_MenuButton.ButtonType.Accept, button.buttonType);
			Click(button);
			Assert.Equal("GunTower_lvl1", spot.tower.name);
			Assert.Equal(30, settings.money);
			Assert.Equal(70, stats.getCounterValue(StatisticsController.Counters.GoldSpent));
			Frames.RunFor(1.6f);

			settings.money += 100;
			Build(Gun2);
			Assert.Equal("GunTower_lvl2", spot.tower.name);
			Assert.Equal(20, settings.money);

			Tap(Spot);
			Click(SellButton());
			Assert.Equal(20, settings.money);
			Click(SellButton());
			Assert.Equal(20 + 55, settings.money);                       // 110 x 0.5
			Frames.RunFor(1.6f);
			Assert.Null(spot.tower);
			Assert.Equal(2, stats.getCounterValue(StatisticsController.Counters.BuildTowerCount));
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.SellTowerCount));
		});
		Assert.Empty(errors);
	}
}

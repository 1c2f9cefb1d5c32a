using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;

// Towers built, upgraded and sold through the build menu; abilities; landmarks; rewind.
public class TowersTests : IDisposable
{
	public void Dispose() { Close(); }

	const string Guns = "Objects/Towers/GunTower/GunTower_lvl";
	internal static readonly Vector3 Spot = new Vector3(40, 0, 40), Mark = new Vector3(40, 0, -60);

	internal static GameSettings settings { get { return GameSettings.instance; } }
	internal static StatisticsController stats { get { return StatisticsController.instance; } }
	internal static Placeholder spot { get { return GameObject.Find("Placeholder_1").GetComponent<Placeholder>(); } }

	// The level's own objects for these jobs: all gun towers on offer, a build spot beside the path, the road under
	// the path, the lightning ability, and the level's landmark with its fire wall.
	internal static void Scene()
	{
		GameObject.Find("Settings").GetComponent<GameSettings>().roadLayer = LayerMask.GetMask("Road");
		GameObject.Find("Settings").GetComponent<GameSettings>().availableTowers =
			new[] { 1, 2, 3 }.Select(level => TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>(Guns + level)).ToArray();
		Make("Road", go => { go.layer = LayerMask.NameToLayer("Road"); Box(go, new Vector3(40, -0.5f, 10), new Vector3(120, 1, 40)); });
		BuildSpot("Placeholder_1", Spot);

		var lightning = Make("Lightning", go =>
		{
			go.transform.parent = GameObject.Find("Abilities").transform;
			var ability = go.GetComponent<Lightning>();
			ability.uiButton = (GameObject)Resources.Load("GUI/Abilities/AbilityButton");
			ability.abilityEffect = new GameObject("LightningEffect");
			ability.abilityEffect.SetActive(false);
			ability.abilityDamage = 60;
			ability.abilityRadius = 15;
			ability.abilityCooldown = 20;
		}, typeof(Lightning));
		var hellboy = Make("Hellboy", go =>
		{
			go.transform.parent = GameObject.Find("Abilities").transform;
			var ability = go.GetComponent<Hellboy>();
			ability.uiButton = (GameObject)Resources.Load("GUI/Abilities/AbilityButton");
			ability.unitToSpawn = TheGame.instance.objectsLibrary.getObjectByPath("Objects/Units/Hellboy/Hellboy");
			ability.abilityTime = 10;
			ability.abilityCooldown = 30;
		}, typeof(Hellboy));
		GameObject.Find("Abilities").GetComponent<Abilities>().abilitiesList = new[] { lightning, hellboy };

		Make("Landmark_Desert_2_1", go =>
		{
			go.layer = LayerMask.NameToLayer("Landmark");
			Box(go, Mark, new Vector3(40, 10, 40));
			var fire = Make("LM_Firewall", f =>
			{
				f.transform.parent = go.transform;
				f.GetComponent<LM_Firewall>().landmarkAbilityCost = 50;
				f.GetComponent<LM_Firewall>().abilityDuration = 5;
				f.GetComponent<LM_Firewall>().firewallObject = new GameObject("Firewall").AddComponent<Firewall>();
			}, typeof(LM_Firewall));
			go.GetComponent<Landmark_Desert_2_1>().cooldown = 20;
			go.GetComponent<Landmark_Desert_2_1>().abilitiesList = new[] { fire };
		}, typeof(Landmark_Desert_2_1));
	}

	// A build spot beside the path that takes a gun tower.
	internal static GameObject BuildSpot(string name, Vector3 position)
	{
		return Make(name, go =>
		{
			go.layer = LayerMask.NameToLayer("Placeholder");
			go.transform.parent = GameObject.Find("Placeholders").transform;
			Box(go, position, new Vector3(40, 10, 40));
			go.GetComponent<BuildOrder>().isPlaceholder = true;
			go.GetComponent<BuildOrder>().towersToBuild = new[] { TheGame.instance.objectsLibrary.getObjectByPath(Guns + 1) };
		}, typeof(Placeholder), typeof(BuildOrder));
	}

	// The HUD panels the time machine's dialog slides in and the camera effects of its rewind.
	internal static void TimeMachine()
	{
		Scene();
		Make("ButtonUpgrade", null, typeof(GUI_Upgrade));
		Make("StarsAndSouls", null, typeof(GUI_StarsAndSouls));
		Camera.main.gameObject.AddComponent<MotionBlur>();
		Camera.main.gameObject.AddComponent<ColorCorrectionCurves>();
	}

	internal static void Box(GameObject go, Vector3 position, Vector3 size)
	{
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
	}

	// A tap on the map at that point, as the player's finger makes it.
	internal static void Tap(Vector3 point)
	{
		Input.SimulateMousePosition(Camera.main.WorldToScreenPoint(point));
		UIManager.instance.SimulatePointer(POINTER_INFO.INPUT_EVENT.TAP, null);
		Frames.RunFor(0.6f);                                             // the menu grows to full size
	}

	// Both taps of the landmark's one button: the hint, then the cast.
	internal static void Cast()
	{
		Tap(Mark);
		Click(Buttons().Single());
		Click(Buttons().Single());
	}

	internal static GUI_Build_Landmark_MenuButton[] Buttons()
	{
		return GUI_BuildMenu.instance.getButtons().Select(b => b.GetComponent<GUI_Build_Landmark_MenuButton>()).ToArray();
	}

	static bool IsSell(GUI_Build_Landmark_MenuButton b)
	{
		return b.GetComponent<GUI_BuildMenuButton>().priority == GUI_BuildMenu.sellButtonPriority;
	}

	internal static GUI_Build_Landmark_MenuButton TowerButton(string name)
	{
		return Buttons().Single(b => !IsSell(b) && b.userData.name == name);
	}

	internal static GUI_Build_Landmark_MenuButton SellButton()
	{
		return Buttons().Single(IsSell);
	}

	// The finger over that GUI object, as the GUI camera sees it.
	internal static void Over(Transform target)
	{
		Input.SimulateMousePosition(GameObject.FindGameObjectWithTag("GUICamera").camera.WorldToScreenPoint(target.position));
	}

	// A tap on a button: on its visible face.
	internal static void Click(Component button)
	{
		Over(button.transform);
		button.GetComponentInChildren<UIButton>().SimulateClick();
	}

	// Both taps of a build menu button on the spot: the first previews, the second builds.
	internal static void Build(string tower)
	{
		Tap(Spot);
		Click(TowerButton(tower));
		Click(TowerButton(tower));
		Frames.RunFor(1.6f);                                             // the new tower fades in
	}

	[Fact]
	public void TowerIsBuiltUpgradedAndSoldForItsPrices()
	{
		var errors = Errors(() =>
		{
			using (new LanguageTests.Culture("en-US"))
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
			Build("GunTower_lvl2");
			Assert.Equal("GunTower_lvl2", spot.tower.name);
			Assert.Equal(20, settings.money);

			Tap(Spot);
			Click(SellButton());
			Assert.Equal(20, settings.money);
			Frames.Run(1);                                               // the last hint's lines go at the frame's end
			var hint = UnityEngine.Object.FindObjectOfType<GUI_TowerHintParser>().transform;
			Assert.Equal("Marksmen", hint.Find("Tower_Name").GetComponent<SpriteText>().Text);
			Assert.Equal("Sell:17@0,0 for:17@51,0 55:17@93.5,0", LanguageTests.Layout(hint.Find("Text").gameObject));
			Click(SellButton());
			Assert.Equal(20 + 55, settings.money);                       // 110 x 0.5
			Frames.RunFor(1.6f);
			Assert.Null(spot.tower);
			Assert.Equal(2, stats.getCounterValue(StatisticsController.Counters.BuildTowerCount));
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.SellTowerCount));
		});
		Assert.Empty(errors);
	}

	// The tower turns to the enemy in range and shoots series of two arrows a second (4 or 5 each) until it dies.
	[Fact]
	public void TowerShootsAnEnemyInRangeDead()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Scene, new WaveSpec(4, 0, Peasant));
			Frames.RunFor(1.5f);
			Build("GunTower_lvl1");
			RunUntil(() => Enemies().Length == 1);
			var enemy = Enemies()[0];
			Frames.RunFor(1.1f);
			Assert.InRange(enemy.health, 30 - 4 * 5, 30 - 2 * 4);
			RunUntil(() => Enemies().Length == 0);
			Assert.Equal(20, settings.health);
			Assert.Equal(30 + 5, settings.money);
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.EnemyDie));
		});
		Assert.Empty(errors);
	}

	// With the crossbow speed skill at its top level (0.85) the tower reloads in 0.85 s, not 1 s: the first arrows
	// of its fourth series hit the Paladin about 3.4 s after its first, not 3.9 s.
	[Fact]
	public void TowerReloadsFasterWithTheSpeedSkill()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => { stats.skills["guntower_speed"] = 3; Scene(); }, new WaveSpec(4, 0, Paladin));
			Frames.RunFor(1.5f);
			Build("GunTower_lvl1");
			RunUntil(() => Enemies().Length == 1);
			var enemy = Enemies()[0];
			var health = enemy.health;
			var hits = new System.Collections.Generic.List<float>();
			RunUntil(() =>
			{
				if (enemy.health != health)
					hits.Add(Time.time);
				health = enemy.health;
				return hits.Count == 7;
			});
			Assert.InRange(hits[6] - hits[0], 3.2f, 3.6f);
		});
		Assert.Empty(errors);
	}

	// Skills at level 2: towers sell for 0.6 of their cost (not 0.5). A tower the player cannot pay for can be
	// previewed, but its Accept does nothing until the money is there.
	[Fact]
	public void TowerIsRefusedWithoutMoneyAndSoldWithTheSkillMultiplier()
	{
		Open("Level_2_1", 20, () => { stats.skills["guntower_sellprice"] = 2; Scene(); }, new WaveSpec(60, 0, Peasant));
		Frames.RunFor(1.5f);
		settings.money = 69;
		Tap(Spot);
		Click(TowerButton("GunTower_lvl1"));
		Click(TowerButton("GunTower_lvl1"));
		Assert.Null(spot.tower);
		Assert.Equal(69, settings.money);
		settings.money = 70;
		Click(TowerButton("GunTower_lvl1"));
		Assert.Equal(0, settings.money);
		Frames.RunFor(1.6f);

		Tap(Spot);
		Click(SellButton());
		Click(SellButton());
		Assert.Equal(42, settings.money);                                // 70 x 0.6
	}

	internal static UIButton AbilityButton(string ability)
	{
		return GameObject.Find("Abilities").transform.Find(ability).GetComponent<Ability>().uiButton.GetComponent<UIButton>();
	}

	// The ability button picks the lightning, the next tap on the road casts it: the enemy under it dies (60 damage
	// at the centre), the one 20 units behind (outside the 15 radius) is untouched, and the button stays off for the
	// 20 s cooldown.
	[Fact]
	public void LightningKillsTheEnemyInItsAreaAndCoolsDown()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Scene, new WaveSpec(1, 0, Peasant, Peasant), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 2);
			var first = Enemies().OrderByDescending(e => e.transform.position.x).ToArray();
			var button = AbilityButton("Lightning");
			Click(button);
			Assert.NotNull(GUI_Abilities.castSelected);
			Tap(first[0].transform.position);
			Assert.Equal(0, first[0].health);
			Assert.Equal(30, first[1].health);
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.LightningKill));
			Assert.False(button.controlIsEnabled);
			Frames.RunFor(19);
			Assert.False(button.controlIsEnabled);
			Frames.RunFor(1);
			Assert.True(button.controlIsEnabled);
		});
		Assert.Empty(errors);
	}

	// The summoned Hellboy hits the enemies around him as he comes (50 within 30 units), stays 10 s, and the
	// ability's 30 s cooldown counts again from his end.
	[Fact]
	public void HellboyIsSummonedForHisTimeAndCoolsDownFromHisEnd()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Scene, new WaveSpec(1, 0, Peasant), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 1);
			var enemy = Enemies()[0];
			Click(AbilityButton("Hellboy"));
			Tap(enemy.transform.position + new Vector3(5, 0, 0));
			Assert.Equal(0, enemy.health);
			var hellboy = (HellboyUnit)UnityEngine.Object.FindObjectOfType(typeof(HellboyUnit));
			Assert.True(hellboy.isAllied);
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.SummonHellboy));
			Frames.RunFor(9);
			Assert.True(hellboy.gameObject.activeInHierarchy);
			RunUntil(() => !hellboy.gameObject.activeInHierarchy, 3);
			Frames.RunFor(29);
			Assert.False(AbilityButton("Hellboy").controlIsEnabled);
			Frames.RunFor(1.5f);
			Assert.True(AbilityButton("Hellboy").controlIsEnabled);
		});
		Assert.Empty(errors);
	}

	internal static Landmark landmark { get { return (Landmark)UnityEngine.Object.FindObjectOfType(typeof(Landmark)); } }

	// The landmark's button: the first tap shows its hint, the second casts the fire wall for its cost; the landmark
	// casts for 5 s, cools down for 20 s, then is ready again.
	[Fact]
	public void LandmarkCastChargesItsCostAndCoolsDown()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Scene, new WaveSpec(60, 0, Peasant));
			Frames.RunFor(1.5f);
			Tap(Mark);
			var button = Buttons().Single();
			Assert.Equal(50, button.cost);
			Click(button);
			Assert.Equal(Landmark.State.Ready, landmark.state);
			Assert.Equal(100, settings.money);
			Click(button);
			Assert.Equal(Landmark.State.Casting, landmark.state);
			Assert.Equal(50, settings.money);
			Assert.Equal(50, stats.getCounterValue(StatisticsController.Counters.GoldSpent));
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.LandmarkUses));
			Frames.RunFor(4.5f);
			Assert.Equal(Landmark.State.Casting, landmark.state);      // the fire wall ends on its first check after 5 s
			Frames.RunFor(1.5f);
			Assert.Equal(Landmark.State.Cooling, landmark.state);
			Frames.RunFor(18.5f);
			Assert.Equal(Landmark.State.Cooling, landmark.state);
			Frames.RunFor(1);
			Assert.Equal(Landmark.State.Ready, landmark.state);
		});
		Assert.Empty(errors);
	}

	// With the landmark price skill at level 2 the cast costs 50 x 0.8; without that money the cast is refused.
	[Fact]
	public void LandmarkCastIsRefusedWithoutMoney()
	{
		Open("Level_2_1", 20, () => { stats.skills["player_landmarkprice"] = 2; Scene(); }, new WaveSpec(60, 0, Peasant));
		Frames.RunFor(1.5f);
		settings.money = 39;
		Tap(Mark);
		var button = Buttons().Single();
		Assert.Equal(40, button.cost);
		Click(button);
		Click(button);
		Assert.Equal(Landmark.State.Ready, landmark.state);
		Assert.Equal(39, settings.money);
		settings.money = 40;
		Click(button);
		Assert.Equal(Landmark.State.Casting, landmark.state);
		Assert.Equal(0, settings.money);
	}

	// The HUD's rewind button opens the time machine's dialog, listing the waves started so far.
	internal static Transform TimeMachineDialog(int waves)
	{
		GUI_Info.instance.Rewind();
		RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(WaveListItem)).Length == waves);
		var dialog = ((WaveSelectorDialog)UnityEngine.Object.FindObjectOfType(typeof(WaveSelectorDialog))).transform;
		Frames.RunFor(1);
		return dialog;
	}

	internal static void TapOK(Transform dialog)
	{
		Over(dialog.Find("OKButton"));
		UIManager.instance.SimulatePointer(POINTER_INFO.INPUT_EVENT.PRESS, null);
		UIManager.instance.SimulatePointer(POINTER_INFO.INPUT_EVENT.TAP, null);
	}

	// The time machine lists the waves started so far at 500 / 3 souls a wave: wave 2 (332) is more than the
	// player's 300 and its OK does nothing; wave 1 (166) brings back the money, health and tower of its start,
	// clears the map and plays wave 1 again.
	[Fact]
	public void RewindRestoresTheStartOfTheChosenWaveForItsSouls()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, TimeMachine, new WaveSpec(5, 0, Peasant), new WaveSpec(10, 0, Peasant), new WaveSpec(100, 0, Peasant));
			stats.Souls = 300;
			Frames.RunFor(1.5f);
			Build("GunTower_lvl1");
			RunUntil(() => Enemies().Length == 1);
			RunUntil(() => Enemies().Length == 0);                    // shot by the tower
			RunUntil(() => Enemies().Length == 1, 15);
			Tap(Spot);
			Click(SellButton());
			Click(SellButton());
			RunUntil(() => settings.health == 19);
			Assert.Equal(30 + 5 + 35, settings.money);

			var dialog = TimeMachineDialog(2);
			TapOK(dialog);
			Assert.Equal(300, stats.Souls);
			dialog.Find("HorizontalSelector/ScrollList").GetComponent<UIScrollList>().SimulateSelect(0);
			TapOK(dialog);
			Assert.Equal(300 - 166, stats.Souls);
			Frames.Run(3);
			Assert.Equal(30, settings.money);
			Assert.Equal(20, settings.health);
			Assert.Equal("GunTower_lvl1", spot.tower.name);
			Assert.Empty(Enemies());
			Assert.Equal(1, WavesManager.instance.waveToShow);
			RunUntil(() => Enemies().Length == 1);
		});
		Assert.Empty(errors);
	}

	// Rewound to the start of the last wave, the time machine plays that wave again: it comes by its timer and the
	// wave counter shows the wave before it until then.
	[Fact]
	public void RewindToTheLastWavePlaysItAgainByItsTimer()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, TimeMachine, new WaveSpec(5, 0, Peasant), new WaveSpec(10, 0, Peasant));
			stats.Souls = 600;
			RunUntil(() => WavesManager.instance.State == WavesManager.StateType.NoMoreWaves, 20);
			var dialog = TimeMachineDialog(2);
			TapOK(dialog);
			Assert.Equal(600 - 500, stats.Souls);
			Frames.Run(3);
			Assert.Empty(Enemies());
			Assert.Equal(1, WavesManager.instance.waveToShow);
			RunUntil(() => Enemies().Length == 1, 25);
			Assert.Equal(2, WavesManager.instance.waveToShow);
		});
		Assert.Empty(errors);
	}

	static string Path(string tower, int level)
	{
		return "Objects/Towers/" + tower + "/" + tower + "_lvl" + level;
	}

	// A first level's own objects: its tips come from the Tips prefab (no "Tips" object), two build spots beside
	// the path that offer these towers, the training script on them and the popups it shows there.
	static void Training<T>(params string[] towers) where T : MonoBehaviour
	{
		UnityEngine.Object.DestroyImmediate(GameObject.Find("Tips"));
		Scene();
		var offer = towers.Select(t => TheGame.instance.objectsLibrary.getObjectByPath(Path(t, 1))).ToArray();
		spot.GetComponent<BuildOrder>().towersToBuild = offer;
		var second = Make("Placeholder_2", go =>
		{
			go.layer = LayerMask.NameToLayer("Placeholder");
			go.transform.parent = GameObject.Find("Placeholders").transform;
			Box(go, Spot + new Vector3(80, 0, 0), new Vector3(40, 10, 40));
			go.GetComponent<BuildOrder>().isPlaceholder = true;
			go.GetComponent<BuildOrder>().towersToBuild = offer;
		}, typeof(Placeholder), typeof(BuildOrder));
		Make("PopupList", go => go.GetComponent<PopupList>().popups = new[] { "Training_2", "Training_3" }.Select(id => new PopupList.PopupDescription
		{
			popupId = id, objectiveGO = spot.gameObject, popupPos = PopupList.PopupPosition.Left,
			textFormat = new HintParser.TextFormat { textGO = "GUI/Text/TextLine" }, additionalEffectSetting = new PopupList.EffectSetting()
		}).ToArray(), typeof(PopupList));
		Make("TrainingMission", go =>
		{
			typeof(T).GetField("firstPlaceholder").SetValue(go.GetComponent<T>(), spot.gameObject);
			typeof(T).GetField("secondPlaceholder").SetValue(go.GetComponent<T>(), second);
		}, typeof(T));
	}

	static string[] Offered()
	{
		return settings.availableTowers.Select(t => t.name).ToArray();
	}

	// The first level trains on the mortar alone: the other towers of the spot are locked, the waves wait for the
	// wave button, which shows once a tower stands; the gold tip pauses the game until its button.
	[Fact]
	public void FirstLevelOffersOnlyTheMortarAndItsWavesComeOnTheButton()
	{
		var errors = Errors(() =>
		{
			Open("Level_1_2", 20, () => Training<TrainingMission>("MortarTower", "UnitsTower", "GunTower"),
				new WaveSpec(5, 10, Peasant), new WaveSpec(5, 10, Peasant), new WaveSpec(5, 10, Peasant));
			var tip = TipsTests.OpenedTip();
			Assert.True(TheGame.pause);
			Assert.Equal("[Tip_Gold/Title]", tip.transform.Find("Title").GetComponent<LocalText>().template);
			GameTest.Click(tip.transform.Find("TipButton"));
			Assert.False(TheGame.pause);
			Assert.Equal(new[] { "MortarTower_lvl1", "MortarTower_lvl2", "MortarTower_lvl3" }, Offered());

			Frames.RunFor(8);                                            // no wave comes on its timer
			Assert.Empty(Enemies());
			var waveButton = GameObject.Find("Startwave_Button(Clone)_SpawnPoint_1");
			Assert.False(waveButton.GetComponentInChildren<MeshRenderer>().enabled);
			Tap(Spot);
			Assert.Equal(new[] { GUI_Build_Landmark_MenuButton.ButtonType.MortarTower, GUI_Build_Landmark_MenuButton.ButtonType.LockTower,
				GUI_Build_Landmark_MenuButton.ButtonType.LockTower }, Buttons().Select(b => b.buttonType));
			Click(TowerButton("MortarTower_lvl1"));
			Click(TowerButton("MortarTower_lvl1"));
			Assert.Equal("MortarTower_lvl1", spot.tower.name);
			Assert.True(waveButton.GetComponentInChildren<MeshRenderer>().enabled);
			waveButton.GetComponentInChildren<UIButton>().SimulateClick();
			RunUntil(() => Enemies().Length == 1, 1);
			Assert.Equal(10, Enemies()[0].health);                      // the training's first wave is weak
			RunUntil(() => Enemies().Length == 0, 20);
		});
		Assert.Empty(errors);
	}

	// The second level trains on one tower at a time: the magic tower, none once it stands, and after the first
	// wave (its enemies made strong) the tower tip and then the slow tower.
	[Fact]
	public void SecondLevelOffersTheMagicTowerThenTheSlowTowerAfterTheFirstWave()
	{
		var errors = Errors(() =>
		{
			Open("Level_1_3", 20, () => Training<TrainingMission2>("MagicTower", "SlowTower"),
				new WaveSpec(6, 10, Peasant), new WaveSpec(60, 10, Peasant));
			Frames.RunFor(1.5f);
			Assert.Equal(new[] { "MagicTower_lvl1", "MagicTower_lvl2", "MagicTower_lvl3" }, Offered());
			Tap(Spot);
			Assert.Equal(new[] { GUI_Build_Landmark_MenuButton.ButtonType.MagicTower, GUI_Build_Landmark_MenuButton.ButtonType.LockTower },
				Buttons().Select(b => b.buttonType));
			Click(TowerButton("MagicTower_lvl1"));
			Click(TowerButton("MagicTower_lvl1"));
			Frames.Run(2);
			Assert.Empty(Offered());

			RunUntil(() => Enemies().Length == 1);
			Assert.Equal(150, Enemies()[0].health);
			RunUntil(() => Enemies().Length == 0);
			var tip = TipsTests.OpenedTip();
			Assert.Equal("Slowing tower", tip.transform.Find("Title").GetComponent<SpriteText>().Text);
			GameTest.Click(tip.transform.Find("TipButton"));
			Frames.RunFor(1.1f);
			Assert.Equal(new[] { "SlowTower_lvl1", "SlowTower_lvl2", "SlowTower_lvl3" }, Offered());
		});
		Assert.Empty(errors);
	}

	internal static AlliedUnit[] Soldiers()
	{
		return UnitsLayer.instance.GetUnits(UnitsLayer.liveAllies).Cast<AlliedUnit>().ToArray();
	}

	internal static GUI_BuildMenuButton RallyButton()
	{
		return GUI_BuildMenu.instance.getButtons().Single(b => b.priority == GUI_BuildMenu.specialButtonPriority);
	}

	// A press of the finger on the map at that point, as the player's finger makes it.
	internal static void Press(Vector3 point)
	{
		Input.SimulateMousePosition(Camera.main.WorldToScreenPoint(point));
		Input.SimulateMouseButtonPress();
		Frames.Run(2);
	}

	// The barracks' three soldiers stand on the road by it. Its rally point button, then a tap on the road in its
	// range, sends them there; a tap off the road leaves them where they are.
	[Fact]
	public void BarracksRallyPointMovesToATapOnTheRoadOnly()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => TowerLinesTests.UnitsLine("UnitsTower"), new WaveSpec(60, 0, Peasant));
			Frames.RunFor(1.5f);
			Build("UnitsTower_lvl1");
			var tower = (UnitsTower)spot.tower;
			Func<Vector3> rallyPoint = () => (Vector3)tower.getSharedData()["ExitPoint"];
			var start = rallyPoint();
			Assert.Equal(3, Soldiers().Length);
			Assert.All(Soldiers(), u => Assert.True(Vector3.Distance(u.transform.position, start) < 10));

			Tap(Spot);
			Click(RallyButton());
			Press(new Vector3(40, 0, 80));
			Assert.Equal(start, rallyPoint());

			Frames.RunFor(1);
			Tap(Spot);
			Click(RallyButton());
			Press(new Vector3(20, 0, 10));
			Assert.True(Vector3.Distance(new Vector3(20, 5, 10), rallyPoint()) < 0.1f);
			RunUntil(() => Soldiers().All(u => Vector3.Distance(u.transform.position, rallyPoint()) < 15));   // 7 apart, each stops 5 short
		});
		Assert.Empty(errors);
	}

	// With the respawn skill at its top level (0.7) a soldier who falls is back 7 s later, not 10.
	[Fact]
	public void BarracksSoldierComesBackSoonerWithTheRespawnSkill()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => { stats.skills["unitstower_respawn"] = 3; TowerLinesTests.UnitsLine("UnitsTower"); }, new WaveSpec(60, 0, Peasant));
			Frames.RunFor(1.5f);
			Build("UnitsTower_lvl1");
			Soldiers()[0].kill();
			var fell = Time.time;
			RunUntil(() => Soldiers().Length == 3, 12);
			Assert.InRange(Time.time - fell, 6.8f, 7.5f);
		});
		Assert.Empty(errors);
	}

	// The soldiers stop a Peasant on the road by the barracks and their blows kill it there; it hits back at them.
	[Fact]
	public void BarracksSoldiersKillTheEnemyTheyHoldWhileItHitsBack()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => TowerLinesTests.UnitsLine("UnitsTower"), new WaveSpec(5, 0, Peasant));
			Frames.RunFor(1.5f);
			Build("UnitsTower_lvl1");
			RunUntil(() => Enemies().Length == 1 && Enemies()[0].State == HumanBase.UnitState.Fight);
			var enemy = Enemies()[0];
			var at = enemy.transform.position;
			RunUntil(() => enemy.health == 0);
			Assert.Equal(at, enemy.transform.position);
			Assert.Contains(Soldiers(), u => u.health < 50);
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.EnemyDie));
			Assert.Equal(20, settings.health);
		});
		Assert.Empty(errors);
	}

	// The library's towers page: a tree for each base line with its three branches, where only the unlocked one (the
	// first level's mortar) shows its icon and, selected, its three levels.
	[Fact]
	public void TowersPageDescribesTheUnlockedTowerAndLocksTheOthers()
	{
		var errors = Errors(() =>
		{
			var menu = MenuTests.Menu();
			foreach (var level in new[] { 1, 2, 3 })
				stats.addToList(StatisticsController.Lists.Towers, "MortarTower_lvl" + level);     // as the first level saves them
			stats.addToList(StatisticsController.Lists.Towers, "LightningTower_lvl1");            // a line and the slowing totem met later
			stats.addToList(StatisticsController.Lists.Towers, "SlowTower_lvl1");
			// The scene's library screen, its tabs and its towers page: the list, its scroll list and the description.
			var library = menu.libObjs;
			var controller = MenuTests.LibraryScreen(menu);
			var description = GameTest.Child(controller.towers, "TowersDescription");
			GameTest.Child(description, "Title", typeof(SpriteText), typeof(LocalText));
			foreach (var level in new[] { 1, 2, 3 })
			{
				var hint = GameTest.Child(description, "TowerDescription_lvl" + level, typeof(GUI_TowerHintParser), typeof(GUI_NinePath_Panel));
				GameTest.Child(hint, "Tower_Name", typeof(SpriteText));
				hint.GetComponent<GUI_TowerHintParser>().outputObject = GameTest.Child(hint, "Text");
				hint.GetComponent<GUI_TowerHintParser>().curTextFormat = new HintParser.TextFormat { textGO = "GUI/Text/TextLine" };
			}
			var list = GameTest.Child(controller.towers, "TowersList", typeof(GUI_TowersList)).GetComponent<GUI_TowersList>();
			list.towersTree = (GameObject)Resources.Load("GUI/Library/TowersTree");
			list.towerDescrGO = description;
			list.scrollList = GameTest.Child(controller.towers, "TowersScroll", typeof(UIScrollList)).GetComponent<UIScrollList>();

			menu.Library();
			MenuTests.RunUntil(() => library.activeSelf);
			Frames.Run(3);                                   // the tabs start, and the enemies page is set as the default
			GameTest.Click(controller.towersButton.transform.Find("ActiveButton"));
			Frames.Run(1);
			var avatars = controller.towers.GetComponentsInChildren<GUI_AvatarSelector>();
			Assert.Equal(20, avatars.Length);                                // five trees: a base line and its three branches each
			Assert.Equal(new[] { 8, 10, 16 }, Enumerable.Range(0, 20).Where(i => avatars[i].isActive));  // the mortar, the lightning, the totem
			Assert.Equal(new[] { "Unknown", "MortarTowerIcon", "Unknown", "LightningTowerIcon" }, avatars.Skip(7).Take(4).Select(a => a.icon.GetCurAnim().name));
			Assert.Equal(new[] { "MortarTowerColor", "MortarTowerColor" }, new[] { 8, 10 }.Select(i => avatars[i].circle.GetCurAnim().name));
			Assert.Equal(new[] { "BuffTowerIcon", "BuffTowerColor" }, new[] { avatars[16].icon, avatars[16].circle }.Select(s => s.GetCurAnim().name));
			Assert.True(avatars[8].isSelect);
			Assert.Equal("Mortar", description.transform.Find("Title").GetComponent<SpriteText>().Text);
			Assert.Equal(new[] { "Mortar", "Heavy mortar", "Great mortar" },
				new[] { 1, 2, 3 }.Select(level => description.transform.Find("TowerDescription_lvl" + level + "/Tower_Name").GetComponent<SpriteText>().Text));
			Assert.Equal("Hits:17@0,0 every:17@51,0 enemy:17@110.5,0 where:17@170,0 the:17@0,-17.85 shell:17@42.5,-17.85 lands.:17@102,-17.85 Damage::17@0,-35.7 8:17@76.5,-35.7 -:17@102,-35.7 14:17@127.5,-35.7 Speed::17@0,-53.55 average:17@68,-53.55",
				LanguageTests.Layout(description.transform.Find("TowerDescription_lvl1/Text").gameObject));
		});
		Assert.Empty(errors);
	}
}


using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using static TowersTests;

// The specialised tower lines a level-3 base tower upgrades into, and what each line does to the enemies.
public partial class TowerLinesTests : IDisposable
{
	public void Dispose() { Close(); }

	// The towers' scene with these lines on offer (their three levels each) and the spot offering the first.
	internal static void Lines(params string[] lines)
	{
		Scene();
		settings.availableTowers = lines.SelectMany(line => new[] { 1, 2, 3 }
			.Select(level => TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>("Objects/Towers/" + line + "/" + line + "_lvl" + level))).ToArray();
		spot.GetComponent<BuildOrder>().towersToBuild = new[] { settings.availableTowers[0].gameObject };
	}

	// Level_2_1 with this scene, 1000 gold once it has started, and the tower built on the spot through the menu.
	internal static void Built(string tower, Action scene, params WaveSpec[] waves)
	{
		Open("Level_2_1", 20, scene, waves);
		Frames.RunFor(1.5f);
		settings.money = 1000;
		Build(tower);
	}

	// A level-3 gun tower offers its three lines at their costs, the one the level's list lacks locked; the grenadiers
	// are raised to their third level through the menu, which earns the special tower achievement.
	[Fact]
	public void LevelThreeTowerOffersItsLinesAndALineRisesToItsTopLevel()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => Lines("GunTower", "GrenadierTower", "SniperTower"), new WaveSpec(60, 0, Peasant));
			Frames.RunFor(1.5f);
			settings.money = 2000;
			foreach (var level in new[] { 1, 2, 3 })
				Build("GunTower_lvl" + level);
			Tap(Spot);
			var offer = Buttons().Where(b => b.GetComponent<GUI_BuildMenuButton>().priority == GUI_BuildMenu.upgradeButtonPriority).ToArray();
			Assert.Equal(new[] { "GrenadierTower_lvl1", "SniperTower_lvl1", "SpamerTower_lvl1" }, offer.Select(b => b.userData.name));
			Assert.Equal(new[] { GUI_Build_Landmark_MenuButton.ButtonType.GrenadierTower, GUI_Build_Landmark_MenuButton.ButtonType.SniperTower,
				GUI_Build_Landmark_MenuButton.ButtonType.LockTower }, offer.Select(b => b.buttonType));
			Assert.Equal(new[] { 180, 190, 0 }, offer.Select(b => b.cost));
			Click(offer[0]);
			Click(offer[0]);
			Frames.RunFor(1.6f);
			Build("GrenadierTower_lvl2");
			Build("GrenadierTower_lvl3");
			Assert.Equal("GrenadierTower_lvl3", spot.tower.name);
			Assert.Equal(TowerBase.TowerType.Grenadier, ((MortarTower)spot.tower).towerType);
			Assert.Equal(2000 - 70 - 110 - 160 - 180 - 230 - 290, settings.money);
			Assert.Contains("MaxUpgradeTower", stats.getValuesFromList(StatisticsController.Lists.Achievements));
		});
		Assert.Empty(errors);
	}
}

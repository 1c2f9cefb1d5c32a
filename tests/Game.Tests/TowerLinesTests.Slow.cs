using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using static TowersTests;

// The Slow family: the corruption, the demoness and the shapeshifter.
public partial class TowerLinesTests
{
	// Corruption skill at level 2: each cast lowers a Berserker's 0.25 physical resistance by 0.3 x 1.2 for 2 s, so a
	// physical hit of 20 takes 22 (20 x 1.11) while it lasts and 15 once it lapses.
	[Fact]
	public void CorruptionLowersTheResistanceOfTheEnemiesInRangeForItsTime()
	{
		var errors = Errors(() =>
		{
			Built("CorruptionTower_lvl1", () => { stats.skills["bufftower_bonuscorrupt"] = 2; Lines("CorruptionTower"); }, new WaveSpec(5, 0, Berserker));
			RunUntil(() => Enemies().Length == 1 && Enemies()[0].ContainsBuff(HumanEffect.EffectType.ResistanceReduceEffect));
			var enemy = Enemies()[0];
			var cast = Time.time;
			enemy.Damage(null, 20, HumanBase.DamageType.Physical);
			Assert.Equal(80 - 22, enemy.health);
			RunUntil(() => !enemy.ContainsBuff(HumanEffect.EffectType.ResistanceReduceEffect), 3);
			Assert.InRange(Time.time - cast, 2, 2.1);
			enemy.Damage(null, 20, HumanBase.DamageType.Physical);
			Assert.Equal(80 - 22 - 15, enemy.health);
		});
		Assert.Empty(errors);
	}

	// The demoness's cast turns a Peasant allied for 5 s x 1.2 (demoness skill at level 1); then it is an enemy on its
	// way again, and until her next cast (10 s reload) her slowing each second halves its pace.
	[Fact]
	public void DemonessTurnsAnEnemyAlliedForItsTimeAndSlowsItAfter()
	{
		var errors = Errors(() =>
		{
			Built("DemonessaTower_lvl1", () => { stats.skills["bufftower_bonusdemonessa"] = 1; Lines("DemonessaTower"); }, new WaveSpec(5, 0, Peasant));
			RunUntil(() => UnitsLayer.instance.GetUnits(UnitsLayer.liveAllies).Length == 1);
			var peasant = (EnemyBase)UnitsLayer.instance.GetUnits(UnitsLayer.liveAllies).Single();
			var cast = Time.time;
			RunUntil(() => !peasant.isAllied);
			Assert.InRange(Time.time - cast, 6, 6.1);
			Assert.Equal(new[] { peasant }, Enemies());
			Assert.Equal(HumanBase.UnitState.Run, peasant.State);
			RunUntil(() => peasant.ContainsBuff(HumanEffect.EffectType.SpeedDownEffect), 1.1f);
			var x = peasant.transform.position.x;
			Frames.RunFor(1);
			Assert.InRange(peasant.transform.position.x - x, 8, 12);     // 20 a second, halved
		});
		Assert.Empty(errors);
	}

	// With only the gun and mortar lines on offer the shapeshifter keeps their level-3 towers (not the magic one), hides
	// its own sprite and takes one of them, out of reach of taps; at its 15 s reload it takes a new one. Sold with the
	// shapeshifter skill at level 2 it brings 200 x 0.7, shows its sprite again and lets its inner tower go.
	[Fact]
	public void ShapeshifterTakesAnOfferedTowerAtEachReloadAndIsSold()
	{
		var errors = Errors(() =>
		{
			Built("ShapeshifterTower_lvl1", () => { stats.skills["bufftower_bonusshapeshifter"] = 2; Lines("ShapeshifterTower", "GunTower", "MortarTower"); },
				new WaveSpec(60, 0, Peasant));
			var shifter = (ShapeshifterTower)spot.tower;
			var sprite = shifter.transform.Find("layer_0").gameObject;
			var inner = shifter.GetComponentInChildren<Placeholder>();
			var shape = inner.tower;
			Assert.Equal(new[] { "GunTower_lvl3", "MortarTower_lvl3" }, shifter.towers.Select(t => t.name));
			Assert.Contains(shape.name, new[] { "GunTower_lvl3", "MortarTower_lvl3" });
			Assert.False(shape.collider.enabled);
			Assert.False(sprite.activeSelf);
			Frames.RunFor(13);
			Assert.Same(shape, inner.tower);
			RunUntil(() => inner.tower != shape, 2);
			Assert.Contains(inner.tower.name, new[] { "GunTower_lvl3", "MortarTower_lvl3" });
			Assert.False(inner.tower.collider.enabled);

			Frames.RunFor(1.6f);                                             // the new shape fades in
			Tap(Spot);
			Click(SellButton());
			Click(SellButton());
			Assert.Equal(1000 - 200 + 140, settings.money);
			Frames.RunFor(1.6f);
			Assert.Null(spot.tower);
			Assert.True(sprite.activeSelf);
			Assert.Null(inner.tower);
		});
		Assert.Empty(errors);
	}
}

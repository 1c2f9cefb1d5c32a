using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using static TowersTests;

// The units family: the Banshee, Archers and Knights towers, barracks whose three units stand on the road by them.
public partial class TowerLinesTests
{
	// The towers' scene with this units line on offer and a road its units can stand on (the barracks' tests use it too).
	internal static void UnitsLine(string line)
	{
		Lines(line);
		GameObject.Find("Road").AddComponent<RoadPassport>();
	}

	// A banshee's blow frightens the Peasant it fights (too weak for the library's fear scale to spare it): it turns back
	// towards its spawn point, where no unit may target it, until the banshees' fear time (3 s) has passed.
	[Fact]
	public void BansheesFrightenTheEnemyTheyFightBackTowardsItsSpawnUntilTheFearPasses()
	{
		var errors = Errors(() =>
		{
			Built("BansheeTower_lvl1", () => UnitsLine("BansheeTower"), new WaveSpec(5, 0, Peasant));
			RunUntil(() => Enemies().Length == 1 && Enemies()[0].ContainsBuff(HumanEffect.EffectType.FearEffect));
			var enemy = Enemies()[0];
			float feared = Time.time, away = Vector3.Distance(enemy.transform.position, Path[0]);
			int health = enemy.health;
			Assert.InRange(health, 20, 27);                                       // a blow of 3-5 (two if they fall at once)
			Assert.True(enemy.cannotBeTarget);
			Frames.RunFor(1);
			Assert.True(Vector3.Distance(enemy.transform.position, Path[0]) < away - 15);
			RunUntil(() => !enemy.ContainsBuff(HumanEffect.EffectType.FearEffect));
			Assert.InRange(Time.time - feared, 3, 3.1f);
			Assert.Equal(health, enemy.health);
			Assert.False(enemy.cannotBeTarget);
			RunUntil(() => enemy.health < health);                                // fought again
		});
		Assert.Empty(errors);
	}

	// The archers shoot a Peasant from range as it comes up the road: it loses health while it walks on, far from them
	// all, and none of them has gone to fight it.
	[Fact]
	public void ArchersShootTheEnemyFromRangeBeforeAnyMelee()
	{
		var errors = Errors(() =>
		{
			Built("ArchersTower_lvl1", () => UnitsLine("ArchersTower"), new WaveSpec(5, 0, Peasant));
			RunUntil(() => Enemies().Length == 1 && Enemies()[0].health < 30);
			var enemy = Enemies()[0];
			Assert.InRange(30 - enemy.health, 7, 27);                             // one to three arrows of 7-9
			Assert.Equal(HumanBase.UnitState.Run, enemy.State);
			Assert.Contains(Soldiers(), u => u.State == HumanBase.UnitState.RangedAttack);
			Assert.All(Soldiers(), u => Assert.Contains(u.State, new[] { HumanBase.UnitState.RangedAttack, HumanBase.UnitState.WaitingForOpponent }));
			Assert.All(Soldiers(), u => Assert.True(Vector3.Distance(u.transform.position, enemy.transform.position) > u.radius));
		});
		Assert.Empty(errors);
	}

	// With the knights' bonus at its third level (three tenths), the knights hold a Paladin where they meet it and kill
	// it; in each frame a knight takes a blow from it, the Paladin loses three tenths of that blow (rounded down) besides
	// the knights' own blows of 8.
	[Fact]
	public void KnightsHoldAndKillTheEnemySendingAShareOfItsBlowsBack()
	{
		var errors = Errors(() =>
		{
			Built("KnightsTower_lvl1", () => { stats.skills["unitstower_bonusknights"] = 3; UnitsLine("KnightsTower"); }, new WaveSpec(5, 0, Paladin));
			RunUntil(() => Enemies().Length == 1 && Enemies()[0].State == HumanBase.UnitState.Fight);
			var enemy = Enemies()[0];
			var at = enemy.transform.position;
			var knights = Soldiers();
			int health = enemy.health, taken = knights.Sum(k => k.health), returned = 0;
			RunUntil(() =>
			{
				int hit = taken - knights.Sum(k => k.health), loss = health - enemy.health;
				if (enemy.health > 0)
					Assert.Equal(hit * 3 / 10, loss % 8);
				returned += hit * 3 / 10;
				taken -= hit;
				health = enemy.health;
				return enemy.health == 0;
			}, 30);
			Assert.True(returned > 0);                                           // its blows of 4-5 came back (all of its 11 or so being 3: 1 in 10^5)
			Assert.Equal(at, enemy.transform.position);
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.EnemyDie));
			Assert.Equal(20, settings.health);
		});
		Assert.Empty(errors);
	}
}
